using System;
using System.IO;
using UnityEngine;
using Xunit;
using Engine.UI;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Menu
{
	using Kernel = Quavetro.Game.Kernel;

	// J13, J21, J23: the main menu, the settings dialog, exit and credits.
	[Collection("EngineHost")]
	public class MainMenuTests : IDisposable
	{
		public MainMenuTests()
		{
			Game.Boot();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// A button of one of the form's menus, as the prefab holds them
		private static void GiveButton(MainMenuNewForm theForm, string theMenu, string theName)
		{
			MainMenuButton aButton = new GameObject(theName).AddComponent<MainMenuButton>();
			Game.SetField(Game.Field<object>(theForm, theMenu), "mButtons", new MainMenuButton[] { aButton });
		}

		[Fact]
		public void MainMenuShowsVersionAndTheTabOfTheChosenButton()
		{
			MainMenuNewForm aMenu = Game.MainMenu;
			Assert.Equal("Release (ver." + Kernel.Version + ")", Game.Field<TextLabel>(aMenu, "mVersionText").Text);
			Assert.StartsWith("Release (ver.1.0.000", Game.Field<TextLabel>(aMenu, "mVersionText").Text);

			// Two buttons of the menu, each with its highlight and tab
			MainMenuButton aNewGame = Game.Place<MainMenuButton>(0, 0);
			MainMenuButton aSettings = Game.Place<MainMenuButton>(0, 0);
			Game.SetField(Game.Field<object>(aMenu, "mMainMenu"), "mButtons", new MainMenuButton[] { aNewGame, aSettings });

			aMenu.MenuSelect(aNewGame);
			Assert.True(aNewGame.IsSelected && aNewGame.Tab.activeSelf);
			Assert.False(aSettings.IsSelected || aSettings.Tab.activeSelf);

			aMenu.MenuSelect(aSettings);
			Assert.False(aNewGame.IsSelected || aNewGame.Tab.activeSelf);
			Assert.True(aSettings.IsSelected && aSettings.Tab.activeSelf);

			aMenu.MenuSelect(null);
			Assert.False(aSettings.IsSelected || aSettings.Tab.activeSelf);
		}

		[Fact]
		public void SettingsAreSavedAndReadAtTheNextStart()
		{
			SettingsDialog aDialog = Kernel.FormManager.Activate<SettingsDialog>("Settings");
			SliderEx aMusic = aDialog.transform.Find("musicSlider").GetComponent<SliderEx>();
			aMusic.value = 0.25f;
			aDialog.OnVolumeChange(aMusic);
			aDialog.transform.Find("languageSelector").GetComponent<TextSelector>().SelectNext();
			aDialog.PressSave();
			Assert.Contains(" ru ", File.ReadAllText(Path.Combine(Game.DataPath, "StreamingAssets/GameData/Settings/GameSettings.txt")));

			Game.Boot(true);
			Assert.Equal(0.25f, Kernel.GameSettings.musicValue);
			Assert.Equal(0.25f, Kernel.MusicManager.Volume);
			Assert.Equal("ru", Kernel.Localization.Language);
		}

		[Fact]
		public void ExitQuitsTheGame()
		{
			// The menu's last button is Exit
			GiveButton(Game.MainMenu, "mMainMenu", "Exit");
			Game.MainMenu.PressExit();
			Kernel.FormManager.Get<ExitDialog>().PressYes();
			Game.Frames(1);
			Assert.Contains("Exit game: ", Game.Log);
			Assert.True(EngineHost.IsQuitting);
		}

		[Fact]
		public void CreditsOpenFromTheSettingsAndClose()
		{
			SettingsDialog aDialog = Kernel.FormManager.Activate<SettingsDialog>("Settings");
			aDialog.PressCredits();
			CreditsDialog aCredits = Kernel.FormManager.Get<CreditsDialog>();
			Assert.Same(aCredits.gameObject, Kernel.FormManager.TopForm);
			aCredits.PressClose();
			Assert.Same(aDialog.gameObject, Kernel.FormManager.TopForm);
		}
	}
}
