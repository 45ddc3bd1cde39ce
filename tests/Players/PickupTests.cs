using System;
using Xunit;
using Quavetro.Game.Inventories;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	// J68, J77: in the town, the hero drops two packs of his hot slots and sets the trap bought in the shop (tests/Craft/ShopTests.cs),
	// put into the next by the hero screen (hot key 3); held, the Pickup key takes the loot and the trap back, the nearest first.
	[Collection("EngineHost")]
	public class PickupTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void HeroPicksTwoLootsAndATrapUp()
		{
			Player aHero = Hero.Start();
			Game.Feed(Tests.Craft.ShopTests.ToShop);
			Game.Feed(Tests.Craft.ShopTests.Shopping);
			aHero.Equipment.Storage.GetCell((int)EquipmentSlot.Slot1).CreatePack("ID_10", 3);
			aHero.Equipment.Storage.GetCell((int)EquipmentSlot.Slot2).CreatePack("ID_36", 1);
			Game.Feed(Tests.Craft.ShopTests.Wear);

			Game.Feed("select mHotPanel/Cell5", "wait 1", "action Drop", "wait 2", "select mHotPanel/Cell6", "wait 1", "action Drop", "wait 2", "action HotKey3", "wait 30");
			Assert.Equal(0, aHero.GetItemCount("ID_10") + aHero.GetItemCount("ID_36") + aHero.GetItemCount("ID_401"));

			Game.Feed("action MoveLeft 0.5", "wait 10", "action Pickup 0.3", "wait 30", "action Pickup 0.3", "wait 30", "action Pickup 0.3", "wait 30");
			Assert.Equal(3, aHero.GetItemCount("ID_10"));
			Assert.Equal(1, aHero.GetItemCount("ID_36"));
			Assert.Equal(1, aHero.GetItemCount("ID_401"));
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
