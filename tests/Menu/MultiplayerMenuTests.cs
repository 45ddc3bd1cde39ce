using System;
using UnityEngine;
using Xunit;
using Engine.UI;
using Quavetro.Game.Profiles;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Menu
{
	using Kernel = Quavetro.Game.Kernel;

	// J15, J16: the menu side of hosting and joining a network game.
	[Collection("EngineHost")]
	public class MultiplayerMenuTests : IDisposable
	{
		public MultiplayerMenuTests()
		{
			Game.Boot();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void HostingCreatesTheNetworkProfileAndItsLobbySettings()
		{
			// A network slot with its hidden server settings (player count 1 to 4)
			MultiplayerProfileSlot aSlot = Game.Place<MultiplayerProfileSlot>(0, 0);
			aSlot.ServerSettings.gameObject.SetActive(false);
			aSlot.ProfileIndex = 0;
			aSlot.Profile = Kernel.Profiles.GetProfile(ProfileGroup.GroupType.Multiplayer, 0);
			TextSelector aCount = Game.Field<TextSelector>(aSlot.ServerSettings, "mPlayerCount");
			for (int i = 1; i <= 4; i++)
			{
				aCount.AddItem(i.ToString(), null);
			}

			aSlot.NewGame();
			Assert.True(aSlot.ServerSettings.gameObject.activeSelf);
			aSlot.ServerSettings.Password = "secret";
			string aWorld = aSlot.ServerSettings.WorldName;
			Assert.EndsWith(" World", aWorld);

			Game.MainMenu.SelectMultiplayerProfile(aSlot);
			Game.MainMenu.CreateMultiplayerServer();
			Assert.True(aSlot.Profile.IsCreated);
			Assert.Equal(aWorld, aSlot.Profile.Name);
			Assert.True(Kernel.Profiles.IsMultiplayerMode);
			Assert.Contains("InitLobby " + aWorld + " 16 players", Game.Log);
			Assert.Equal("secret", Kernel.Multiplayers.currentLobby.password);
			Assert.Equal(4, Kernel.Multiplayers.gameSettings.maxPlayersOnWorld);

			WorldSettingsDialog aDialog = Kernel.FormManager.Get<WorldSettingsDialog>();
			Assert.Same(aDialog.gameObject, Kernel.FormManager.TopForm);
			Game.Frames(1);
			Assert.Equal(Kernel.Multiplayers.GetFreeWorldSlot(), aDialog.TotemIndex);
		}

		[Fact]
		public void ServerListShowsAHostedLobbyAndJoinWaitsForIt()
		{
			// A lobby hosted on this Steam (the host's side of J15)
			Kernel.Multiplayers.InitLobby("Host World", string.Empty, false, 4);
			Kernel.Multiplayers.CreateLobby(4);
			Game.Frames(2);
			Kernel.Multiplayers.InitLobbyData();

			// The menu's server list (multiplayer menu, join) lists it
			ServerListPanel aList = Game.Field<ServerListPanel>(Game.MainMenu, "mServerListPanel");
			Game.Feed("click Multiplayer", "click Join", "wait 2");
			Assert.NotNull(aList.SelectedServer);
			Assert.Equal("Host World", aList.SelectedServer.name);

			Game.Feed("click joinButton");
			Assert.Same(Kernel.FormManager.Get<MessageBlockForm>().gameObject, Kernel.FormManager.TopForm);
			Assert.Equal("LOBBY_CONNECTION_WAIT", Kernel.FormManager.Get<MessageBlockForm>().TextId);
			Assert.Equal(aList.SelectedServer.ownerID, Kernel.Multiplayers.currentLobby.ownerID);

			// In the lobby: a temporary network profile and the world settings of the host's game
			Game.Until(() => Kernel.FormManager.Get<WorldSettingsDialog>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<WorldSettingsDialog>().gameObject, "world settings");
			Assert.Contains("OnClientLobbyEnter()", Game.Log);
			Assert.Equal(ProfileGroup.GroupType.Temporary, Kernel.Profiles.ActiveProfile.GroupType);
		}
	}
}
