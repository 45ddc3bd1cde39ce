/*
 * A dungeon chest that adds nothing to the ChestBehaviour it extends.
 */
using Quavetro.Game.Chests;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
	public class DungeonChest : ChestBehaviour
	{
	}
}
