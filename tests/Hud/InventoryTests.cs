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
			Game.Shutdown();
		}

		// J41: packs go to their bag and raise the bags-full event when they don't fit; a recipe takes its
		// ingredients; the weapon slot selects the weapon and its ammunition; the inventories are saved
		[Fact]
		public void InventoryFillsBagsTakesRecipesSelectsWeaponsAndIsSaved()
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
			aEquipment.WeaponSlotId = (ushort)EquipmentSlot.RangedWeapon;
			Assert.Equal("ID_601", aEquipment.Weapon.Id);
			Assert.True(aEquipment.CanWeaponUseAmmunition);
			Assert.Equal("ID_700", aEquipment.Ammunition.Id);
			aEquipment.WeaponSlotId = (ushort)EquipmentSlot.MeleeWeapon;
			Assert.Equal("ID_600", aEquipment.Weapon.Id);

			Assert.True(Kernel.Profiles.SaveProfile());
			string aSaved = File.ReadAllText(Path.Combine(Kernel.Profiles.ActiveProfile.DirectoryPath, InventoryManager.FileName));
			Assert.Contains(aInventory.GetStorageId(Inventory.StorageType.Equipment).ToString(), aSaved);
		}

		// J42: packs are counted by their holders and destroyed with the last one; storages and packs are saved
		[Fact]
		public void PacksAreRefCountedAndStoragesAndPacksAreSaved()
		{
			PackManager aPacks = Kernel.GameSession.Packs;
			Pack aPack = aPacks.Create("ID_525", 7);
			aPack.AddRef();
			Storage aBag = Game.Player.Inventory.GetStorage(Inventory.StorageType.ResourceBag);
			Assert.Equal(7, aBag.GetCell(0).AddPack(aPack));
			Assert.Equal(2, aPack.RefCount);

			aPack.ReleaseRef();
			Assert.Same(aPack, aPacks.Get(aPack.Id));
			Assert.True(Kernel.Profiles.SaveProfile());
			string aDirectory = Kernel.Profiles.ActiveProfile.DirectoryPath;
			Assert.Contains(aPack.Id, File.ReadAllText(Path.Combine(aDirectory, StorageManager.FileName)));
			Assert.Contains(aPack.Id, File.ReadAllText(Path.Combine(aDirectory, PackManager.FileName)));

			aBag.GetCell(0).RemovePack();
			Assert.Equal(0, aPack.RefCount);
			Assert.Null(aPacks.Get(aPack.Id));
		}
	}
}
