using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Dungeons;
using Tests.Support;

namespace Tests.World
{
	// Sigil stones: the dungeon's sigil tiles (the shipped sigils ID_900..ID_924) and the stone the scene builds for each
	[Collection("EngineHost")]
	public class SigilTests : IDisposable
	{
		public void Dispose()
		{
			Assert.DoesNotContain("[Exception]", Game.Log);
			Game.Shutdown();
		}

		// J111: the dungeon generated with the world holds sigil stones (seed of the tests: on the second floor at x -84.5, the tile 3, 2);
		// down by the elevator, the hero walks to it and uses it: his craft action reads it, its sigil comes into his bag and the stone
		// is gone from the scene and the dungeon
		[Fact]
		public void HeroReadsTheSigilStone()
		{
			World.Start();
			Quavetro.Game.Dungeons.Dungeon aDungeon = World.EnterDungeon();
			Game.Feed(World.Elevator);
			Game.Feed("action MoveLeft 16", "wait 1000");
			string aSigil = GameObject.Find("SIGIL_3_2").GetComponent<SigilStone>().ID;

			Game.Feed("action Use 0.2", "wait 300");
			Assert.Equal(1, Game.Player.GetItemCount(aSigil));
			Assert.Null(GameObject.Find("SIGIL_3_2"));
			Assert.Equal(EntityType.FloorBegin, aDungeon.GetEntity(3, 2));
		}
	}
}
