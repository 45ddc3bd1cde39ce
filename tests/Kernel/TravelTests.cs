using System;
using UnityEngine;
using Xunit;
using Engine.Components;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Boot
{
	using Kernel = Quavetro.Game.Kernel;

	// J11, J12: the world map's lands, the town's signs to the lands.
	[Collection("EngineHost")]
	public class TravelTests : IDisposable
	{
		public TravelTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// A land that is not the hero's
		private static Land OtherLand()
		{
			return Game.Player.HomeLand == Land.Forest ? Land.Stone : Land.Forest;
		}

		// J11: on the world map a land is bought for the balance's price, then its button leads to its ground
		[Fact]
		public void WorldMapBuysALandAndGoesThere()
		{
			Kernel.SceneLoader.SwitchToScene(Location.MainMap);
			Game.LoadScene(Locations.GetSceneName(Location.MainMap));
			MainMapForm aMap = Kernel.FormManager.Get<MainMapForm>();
			Assert.Same(aMap.gameObject, Kernel.FormManager.TopForm);

			Player aHero = Game.Player;
			Land aLand = OtherLand();
			aHero.Money = aMap.GetLandCost() + 10;
			aMap.BuyLand(aLand);
			Kernel.FormManager.Get<YesNoDialog>().PressYes();
			Assert.True(aHero.OwnsLand(aLand));
			Assert.Equal(10, aHero.Money);

			// the land's button on the map
			GameObject aButton = new GameObject("Land");
			aButton.SetActive(false);
			KeyStringContainer aKeys = aButton.AddComponent<KeyStringContainer>();
			Game.Field<System.Collections.IList>(aKeys, "mItems").Add(new KeyStringContainer.Entry { Key = "Land", Value = aLand.ToString() });
			aButton.SetActive(true);
			aMap.PressLand(aButton);
			Assert.Equal(Lands.GetGround(aLand), Kernel.SceneLoader.NextLocation);
			Assert.Equal(Player.LocationAnchor.Center, aHero.StartAnchor);
		}

		// J12: a town's sign opens the locations dialog; the chosen land is switched to, a stranger's at one of its sides
		[Fact]
		public void TownSignLeadsToTheChosenLand()
		{
			// the town's teleport with its wooden signs
			GameObject aObject = new GameObject("TownTeleport");
			aObject.SetActive(false);
			TownTeleport aTeleport = aObject.AddComponent<TownTeleport>();
			aTeleport.woodButtons = new TownTeleport.ButtonsBlock();
			aTeleport.woodButtons.siberia = Sign(aObject, "Siberia");
			aTeleport.woodButtons.stone = Sign(aObject, "Stone");
			aTeleport.woodButtons.swamp = Sign(aObject, "Swamp");
			aTeleport.woodButtons.forest = Sign(aObject, "Forest");
			aObject.SetActive(true);
			Game.Frames(1);

			Assert.True(aTeleport.woodButtons.forest.DoPostAction());
			LocationsDialog aDialog = Kernel.FormManager.Get<LocationsDialog>();
			Assert.Same(aDialog.gameObject, Kernel.FormManager.TopForm);
			Assert.Equal(Location.Swamp, aDialog.Location0);
			Assert.Equal(Location.Forest, aDialog.Location1);

			Location aLocation = Game.Player.HomeLand == Land.Forest ? Location.Swamp : Location.Forest;
			if (aLocation == Location.Forest)
			{
				aDialog.PressLocation1();
			}
			else
			{
				aDialog.PressLocation0();
			}
			Game.Until(() => Kernel.SceneLoader.NextLocation == aLocation, "the switch");
			Assert.Contains("LoadScene " + aLocation, Game.Log);
			Assert.NotEqual(Player.LocationAnchor.Center, Game.Player.StartAnchor);
		}

		private static ActiveElement Sign(GameObject theParent, string theName)
		{
			GameObject aObject = new GameObject(theName);
			aObject.transform.SetParent(theParent.transform);
			return aObject.AddComponent<ActiveElement>();
		}
	}
}
