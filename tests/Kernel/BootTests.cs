using System;
using Xunit;
using Engine;
using Quavetro.Game;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Boot
{
	// The game's start: the Kernel of the first scene, the logo, then the main menu.
	[Collection("EngineHost")]
	public class BootTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J1: the container, the version and tables loaded, frames run the logo on to the main menu
		[Fact]
		public void BootsThroughTheLogoToTheMainMenu()
		{
			Game.Boot();

			Assert.NotNull(DContainer.Container);
			Assert.Same(Kernel.Multiplayers, Kernel.GameSession.Multiplayer);
			Assert.Equal("1.0.000", Kernel.Version.GetShort());
			Assert.Contains("LoadScene Logo", Game.Log);
			Assert.Contains("LoadScene MainMenu", Game.Log);
			Assert.Same(Kernel.FormManager.Get<MainMenuNewForm>().gameObject, Kernel.FormManager.TopForm);
		}
	}
}
