using System;
using UnityEngine.Networking;
using Steamworks;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Profiles;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Tests.Multiplayer;
using Tests.Support;

namespace Tests.Menu
{
	using Kernel = Quavetro.Game.Kernel;

	// J15, J16: the menu side of hosting and joining a network game, by run A's and run B's lines.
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

		// J15
		[Fact]
		public void HostingCreatesTheNetworkProfileAndItsLobbySettings()
		{
			Game.Feed("click Multiplayer", "click Host", "click Slot0/NewGame", "click mPlayerCount", "click mPlayerCount", "text mPassword secret", "click Create");

			Profile aProfile = Kernel.Profiles.GetProfile(ProfileGroup.GroupType.Multiplayer, 0);
			Assert.True(aProfile.IsCreated);
			Assert.EndsWith(" World", aProfile.Name);
			Assert.True(Kernel.Profiles.IsMultiplayerMode);
			Assert.Contains("InitLobby " + aProfile.Name + " 8 players", Game.Log);
			Assert.Equal("secret", Kernel.Multiplayers.currentLobby.password);
			Assert.Equal(2, Kernel.Multiplayers.gameSettings.maxPlayersOnWorld);
			Mp.Until<WorldSettingsDialog>();
			Assert.Equal(Kernel.Multiplayers.GetFreeWorldSlot(), Kernel.FormManager.Get<WorldSettingsDialog>().TotemIndex);
		}

		// J16: Hal's server on the list; a wrong password leaves it there, the right one joins (the wait form shows its text till the
		// lobby answers); Hal's game answers; Hal leaves: the lobby passes to this game, not its creator, which leaves it and tells
		// the player
		[Fact]
		public void JoiningAPasswordServerFromTheList()
		{
			CSteamID aMe = Kernel.Multiplayers.GetSteamID();
			RemotePeer aHal = new RemotePeer("Hal");
			CSteamID aLobby = aHal.OpenLobby("0|1|" + aHal.Id + "|0|Warrior|2|2|2|2|0", "1|" + aHal.Id);

			ServerListPanel aList = Game.Field<ServerListPanel>(Game.MainMenu, "mServerListPanel");
			Game.Feed("click Multiplayer", "click Join", "wait 2");
			Assert.Equal("Hal World", aList.SelectedServer.name);
			Game.Feed("click joinButton", "wait 2", "text mPassword wrong", "click ServerPasswordDialog/Yes", "wait 2");
			Assert.False(Kernel.Multiplayers.IsInLobby());
			Game.Feed("click joinButton", "wait 2", "text mPassword secret", "click ServerPasswordDialog/Yes");
			Assert.Equal("Connecting to the game...", Kernel.FormManager.Get<MessageBlockForm>().GetComponentInChildren<TMPro.TMP_Text>().text);

			// In the lobby, whose settings Hal's game updates with the new member in its land
			Mp.Until<WorldSettingsDialog>();
			Assert.Equal(ProfileGroup.GroupType.Temporary, Kernel.Profiles.ActiveProfile.GroupType);
			aHal.As(() =>
			{
				SteamMatchmaking.SetLobbyData(aLobby, "settings", "0|2|" + aHal.Id + "|0|Warrior|" + aMe + "|0|Undefined|2|2|2|2|0");
				SteamMatchmaking.SetLobbyData(aLobby, "players", "2|" + aHal.Id + "|" + aMe);
			});
			Game.Feed("wait 2", "click WorldSettings/mOkButton");
			Mp.Until<CharacterChoiceForm>();
			Game.Feed("click mCharacter" + (int)ActorClass.Shaman, "click CharacterChoice/mOkButton");

			aHal.Accept(3);
			Game.Frames(3);
			aHal.Pump();
			Assert.Contains("Connected to server! ID = 3", Game.Log);
			MessagePlayerId aPlayerId = new MessagePlayerId();
			aPlayerId.Deserialize(aHal.Received((short)NetworkMessageType.PLAYER_ID)[0]);
			Assert.Equal(new object[] { 3, aMe.m_SteamID, false }, new object[] { aPlayerId.connectionId, aPlayerId.steamId, aPlayerId.isServer });

			aHal.As(() => SteamMatchmaking.LeaveLobby(aLobby));
			Mp.Until<OneButtonDialog>();
			Assert.Equal(Kernel.Localization.Get("SERVER_NOTAVAILABLE"), Kernel.FormManager.Get<OneButtonDialog>().Text);
			Assert.False(Kernel.Multiplayers.IsInLobby());
		}
	}
}
