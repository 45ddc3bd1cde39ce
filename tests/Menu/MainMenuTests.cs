using System;
using System.IO;
using UnityEngine;
using Xunit;
using Engine.UI;
using Quavetro.Game.Actors;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Menu
{
	using Kernel = Quavetro.Game.Kernel;

	// J13, J21, J23: the main menu, the settings dialog, exit and credits, by the player's input lines.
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

		private static bool Active(string thePath)
		{
			return Game.MainMenu.transform.Find(thePath).gameObject.activeInHierarchy;
		}

		private static bool OnTop<T>() where T : Engine.UI.Forms.Form
		{
			T aForm = Kernel.FormManager.Get<T>();
			return aForm != null && Kernel.FormManager.TopForm == aForm.gameObject;
		}

		// J13: each button shows its tab and hides the others; the multiplayer and settings menus open and go back
		[Fact]
		public void MenuButtonsShowTheirTabsAndMenus()
		{
			Assert.StartsWith("Release (ver.1.0.000", Game.Field<TextLabel>(Game.MainMenu, "mVersionText").Text);
			Game.Feed("click Play");
			Assert.True(Active("mTabsContainer/Profiles"));
			Assert.True(Game.MainMenu.transform.Find("mMainMenu/Play").GetComponent<Quavetro.Game.UI.MainMenuButton>().IsSelected);

			Game.Feed("click Multiplayer", "wait 30", "click Host");
			Assert.True(Active("mTabsContainer/MultiplayerProfiles"));
			Assert.False(Active("mTabsContainer/Profiles") || Game.MainMenu.IsMainMenuActive());
			Game.Feed("click Join");
			Assert.True(Active("mServerListPanel"));
			Assert.False(Active("mTabsContainer/MultiplayerProfiles"));

			Game.Feed("click mMultiplayerMenu/Back", "wait 30");
			Assert.True(Game.MainMenu.IsMainMenuActive());
			Game.Feed("click Settings", "wait 30");
			Assert.True(Game.MainMenu.IsSettingsMenuActive());
			Game.Feed("click mSettingsMenu/Back", "wait 30");
			Assert.True(Game.MainMenu.IsMainMenuActive() && !Game.MainMenu.IsSettingsMenuActive());
		}

		// J21: in a game's pause menu, the settings' music volume and language saved; the next start reads them
		[Fact]
		public void SettingsAreSavedAndReadAtTheNextStart()
		{
			Game.StartNewGame(ActorClass.Valkyrie);
			Game.OpenGameMenu();
			Game.Feed("click GameMenu/Settings", "wait 2", "select musicSlider", "action VolumeDown", "wait 1", "select languageSelector", "action RightSelect", "wait 2", "click Settings/Save");
			Assert.Contains(" ru ", File.ReadAllText(Path.Combine(Game.DataPath, "StreamingAssets/GameData/Settings/GameSettings.txt")));

			Game.Boot(true);
			Assert.Equal(0.45f, Kernel.GameSettings.musicValue, 3);
			Assert.Equal(0.45f, Kernel.MusicManager.Volume, 3);
			Assert.Equal("ru", Kernel.Localization.Language);
		}

		// J23: the credits open from the settings and close; Exit's No stays, its Yes quits through Application.Quit
		[Fact]
		public void CreditsCloseAndExitQuitsTheGame()
		{
			Game.Feed("click mMainMenu/Exit");
			Assert.True(OnTop<ExitDialog>());
			Game.Feed("click Exit/No");
			Assert.True(OnTop<MainMenuNewForm>());

			Game.StartNewGame(ActorClass.Valkyrie);
			Game.OpenGameMenu();
			Game.Feed("click GameMenu/Settings", "click Settings/Credits");
			Assert.True(OnTop<CreditsDialog>());
			Game.Feed("click Credits/Close");
			Assert.True(OnTop<SettingsDialog>());

			Game.Feed("click Settings/Save", "click GameMenu/Exit");
			Game.LoadScene("MainMenu");
			Game.Until(() => OnTop<MainMenuNewForm>(), "main menu");
			Game.Feed("click mMainMenu/Exit", "click Exit/Yes");
			Assert.Contains("Exit game: ", Game.Log);
			Assert.True(EngineHost.IsQuitting);
		}
	}
}
