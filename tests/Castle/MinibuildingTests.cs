using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Minibuilding;
using Tests.Players;
using Tests.Support;

namespace Tests.Castle
{
	using Building = Quavetro.Game.Buildings.Building;

	// J51, J52: a minibuilding's button opens its form; it is built from the hero's bags, then makes its product.
	[Collection("EngineHost")]
	public class MinibuildingTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void MinibuildingIsBuiltFromTheHerosResources()
		{
			Player aHero = Hero.Start();
			Building aBuilding = CastleScene.PlaceMinibuilding(BuildingSide.Left, 3.0f).Building;
			Assert.Equal(BuildingType.None, aBuilding.Type);
			Recipe aRecipe = Quavetro.Game.Kernel.GameBalance.Buildings.GetBuildingData(BuildingType.GreenHouse, 1).Recipe;
			aHero.Inventory.AddItemToBags(aRecipe[0].ItemId, aRecipe[0].ItemCount);
			int aMoney = aHero.Money;

			MinibuildingForm aForm = CastleScene.Use<MinibuildingForm>();
			aForm.SelectMenuItem(Game.Field<MinibuildingMenuItem[]>(aForm, "mMenuItems")[(int)MinibuildingForm.MenuItems.Greenhouse]);
			aForm.PressBuild();
			Game.Frames(2);

			Assert.Equal(BuildingType.GreenHouse, aBuilding.Type);
			Assert.Equal(1, aBuilding.Level);
			Assert.Equal(aBuilding.HpMax, aBuilding.Hp);
			Assert.Equal(0, aHero.Inventory.GetItemCount(aRecipe[0].ItemId));
			Assert.Equal(aMoney - aRecipe.Cost, aHero.Money);
		}

		[Fact]
		public void ProductionGivesTheProductToTheHero()
		{
			Player aHero = Hero.Start();
			Building aBuilding = CastleScene.PlaceMinibuilding(BuildingSide.Left, 3.0f).Building;
			aBuilding.CreateBuilding(BuildingType.GreenHouse);
			BuildingProduct aProduct = aBuilding.Data.Products[0];
			aHero.Inventory.AddItemToBags(aProduct.SourceId, 1);

			MinibuildingForm aForm = CastleScene.Use<MinibuildingForm>();
			MinibuildingProductItem aItem = null;
			foreach (MinibuildingProductItem aShown in aForm.GetComponentsInChildren<MinibuildingProductItem>())
			{
				if (aShown.Type == MinibuildingMenuItem.Types.Product && aShown.ProductIndex == 0)
				{
					aItem = aShown;
				}
			}
			aForm.SelectMenuItem(aItem);
			MinibuildingProductPanel aPanel = Game.Field<MinibuildingProductPanel>(aForm, "mProductPanel");
			aPanel.StartButtonPress();
			Assert.Equal(aProduct.SourceId, aBuilding.SourceCell.ItemId);
			Assert.Equal(0, aHero.Inventory.GetItemCount(aProduct.SourceId));

			Game.Until(() => aBuilding.ProductCell.ItemCount == 1, "the first product", (int)(aBuilding.LevelData.ManufactureDuration * 60) + 30);
			Assert.Equal(aProduct.ProductId, aBuilding.ProductCell.ItemId);
			int aHad = aHero.Inventory.GetItemCount(aProduct.ProductId);
			aPanel.StopButtonPress();

			Assert.Equal(aHad + 1, aHero.Inventory.GetItemCount(aProduct.ProductId));
			Assert.True(aBuilding.ProductCell.IsEmpty);
		}
	}
}
