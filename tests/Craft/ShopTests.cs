using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Hero;
using Quavetro.Game.UI.Shop;
using Tests.Support;

namespace Tests.Craft
{
	// The shop of a started game: packs carried between the shop's stock and the hero's bags. Nothing in the game's code
	// opens the "Shop" form (README "Craft and castle jobs"): the test opens it to check the buying and selling rules.
	[Collection("EngineHost")]
	public class ShopTests : IDisposable
	{
		public ShopTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static void Press(CellView theCell, string theAction)
		{
			EventSystem.current.SetSelectedGameObject(theCell.gameObject);
			Game.Frames(1);
			EngineHost.Feed("action " + theAction);
			Game.Frames(2);
		}

		private static CellView StockCell(Shopfront theShop, string theItemId)
		{
			foreach (CellView aCell in theShop)
			{
				if (aCell.ItemId == theItemId)
				{
					return aCell;
				}
			}
			return null;
		}

		// J45: a pack carried out of the shop is bought for its cost, one carried in is sold for
		// its sell cost; a pack the hero can't pay for can't be taken
		[Fact]
		public void HeroBuysAndSellsAndCantBuyWithoutMoney()
		{
			Kernel.FormManager.Activate("Shop");
			Shopfront aShop = Kernel.FormManager.Get<ShopForm>().GetComponentInChildren<Shopfront>();
			Game.Feed("action Inventory", "wait 2");
			BagView aWeapons = Kernel.FormManager.Get<HeroForm>().GetComponentsInChildren<BagView>(true)[0];

			Game.Player.Money = 100;
			CellView aSword = StockCell(aShop, "ID_600");
			int aCost = Game.Player.GetBuyItemCost(aSword.Item);
			Press(aSword, "TakeAndDrop");
			Press(aWeapons.GetCellView(0), "TakeAndDrop");
			Assert.Equal("ID_600", aWeapons.GetCellView(0).ItemId);
			Assert.Equal(100 - aCost, Game.Player.Money);

			// The bow costs more than is left
			CellView aBow = StockCell(aShop, "ID_601");
			Assert.True(Game.Player.GetBuyItemCost(aBow.Item) > Game.Player.Money);
			Press(aBow, "TakeAndDrop");
			Assert.True(Kernel.CarrierManager.Inactive);
			Assert.Equal("ID_601", aBow.ItemId);
			Assert.Equal(100 - aCost, Game.Player.Money);

			// Selling the sword back into an empty cell of the stock
			CellView aEmpty = StockCell(aShop, null);
			Press(aWeapons.GetCellView(0), "TakeAndDrop");
			Press(aEmpty, "TakeAndDrop");
			Assert.Equal("ID_600", aEmpty.ItemId);
			Assert.True(aWeapons.GetCellView(0).IsEmpty);
			Assert.Equal(100 - aCost + Game.Player.GetSellItemCost(aEmpty.Item), Game.Player.Money);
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
