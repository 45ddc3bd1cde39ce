using UnityEngine;

namespace Quavetro.Game.Settings
{
	public partial class AnimationEffect
	{
		public Vector2 Position;
	}
}
