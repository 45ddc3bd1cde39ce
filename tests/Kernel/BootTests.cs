using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Engine;
using Quavetro.Game.UI.Forms;

namespace Tests.Boot
{
	using Kernel = Quavetro.Game.Kernel;

	// The game's start: the Kernel of the first scene, the logo, then the main menu.
	[Collection("EngineHost")]
	public class BootTests : IDisposable
	{
		private readonly string mProfiles = Path.Combine(Path.GetTempPath(), "quavetro-boot-" + Guid.NewGuid().ToString("N"));

		// The profiles go to a temp folder (Application.persistentDataPath)
		public BootTests()
		{
			Environment.SetEnvironmentVariable("QUAVETRO_PERSISTENT_PATH", mProfiles);
			EngineHost.Reset();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			Environment.SetEnvironmentVariable("QUAVETRO_PERSISTENT_PATH", null);
			if (Directory.Exists(mProfiles))
			{
				Directory.Delete(mProfiles, true);
			}
		}

		// Frames until the scene is loaded, its settings object placed (scenes are not written), frames until the loader is done
		private static void LoadScene(string theName)
		{
			for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != theName; i++)
			{
				EngineHost.Frame();
			}
			Assert.Equal(theName, SceneManager.GetActiveScene().name);
			EngineHost.Feed("place SceneSettings 0 0");
			for (int i = 0; i < 600 && (i < 2 || Kernel.SceneLoader.IsBusy); i++)
			{
				EngineHost.Frame();
			}
			Assert.False(Kernel.SceneLoader.IsBusy);
		}

		[Fact]
		public void BootsThroughTheLogoToTheMainMenu()
		{
			new GameObject("Kernel").AddComponent<Kernel>();

			Assert.NotNull(DContainer.Container);
			Assert.Same(Kernel.Multiplayers, Kernel.GameSession.Multiplayer);
			Assert.Equal("1.0.000", Kernel.Version.GetShort());

			LoadScene("Logo");
			LogoForm aLogo = Kernel.FormManager.Get<LogoForm>();
			Assert.NotNull(aLogo);

			// The skip button
			aLogo.LoadMainMenu();
			LoadScene("MainMenu");

			Assert.NotNull(Kernel.FormManager.Get<MainMenuNewForm>());
			Assert.Same(Kernel.FormManager.Get<MainMenuNewForm>().gameObject, Kernel.FormManager.TopForm);
		}
	}
}
