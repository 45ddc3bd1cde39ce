using UnityEngine;

namespace Quavetro.Game.Players
{
	public partial class PlayerMoverBase
	{
		private Vector2 targetPosition;
	}
}
