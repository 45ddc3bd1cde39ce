using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;
	using Dungeon = Quavetro.Game.Dungeons.Dungeon;

	// J69, J109: in the dungeon the hero digs a rock with his own Make key: the mining behaviour takes the pick from his bags,
	// strikes the rock until it falls, and its ore goes into his bags. The code implies two things a run must give it:
	// the rock prefab is tagged "make" (the mining behaviour's, the controls helper's and the cursor's tag of rocks), and
	// the rock is on the hero's own floor (the mining view band reaches 1 below to 5 above him; the first floor is dug out,
	// so he rides an elevator down to the first floor with rocks).
	[Collection("EngineHost")]
	public class MiningTests : IDisposable
	{
		public void Dispose()
		{
			Environment.SetEnvironmentVariable("QUAVETRO_SEED", null);
			Game.Shutdown();
		}

		// The hero takes the elevators down (the MoveDown key at each) until he is on theFloor
		private static void DownTo(Dungeon theDungeon, int theFloor)
		{
			DungeonScene aScene = theDungeon.Behaviour.scene;
			for (int i = 0; i < theDungeon.Height && aScene.GetActorFloor(null) < theFloor; i++)
			{
				DungeonDoor aDoor = null;
				foreach (DungeonDoor aNext in UnityEngine.Object.FindObjectsOfType<DungeonDoor>())
				{
					if (aNext.AvailableDown && aNext.TileY >= aScene.GetActorFloor(null) && (aDoor == null || aNext.TileY < aDoor.TileY))
					{
						aDoor = aNext;
					}
				}
				// he stands at the elevator's door: up into the doorway, the MoveDown key takes him down
				Game.Player.Position = aDoor.transform.position;
				Game.Feed("action MoveUp", "wait 90", "action MoveDown");
				Game.Until(() => aScene.GetActorFloor(null) == aDoor.TileY + 1, "the next floor");
				Game.Frames(10);
			}
		}

		[Fact]
		public void HeroDigsARockWithHisPickAndGetsItsOre()
		{
			Environment.SetEnvironmentVariable("QUAVETRO_SEED", "7");
			Tests.World.World.Start();
			Dungeon aDungeon = Tests.World.World.EnterDungeon();
			Player aHero = Game.Player;
			int aFloor = aDungeon.Height;
			foreach (Rock aRock in aDungeon.Rocks)
			{
				aFloor = Math.Min(aFloor, aRock.TilePos.y);
			}
			DownTo(aDungeon, aFloor);
			aFloor = aDungeon.Behaviour.scene.GetActorFloor(null);
			Game.Frames(120);
			Rock aTarget = null;
			foreach (Rock aRock in aDungeon.Rocks)
			{
				if (aRock.TilePos.y == aFloor && aRock.Behaviour != null && (aTarget == null || Mathf.Abs(aRock.Position.x - aHero.Position.x) < Mathf.Abs(aTarget.Position.x - aHero.Position.x)))
				{
					aTarget = aRock;
				}
			}
			// he walks up to the rock's face on his side and turns to it
			float aSide = aTarget.Position.x > aHero.Position.x ? -0.8f : 0.8f;
			Vector3 aAt = new Vector3(aTarget.Behaviour.transform.position.x + aSide, aHero.Behaviour.transform.position.y, 0.0f);
			aHero.Position = aAt;
			aHero.Behaviour.transform.position = aAt;
			aHero.Behaviour.GetComponent<ActorMover>().Flip(aSide > 0.0f);
			Game.Frames(2);
			aHero.Inventory.AddItemToBags("ID_603", 1);
			int aOre = aHero.GetItemCount("ID_525") + aHero.GetItemCount("ID_526");
			int aHp = aTarget.Hp;

			Game.Feed("action Make 60");
			Game.Until(() => aTarget.Hp < aHp, "the pick's blow", 300);
			Assert.Equal("ID_603", aHero.Equipment.GetWeapon(Quavetro.Game.Inventories.EquipmentSlot.Pick).Id);
			Game.Until(() => aTarget.Hp <= 0, "the rock's fall", 3600);
			Assert.Equal(aOre + 1, aHero.GetItemCount("ID_525") + aHero.GetItemCount("ID_526"));
			Assert.Null(aDungeon.GetRock(aTarget.TilePos));
		}
	}
}
