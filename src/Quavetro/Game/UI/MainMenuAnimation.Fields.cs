using UnityEngine;

namespace Quavetro.Game.UI
{
	public partial class MainMenuAnimation
	{
		private Vector2 mMoveInOffset;
		private Vector2 mMoveOutOffset;
	}
}
