using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Engine.Components;
using Engine.UI;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Menu
{
	using Kernel = Quavetro.Game.Kernel;

	// J14, J17, J18: a new game from a profile slot through the world settings (totems) and the character choice.
	[Collection("EngineHost")]
	public class NewGameTests : IDisposable
	{
		public NewGameTests()
		{
			Game.Boot();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// The first single-player slot's new-game button; frames until the world settings are open
		private static WorldSettingsDialog OpenWorldSettings()
		{
			Game.Feed("click Play", "click Slot0/NewGame");
			Game.Until(() => Kernel.FormManager.Get<WorldSettingsDialog>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<WorldSettingsDialog>().gameObject, "world settings");
			return Kernel.FormManager.Get<WorldSettingsDialog>();
		}

		// J18: a land's totem button turns a closed land into a bot land and back; the world is created with the modes
		[Fact]
		public void TotemButtonTurnsAClosedLandIntoABotLandAndBack()
		{
			WorldSettingsDialog aDialog = OpenWorldSettings();
			WorldTotem[] aTotems = Game.Field<WorldTotem[]>(aDialog, "mTotems");
			Assert.Equal(0, aDialog.TotemIndex);
			Assert.True(aTotems[0].IsSelected);
			Assert.Equal(MultiplayerWorldMode.Close, aTotems[1].WorldMode);

			Game.Feed("click Totem1/ModeSelector", "wait 2");
			Assert.Contains("OnModeSelector 1 Close -> Ai", Game.Log);
			Assert.Equal(MultiplayerWorldMode.Ai, Kernel.Multiplayers.gameSettings.worldMode[1]);
			Assert.Equal(1, aTotems[1].NumPlayers);
			Game.Feed("click Totem1/ModeSelector", "wait 2");
			Assert.Equal(MultiplayerWorldMode.Close, Kernel.Multiplayers.gameSettings.worldMode[1]);

			// Own land can't be given to bots
			MultiplayerWorldMode aOwn = Kernel.Multiplayers.gameSettings.worldMode[0];
			Game.Feed("click Totem0/ModeSelector", "wait 2");
			Assert.Equal(aOwn, Kernel.Multiplayers.gameSettings.worldMode[0]);

			Game.Feed("click Totem2/ModeSelector", "wait 2", "click WorldSettings/mOkButton", "click mCharacter0", "click CharacterChoice/mOkButton");
			Game.Until(() => Kernel.GameSession.Run, "game started", 3000);
			Assert.Single(Kernel.GameSession.Actors.Bots);
			Assert.Equal(Lands.Get(2), Kernel.GameSession.Actors.Bots[0].HomeLand);
		}

		[Fact]
		public void CharacterChoiceShowsTheClassGoesBackAndStartsTheWorldWithIt()
		{
			WorldSettingsDialog aDialog = OpenWorldSettings();
			Game.Feed("click WorldSettings/mOkButton");
			CharacterChoiceForm aChoice = Kernel.FormManager.Get<CharacterChoiceForm>();

			// No class taken yet: OK is off and does nothing
			Assert.False(aChoice.OkButtonEnable);
			Game.Feed("click CharacterChoice/mOkButton");
			Assert.Same(aChoice.gameObject, Kernel.FormManager.TopForm);

			Game.Feed("click mCharacter1");
			Quavetro.Game.Settings.Actor aSettings = Kernel.GameBalance.Actors.Get("Valkyrie");
			Assert.Equal(aSettings.Characteristics.GetIntValue(Quavetro.Game.Settings.CharacteristicType.HpMax).ToString(), Game.Field<TextLabel>(aChoice, "mCharacterHp").Text);
			Assert.True(aChoice.OkButtonEnable);

			// Back returns to the world settings; OK there and here starts the world with the class
			Game.Feed("click CharacterChoice/Back");
			Assert.Same(aDialog.gameObject, Kernel.FormManager.TopForm);
			Game.Feed("click WorldSettings/mOkButton", "click CharacterChoice/mOkButton");
			Game.Until(() => Kernel.GameSession.Run, "game started", 3000);

			Assert.Equal(ActorClass.Valkyrie, Game.Player.ActorClass);
			Assert.Equal(Land.Siberia, Game.Player.HomeLand);
			Assert.True(Kernel.Profiles.ActiveProfile.WorldCreated);
		}
	}
}
