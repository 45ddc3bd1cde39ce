using UnityEngine;

namespace Quavetro.Game.Utils
{
	public partial class GEMain
	{
		private Vector2 editorPanelScrollPosition;
		private Vector2 mainPanelScrollPosition;
	}
}
