using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Quavetro.Game.Base;
using Quavetro.Game.Fauna;
using Quavetro.Game.Settings;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Game;
using Tests.Support;
using Creature = Quavetro.Game.Fauna.Creature;
using Troop = Quavetro.Game.Fauna.Troop;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Odin's judgement in Asgard, the hero's dragon, the log messages named by the Config asset
	[Collection("EngineHost")]
	public class AsgardDragonTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J96: Odin's fight in Asgard (the shipped balance's Asgard group), reached through the portal (the team has found 21 fragments, the hero
		// brings the last): after his waits and strike the teams that didn't finish the portal die; the hero's, which did, wins: the victory banner shows,
		// its Continue the game's statistics
		[Fact]
		public void OdinKillsTheLoserTeamsAndShowsTheStatistics()
		{
			World.Start();
			StoryTests.OtherFragmentsFound();
			Game.Player.Inventory.AddItemToBags("ID_947", 1);
			Game.Feed(StoryTests.Portal(-2.0f));
			Game.Feed("action MoveLeft 0.8", "wait 60");
			Game.LoadScene(Locations.GetSceneName(Location.Asgard), true);
			Assert.Equal(Location.Asgard, Game.Player.Location);
			Creature aOdin = Kernel.GameSession.Fauna.GetGroup(Location.Asgard).GetTroop(0).GetCreature(0);
			Game.Until(() => aOdin.Instatiated, "Odin in the scene");
			Assert.IsType<OdinAI>(aOdin.Behaviour.Ai);

			Game.Until(() => Kernel.FormManager.Get<VictoryDialog>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<VictoryDialog>().gameObject, "the statistics banner", 1800);
			Assert.False(Game.Player.Dead);
			Assert.Equal("YOU_WIN", Kernel.FormManager.Get<VictoryDialog>().TextId);
			Assert.Equal("You win!", Kernel.FormManager.Get<VictoryDialog>().Text);
			Game.Feed("click Victory/Button", "wait 2");
			Assert.True(Game.Field<GameObject>(Kernel.FormManager.Get<AsgardForm>(), "mStatisticsPanel").activeSelf);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J97: the hero's charged dragon, called by the HUD's dragon key by the wolf pack, flies in and burns a wolf (ID_6027)
		[Fact]
		public void CalledDragonBurnsTheEnemiesByTheHero()
		{
			World.Start();
			Game.Player.SetDragonAvailable(true);
			Game.Player.DragonChargeTime = Game.Player.DragonChargeDuration;

			Game.Feed("action MoveRight 4.8", "wait 300", "action CallDragon", "wait 1");
			Assert.NotNull(GameObject.Find("[E]Dragon"));
			Game.Until(() => Game.Log.Contains("Add to achievment ID_6027 - 1"), "a wolf burnt", 1200);
			Assert.Contains(Kernel.GameSession.Fauna.GetGroup(Game.Player.Location).Cast<Troop>(), theTroop => theTroop.Dead);
			Game.Until(() => GameObject.Find("[E]Dragon") == null, "the dragon flown away", 600);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J153: the HUD's dragon button with no dragon: the Config asset the Kernel made with the code's defaults names the log's message
		[Fact]
		public void DragonNotAvailableLogsTheConfigsMessage()
		{
			Tests.Players.Hero.Start();
			Game.Feed("click mDragonView", "wait 2");

			Assert.Equal("DRAGON_NOT_AVAILABLE", Kernel.Config.GameLog.DragonIsNotAvailable.MessageId);
			bool aShown = false;
			foreach (GameLogMessageView aView in GameForm.GetGameLog().GetComponentsInChildren<GameLogMessageView>())
			{
				aShown |= aView.MessageTextId == "DRAGON_NOT_AVAILABLE" && aView.MessageText == "The dragon is not available.";
			}
			Assert.True(aShown);
		}
	}
}
