using UnityEngine;

namespace Quavetro.Game.Dungeons
{
	public partial class BaseDungeonGenerator
	{
		protected Vector2 start;
	}
}
