using System;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Inventories;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Shop;
using Tests.Support;

namespace Tests.Craft
{
	using Kernel = Quavetro.Game.Kernel;

	// The shop of a started game (the Shop location opens its form over the HUD): packs carried between the shop's stock and the
	// hero's bags. The lines below are those of README "Craft and castle jobs" (seed 1: the stock's cells 0 helmet, 1 shield, 12 trap).
	[Collection("EngineHost")]
	public class ShopTests : IDisposable
	{
		/** From the hero's land by the world map to the town, bought for its price. */
		public static readonly string[] ToTown =
		{
			"action Teleport", "wait 5", "click YesNoDialog/Yes", "wait 300", "place SceneSettings 0 0", "wait 100", "click Town",
			"action UISubmit", "wait 5", "click YesNoDialog/Yes", "wait 300", "place SceneSettings 0 0",
			"set SceneSettings.showGamePerson = true", "wait 100"
		};

		/** To the town; its shop door as the town's scene holds it, up into the shop. */
		public static readonly string[] ToShop =
		[
			.. ToTown, "place Door 2 0 ShopDoor", "set GameObject.tag = door",
			"set GameObject.layer = 9", "set BoxCollider2D", "set Door.UpLocation = Shop", "wait 5", "action MoveUp", "wait 300",
			"place SceneSettings 0 0", "set SceneSettings.showGamePerson = true", "wait 100"
		];

		/** In the shop, dragged (the shop's own take and drop): the trap from the stock to the first hot slot (bought), the pick
		    from its slot to an empty stock cell (sold). */
		public static readonly string[] Dragging =
		{
			"select Shop/mPanel/Cell12", "wait 1", "action TakeAndDrop", "wait 2", "select mHotPanel/Cell5", "wait 1",
			"action TakeAndDrop", "wait 2", "select mHotPanel/Cell3", "wait 1", "action TakeAndDrop", "wait 2",
			"select Shop/mPanel/Cell20", "wait 1", "action TakeAndDrop", "wait 2"
		};

		/** In the shop: the trap and the helmet bought, the shield refused (too dear), the sword sold from the hero screen's
		    weapon slot, the shield bought; the HUD's back button to the town. */
		public static readonly string[] Shopping =
		{
			"select Shop/mPanel/Cell12", "wait 1", "action Drop", "wait 2", "select Shop/mPanel/Cell0", "wait 1", "action Drop",
			"wait 2", "select Shop/mPanel/Cell1", "wait 1", "action Drop", "wait 2", "action Inventory", "wait 2",
			"select mEquipmentView/Cell0", "wait 1", "action Drop", "wait 2", "click Hero/Close", "wait 2",
			"select Shop/mPanel/Cell1", "wait 1", "action Drop", "wait 2", "click mBackButton", "wait 300",
			"place SceneSettings 0 0", "set SceneSettings.showGamePerson = true", "wait 100"
		};

		/** In the town: the hero screen puts the trap into the first hot slot and wears the helmet and the shield. */
		public static readonly string[] Wear =
		{
			"action Inventory", "wait 2", "click Tabs/Consumables", "wait 2", "select Bag3/Cell1", "wait 1", "action Equip",
			"wait 2", "click Tabs/Armors", "wait 2", "select Bag1/Cell0", "wait 1", "action Equip", "wait 2", "select Bag1/Cell1",
			"wait 1", "action Equip", "wait 2", "click Hero/Close", "wait 5"
		};

		/** From the town by the world map back to Siberia. */
		public static readonly string[] ToSiberia =
		{
			"action Teleport", "wait 5", "click YesNoDialog/Yes", "wait 300", "place SceneSettings 0 0", "wait 100",
			"click Siberia", "action UISubmit", "wait 300", "place SceneSettings 0 0", "set SceneSettings.showGamePerson = true",
			"wait 100"
		};

		/** The shop's round from the hero's land: to the shop, the shopping, the trap, helmet and shield put on in the town, back to Siberia. */
		public static readonly string[] Outfit = [.. ToShop, .. Shopping, .. Wear, .. ToSiberia];

		public ShopTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// J45: a pack dragged from the shop's stock is bought for its cost, one of the hero's dragged to it sold for its sell cost,
		// each counted for ID_6028; by the Drop key a pack is bought, one the hero can't pay for is refused, one of his is sold;
		// the back button leaves for the town
		[Fact]
		public void HeroBuysAndSellsAndCantBuyWithoutMoney()
		{
			Game.Feed(ToShop);
			Shopfront aShop = Kernel.FormManager.Get<ShopNewForm>().GetComponentInChildren<Shopfront>();
			Assert.Equal("ID_401", aShop.GetCellView(12).ItemId);
			int aMoney = Game.Player.Money;
			int aTrap = Game.Player.GetBuyItemCost(aShop.GetCellView(12).Item);
			int aHelmet = Game.Player.GetBuyItemCost(aShop.GetCellView(0).Item);
			int aShield = Game.Player.GetBuyItemCost(aShop.GetCellView(1).Item);
			int aSword = Game.Player.GetSellItemCost(Kernel.GameBalance.Items.Get("ID_600"));
			int aPick = Game.Player.GetSellItemCost(Kernel.GameBalance.Items.Get("ID_603"));

			Game.Feed(Dragging);
			Assert.Equal(1, Game.Player.GetItemCount("ID_401"));
			Assert.Equal(0, Game.Player.GetItemCount("ID_603"));
			Assert.Equal(aMoney - aTrap + aPick, Game.Player.Money);
			Assert.Contains("Add to achievment ID_6028 - " + aTrap + "\n", Game.Log);
			Assert.Contains("Add to achievment ID_6028 - " + aPick + "\n", Game.Log);
			aMoney = Game.Player.Money;

			Game.Feed(Shopping[..12]);
			Assert.Equal(2, Game.Player.GetItemCount("ID_401"));
			Assert.Equal(1, Game.Player.GetItemCount("ID_800"));
			Assert.Equal(0, Game.Player.GetItemCount("ID_801"));
			Assert.Equal(aMoney - aTrap - aHelmet, Game.Player.Money);

			Game.Feed(Shopping[12..]);
			Assert.Equal(0, Game.Player.GetItemCount("ID_600"));
			Assert.Equal(1, Game.Player.GetItemCount("ID_801"));
			Assert.Equal(aMoney - aTrap - aHelmet + aSword - aShield, Game.Player.Money);
			Assert.Equal(Location.Town, Kernel.SceneLoader.location);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J45: the shop gets new goods once the balance's ShopUpdatePeriod game hours have passed, not before
		[Fact]
		public void ShopIsRenewedAfterTheBalancePeriod()
		{
			Quavetro.Game.Storages.Storage aShop = Game.Player.Inventory.GetStorage(Inventory.StorageType.Shop);
			Quavetro.Game.Utils.DayCycleManager aTimer = Kernel.GameSession.GameTimer;
			aShop.RemoveAllItems();
			aTimer.Update((Kernel.GameBalance.Different.ShopUpdatePeriod - 1) * aTimer.HourLength);
			Assert.Equal(0, aShop.GetBusyCellCount());
			aTimer.Update(aTimer.HourLength);
			Assert.True(aShop.GetBusyCellCount() > 0);
		}
	}
}
