using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Flora;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;
	using Plant = Quavetro.Game.Flora.Plant;

	// J69: the Make key on a grown tree takes the cleaver from the bags and hits the tree until it falls.
	[Collection("EngineHost")]
	public class GatherTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		private static void Place(Player theHero, float theX)
		{
			theHero.Position = new Vector2(theX, 0.0f);
			theHero.GameObject.transform.position = new Vector3(theX, 0.0f, 0.0f);
		}

		[Fact]
		public void HeroFellsATreeWithHisCleaver()
		{
			Player aHero = Hero.Start();
			Plant aTree = null;
			foreach (Plant aPlant in Kernel.GameSession.Flora.Get(aHero.Location))
			{
				if (aPlant.Type == PlantType.Cutting && aTree == null)
				{
					aTree = aPlant;
				}
			}
			while (aTree.Level < 2)
			{
				Kernel.GameSession.GameTimer.Update(Kernel.GameSession.GameTimer.HourLength);
				Game.Frames(1);
			}
			aHero.Inventory.AddItemToBags("ID_602", 1);
			// the hero walks off (the plants a hero sees are left as they are): the grown tree enters the scene
			Place(aHero, 60.0f);
			Game.Until(() => aTree.Instatiated && aTree.GameObject.activeSelf, "the tree in the scene", 600);
			Place(aHero, aTree.Position.x - 0.5f);
			int aHp = aTree.Hp;

			EngineHost.Feed("action Make 2");
			Game.Until(() => aTree.Hp < aHp, "the cleaver's blow", 200);
			Assert.Equal("ID_602", aHero.Equipment.GetWeapon(Quavetro.Game.Inventories.EquipmentSlot.Cleaver).Id);
		}
	}
}
