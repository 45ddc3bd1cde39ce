using UnityEngine;

namespace Quavetro.Game.Players
{
	public partial class TargetAnchor
	{
		public Vector2 offset;
	}
}
