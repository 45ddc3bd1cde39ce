using UnityEngine;

namespace Quavetro.Game.Dungeons
{
	public partial class DungeonScene
	{
		private Vector2 mElevatorBegin;
		private Vector2 mElevatorEnd;
	}
}
