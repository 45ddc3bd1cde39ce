using UnityEngine;

namespace Quavetro.Game.Utils
{
	public partial class ComboBoxData
	{
		public Vector2 ScrollPos;
	}
}
