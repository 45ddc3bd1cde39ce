using System;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Tests.Support;

namespace Tests.Castle
{
	using Building = Quavetro.Game.Buildings.Building;

	// A minibuilding's site of the hero's land, used by its button (scene objects and presses by input lines).
	[Collection("EngineHost")]
	public class MinibuildingTests : IDisposable
	{
		public MinibuildingTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Valkyrie);
			Game.Player.Inventory.AddItemToBags("ID_10", 20);
			Game.Feed(CastleScene.Minibuilding);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static Building Building
		{
			get { return UnityEngine.Object.FindObjectOfType<BuildingBehaviour>().Building; }
		}

		// The site's button, the menu item, the panel's button
		private static void Press(string theItem, string theButton)
		{
			Game.Feed(CastleScene.Use);
			Game.Feed("click Minibuilding/" + theItem, "wait 2", "click " + theButton, "wait 200");
		}

		// J51, J53: a greenhouse built (the site's stones hidden, its view by level and state) and upgraded from the bags, removed (the stones back);
		// its damage and repair (J59): tests/Multiplayer/GameplayTests.cs
		[Fact]
		public void MinibuildingIsBuiltUpgradedRepairedAndRemoved()
		{
			Player aHero = Game.Player;
			BuildingBehaviour aSite = UnityEngine.Object.FindObjectOfType<BuildingBehaviour>();
			Press("Greenhouse", "mBuildPanel/mBuildButton");
			Assert.False(aSite.stone.gameObject.activeSelf);
			Assert.Equal(BuildingType.GreenHouse, Building.Type);
			Assert.Equal(1, Building.Level);
			Assert.Equal("GreenHouse1_100", aSite.BuildingObject.name);
			Assert.Equal(18, aHero.Inventory.GetItemCount("ID_10"));
			Assert.Equal(90, aHero.Money);

			Press("Greenhouse", "mBuildPanel/mBuildButton");
			Assert.Equal(2, Building.Level);
			Assert.Equal("GreenHouse2_100", aSite.BuildingObject.name);
			Assert.Equal(14, aHero.Inventory.GetItemCount("ID_10"));

			Press("Greenhouse", "mBuildPanel/mDestroyButton");
			Game.Feed("click YesNoDialog/Yes", "wait 60");
			Assert.Equal(BuildingType.None, Building.Type);
			Assert.True(aSite.stone.gameObject.activeSelf);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J52: the built greenhouse's product started from the bags' source, made each period, given to the hero when stopped
		[Fact]
		public void ProductionStartsAndStops()
		{
			Player aHero = Game.Player;
			Press("Greenhouse", "mBuildPanel/mBuildButton");
			BuildingProduct aProduct = Building.Data.Products[0];
			aHero.Inventory.AddItemToBags(aProduct.SourceId, 1);
			int aHad = aHero.Inventory.GetItemCount(aProduct.ProductId);

			Game.Feed(CastleScene.Use);
			Game.Feed("click Product(Clone)", "wait 2", "click mStartButton", "wait 2");
			Assert.Equal(aProduct.SourceId, Building.SourceCell.ItemId);
			Assert.Equal(0, aHero.Inventory.GetItemCount(aProduct.SourceId));
			Game.Until(() => Building.ProductCell.ItemCount == 1, "the first product", (int)(Building.LevelData.ManufactureDuration * 60) + 30);

			Game.Feed("click mStopButton", "wait 2");
			Assert.Equal(aHad + 1, aHero.Inventory.GetItemCount(aProduct.ProductId));
			Assert.True(Building.ProductCell.IsEmpty);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
