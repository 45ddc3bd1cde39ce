using System;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Tests.Support;

namespace Tests.Boot
{
	using Kernel = Quavetro.Game.Kernel;

	// J11, J12: the world map from the HUD's teleport, its lands and the town; the town's door and signs.
	[Collection("EngineHost")]
	public class TravelTests : IDisposable
	{
		public TravelTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
			// J11: the teleport's question reads its words
			Game.Feed("action Teleport", "wait 5");
			Assert.Equal("Teleport to the world map?", Kernel.FormManager.Get<Quavetro.Game.UI.Forms.YesNoDialog>().Text);
			Game.Feed("click YesNoDialog/Yes");
			Game.LoadScene("MainMap");
		}

		public void Dispose()
		{
			Assert.DoesNotContain("[Exception]", Game.Log);
			Game.Shutdown();
		}

		// J11, J147: a land too dear is refused, then bought for the balance's price and entered; its scene starts its music (the balance's theme)
		[Fact]
		public void WorldMapBuysALandAndGoesThere()
		{
			Assert.NotEqual(Land.Stone, Game.Player.HomeLand);
			Game.Feed("click Stone/Buy", "wait 5", "click YesNoDialog/Yes", "wait 5");
			Assert.False(Game.Player.OwnsLand(Land.Stone));

			Game.Feed("click YesNoDialog/No", "wait 5");
			Game.Player.Money = Kernel.GameBalance.Different.WorldCost + 10;
			Game.Feed("click Stone/Buy", "wait 5", "click YesNoDialog/Yes", "wait 5");
			Assert.True(Game.Player.OwnsLand(Land.Stone));
			Assert.Equal(10, Game.Player.Money);

			Game.Feed("click Stone", "action UISubmit");
			Game.LoadScene("Stone", true);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<Engine.Audio.AudioPlayer>(), thePlayer => thePlayer.AudioClip != null && thePlayer.AudioClip.name == "ThemeStone");
		}

		// J12, J155: the town for its price; its door up to the shop, the teleport back; a sign's locations dialog to a stranger's land (by a delayed action of the coroutine manager)
		[Fact]
		public void TownDoorAndSignLeadToTheirLocations()
		{
			Game.Feed("click Town", "action UISubmit", "wait 5", "click YesNoDialog/Yes");
			Game.LoadScene("Town", true);
			Game.Feed("place Door 2 0 ShopDoor", "set GameObject.tag = door", "set GameObject.layer = 9", "set BoxCollider2D", "set Door.UpLocation = Shop",
				"wait 5", "action MoveUp");
			Game.LoadScene("Shop", true);
			Game.Feed("action Teleport");
			Game.LoadScene("Town", true);
			Game.Feed("place TownTeleport 0 0", "set Siberia: ActiveElement", "set Stone: ActiveElement", "set Swamp: ActiveElement", "set Forest: ActiveElement",
				"set Forest: GameObject.tag = use", "set Forest: GameObject.layer = 9", "set Forest: BoxCollider2D", "set Forest: Transform.localPosition = 2, 0",
				"set TownTeleport.woodButtons.siberia = Siberia", "set TownTeleport.woodButtons.stone = Stone",
				"set TownTeleport.woodButtons.swamp = Swamp", "set TownTeleport.woodButtons.forest = Forest", "wait 5", "action Use");
			Game.Until(() => Kernel.FormManager.Get<Quavetro.Game.UI.Forms.LocationsDialog>() != null, "the locations dialog", 300);
			Game.Feed("click LocationButton1");
			Game.LoadScene("Forest", true);
			Assert.NotEqual(Quavetro.Game.Players.Player.LocationAnchor.Center, Game.Player.StartAnchor);
		}
	}
}
