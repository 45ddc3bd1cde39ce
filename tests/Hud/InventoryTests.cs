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
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
		}

		public void Dispose()
		{
			// A job runs with no exception
			string aLog = Game.Log;
			Game.Shutdown();
			Assert.DoesNotContain("[Exception]", aLog);
		}

		// J41: packs go to their bag and raise the bags-full event when they don't fit; a recipe takes its
		// ingredients; the weapon key selects the bow and its arrows, then the sword again
		[Fact]
		public void InventoryFillsBagsTakesRecipesAndSelectsWeapons()
		{
			Inventory aInventory = Game.Player.Inventory;
			bool aFull = false;
			aInventory.BagsFullEvent += theInventory => aFull = true;
			Assert.Equal(Inventory.StorageSizes[(int)Inventory.StorageType.ResourceBag] * 99, aInventory.AddItemToBags("ID_10", 100000));
			Assert.True(aFull);
			Assert.Equal(0, aInventory.GetStorage(Inventory.StorageType.ResourceBag).GetEmptyCellCount());

			int aFood = aInventory.GetItemCount("ID_20");
			Assert.True(aInventory.RemoveItemByRecipe(Kernel.GameBalance.Recipes.Get("ID_100")));
			Assert.Equal(aFood - 1, aInventory.GetItemCount("ID_20"));
			Assert.False(aInventory.RemoveItemByRecipe(Kernel.GameBalance.Recipes.Get("ID_800")));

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

		// J42: a pack in a bag is saved with the storages and packs when the player leaves, and read back at the next
		// start (continue); its last holder's release destroys it
		[Fact]
		public void StoragesAndPacksAreSavedAndReadBackAtTheNextStart()
		{
			Game.Player.Inventory.GetStorage(Inventory.StorageType.ResourceBag).GetCell(0).CreatePack("ID_525", 7);
			Game.ExitToMainMenu();
			Assert.Contains("ID_525", string.Join("", Array.ConvertAll(Directory.GetFiles(Game.PersistentPath, PackManager.FileName, SearchOption.AllDirectories), File.ReadAllText)));

			Game.Boot(true);
			Game.StartSavedGame();
			Cell aCell = Game.Player.Inventory.GetStorage(Inventory.StorageType.ResourceBag).GetCell(0);
			Assert.Equal("ID_525", aCell.ItemId);
			Assert.Equal(7, aCell.ItemCount);
			Pack aPack = aCell.Pack;
			aCell.RemovePack();
			Assert.Equal(0, aPack.RefCount);
			Assert.Null(Kernel.GameSession.Packs.Get(aPack.Id));
		}
	}
}
