using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Fauna;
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

		// A new game with the HUD
		private static GameForm Start()
		{
			Game.Boot();
			World.WithoutFauna();
			Game.StartNewGame(ActorClass.Warrior);
			return Kernel.FormManager.Get<GameForm>();
		}

		// The HUD's dragon view, its button's press event bound to the HUD's dragon button as the prefab binds it
		private static DragonStateView DragonView(GameForm theHud)
		{
			DragonStateView aView = Game.Field<DragonStateView>(theHud, "mDragonView");
			DragonStateView.ComponentEvent aPress = new DragonStateView.ComponentEvent();
			aPress.AddListener(theHud.PressDragonButton);
			Game.SetField(aView, "mPressEvent", aPress);
			return aView;
		}

		// J96: Odin's fight in Asgard: after his waits and strike the teams that didn't finish the portal die, and the game's statistics show
		[Fact]
		public void OdinKillsTheLoserTeamsAndShowsTheStatistics()
		{
			Start();
			Kernel.SceneLoader.SwitchToScene(Location.Asgard);
			Game.LoadScene(Locations.GetSceneName(Location.Asgard), true);
			Assert.Equal(Location.Asgard, Game.Player.Location);
			Troop aTroop = Kernel.GameSession.Fauna.CreateTemporaryTroop(Location.Asgard, new Vector2(Game.Player.Position.x + 2.0f, 0), "ID_2006", 1, FaunaManager.TempTroopID);
			Creature aOdin = aTroop.GetCreature(0);
			Game.Until(() => aOdin.Instatiated, "Odin in the scene");
			Assert.IsType<OdinAI>(aOdin.Behaviour.Ai);

			Game.Until(() => Kernel.FormManager.Get<OneButtonDialog>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<OneButtonDialog>().gameObject, "the statistics banner", 1800);
			Assert.True(Game.Player.Dead);
			Assert.Equal("YOU_LOST", Kernel.FormManager.Get<OneButtonDialog>().TextId);
		}

		// J97: the hero's charged dragon, called by the HUD's button, flies in and burns the creature by the hero (ID_6027)
		[Fact]
		public void CalledDragonBurnsTheEnemiesByTheHero()
		{
			GameForm aHud = Start();
			Troop aTroop = Kernel.GameSession.Fauna.CreateTemporaryTroop(Game.Player.Location, new Vector2(Game.Player.Position.x, 0), "ID_2002", 1, FaunaManager.TempTroopID);
			Creature aSkeleton = aTroop.GetCreature(0);
			Game.Until(() => aSkeleton.Instatiated, "the skeleton in the scene");
			Game.Player.SetDragonAvailable(true);
			Game.Player.DragonChargeTime = Game.Player.DragonChargeDuration;

			DragonView(aHud).PressButton();
			Assert.NotNull(GameObject.Find("[E]Dragon"));
			Game.Until(() => aSkeleton.Hp <= 0, "the skeleton burnt", 1200);
			Assert.Contains("Add to achievment ID_6027 - 1", Game.Log);
			Game.Until(() => GameObject.Find("[E]Dragon") == null, "the dragon flown away", 600);
		}

		// J153: the Config asset the Kernel made with the code's defaults names the log message of a dragon not available
		[Fact]
		public void DragonNotAvailableLogsTheConfigsMessage()
		{
			GameForm aHud = Start();
			DragonView(aHud).PressButton();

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
