using UnityEngine;

namespace Quavetro.Game.Dungeons
{
	public partial class Dungeon
	{
		private Vector2 mTileOffset;
	}
}
