using System;
using System.IO;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using Quavetro.Game.Packs;
using Quavetro.Game.Storages;
using Tests.Support;

namespace Tests.Hud
{
	// The hero's inventory, storages and packs behind the hero screen.
	[Collection("EngineHost")]
	public class InventoryTests : IDisposable
	{
		public InventoryTests()
		{
			Tests.Players.Hero.Start(ActorClass.Warrior);
		}

		public void Dispose()
		{
			// A job runs with no exception
			string aLog = Game.Log;
			Game.Shutdown();
			Assert.DoesNotContain("[Exception]", aLog);
		}

		// J41: the berries picked at the ripe bush (x -10) by the held Use key don't fit the full food bag: the bags-full event, they fall
		// to the ground; the weapon key selects the bow and its arrows, then the sword again
		[Fact]
		public void FullBagsDropThePickAndTheWeaponKeySelectsWeapons()
		{
			Inventory aInventory = Game.Player.Inventory;
			bool aFull = false;
			aInventory.BagsFullEvent += theInventory => aFull = true;
			Game.Feed("action Inventory", "wait 2", "click Tabs/Food", "wait 2", "select Bag2/Cell0", "wait 1", "action Equip", "wait 2", "click Hero/Close", "wait 5");
			Storage aFood = aInventory.GetStorage(Inventory.StorageType.FoodBag);
			for (int i = 0; i < aFood.Count; i++)
			{
				aFood.GetCell(i).CreatePack("ID_100", 10);
			}
			Game.Feed("action MoveLeft 2.5", "wait 480", "action Use 3", "wait 200");
			Assert.True(aFull);
			Assert.Contains(Kernel.GameSession.Loots.GetGroup(Game.Player.Location), theLoot => theLoot.Pack != null && theLoot.Pack.ItemId == "ID_20");

			Equipment aEquipment = Game.Player.Equipment;
			aEquipment.Storage.GetCell((int)EquipmentSlot.RangedWeapon).CreatePack("ID_601", 1);
			aEquipment.Storage.GetCell((int)EquipmentSlot.Ammunition).CreatePack("ID_700", 20);
			Game.Feed("action ChangeWeapon", "wait 2");
			Assert.Equal("ID_601", aEquipment.Weapon.Id);
			Assert.True(aEquipment.CanWeaponUseAmmunition);
			Assert.Equal("ID_700", aEquipment.Ammunition.Id);
			Game.Feed("action ChangeWeapon", "wait 2");
			Assert.Equal("ID_600", aEquipment.Weapon.Id);
		}

		// J42: a pack in the first hot slot is saved with the storages and packs when the player leaves, and read back at the next
		// start (continue); eaten by hot key 1, its last holder's release destroys it
		[Fact]
		public void StoragesAndPacksAreSavedAndReadBackAtTheNextStart()
		{
			Game.Player.Equipment.Storage.GetCell((int)EquipmentSlot.Slot1).CreatePack("ID_20", 1);
			string aId = Game.Player.Equipment.Storage.GetCell((int)EquipmentSlot.Slot1).Pack.Id;
			Game.ExitToMainMenu();
			Assert.Contains(aId + " ID_20 1", string.Join("", Array.ConvertAll(Directory.GetFiles(Game.PersistentPath, PackManager.FileName, SearchOption.AllDirectories), File.ReadAllText)));

			Game.Boot(true);
			Game.StartSavedGame();
			Cell aCell = Game.Player.Equipment.Storage.GetCell((int)EquipmentSlot.Slot1);
			Assert.Equal(aId, aCell.Pack.Id);
			Assert.Equal(1, aCell.ItemCount);
			Pack aPack = aCell.Pack;
			Game.Player.SatietyFloat = new Engine.Common.FixFloat(5, 0.0f);
			Game.Feed("action HotKey1", "wait 60");
			Assert.True(aCell.IsEmpty);
			Assert.Equal(0, aPack.RefCount);
			Assert.Null(Kernel.GameSession.Packs.Get(aPack.Id));
		}
	}
}
