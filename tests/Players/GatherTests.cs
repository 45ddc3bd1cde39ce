using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;
	using Plant = Quavetro.Game.Flora.Plant;

	// J69: at a ripe bush the Use key collects its berries (once ripe no more, a second use gives nothing); at a grown tree the Make key
	// takes the cleaver from the bags and hits the tree until it falls.
	[Collection("EngineHost")]
	public class GatherTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// The first plant of that type of the hero's location
		private static Plant First(PlantType theType)
		{
			foreach (Plant aPlant in Kernel.GameSession.Flora.Get(Game.Player.Location))
			{
				if (aPlant.Type == theType)
				{
					return aPlant;
				}
			}
			return null;
		}

		// The hero stands at theX (the start of a gathering: the walk there is the move job's)
		private static void Stand(float theX)
		{
			Game.Player.Position = new Vector2(theX, 0.0f);
			Game.Player.GameObject.transform.position = new Vector3(theX, 0.0f, 0.0f);
		}

		[Fact]
		public void HeroCollectsABushAndFellsATree()
		{
			Player aHero = Hero.Start();
			Plant aTree = First(PlantType.Cutting);
			Plant aBush = First(PlantType.Collecting);
			// the hours until both are grown; the hero walks off (the plants a hero sees are left as they are) and they enter the scene
			while (aTree.Level < 2 || aBush.Level < 2)
			{
				Kernel.GameSession.GameTimer.Update(Kernel.GameSession.GameTimer.HourLength);
				Game.Frames(1);
			}
			aHero.Inventory.AddItemToBags("ID_602", 1);
			Stand(60.0f);
			Game.Until(() => aTree.Instatiated && aTree.GameObject.activeSelf && aBush.Instatiated && aBush.GameObject.activeSelf, "the plants in the scene", 600);

			Stand(aBush.Position.x - 0.5f);
			int aBerries = aHero.GetItemCount("ID_20");
			Game.Feed("action Use 0.3", "wait 120");
			Assert.InRange(aHero.GetItemCount("ID_20") - aBerries, 1, 2);
			Assert.Equal(1, aBush.Level);
			aBerries = aHero.GetItemCount("ID_20");
			Game.Feed("action Use 0.3", "wait 120");
			Assert.Equal(aBerries, aHero.GetItemCount("ID_20"));

			Stand(aTree.Position.x - 0.5f);
			int aHp = aTree.Hp;
			Game.Feed("action Make 2");
			Game.Until(() => aTree.Hp < aHp, "the cleaver's blow", 200);
			Assert.Equal("ID_602", aHero.Equipment.GetWeapon(Quavetro.Game.Inventories.EquipmentSlot.Cleaver).Id);
			Game.Feed("action Make 30");
			Game.Until(() => aTree.Hp <= 0, "the tree's fall", 1800);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
