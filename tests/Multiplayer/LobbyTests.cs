using System;
using UnityEngine.Networking;
using UnityEngine.UI;
using Steamworks;
using Xunit;
using Quavetro.Game.UI;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// J126: the Steam lobby the host's game creates, as another player's server list finds it.
	[Collection("EngineHost")]
	public class LobbyTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void CreatedLobbyIsListedWithItsSettings()
		{
			Mp.Host("secret");
			CSteamID aHost = Kernel.Multiplayers.GetSteamID();

			// Bob's server list: refresh, the lobby list comes back
			RemotePeer aBob = new RemotePeer("Bob");
			ServerListPanel aList = Mp.ServerList();
			aBob.As(() =>
			{
				aList.PressRefresh();
				SteamAPI.RunCallbacks();
			});

			Assert.Equal(Kernel.Multiplayers.LobbyID, aList.SteamId);
			LobbyData aLobby = aList.SelectedServer;
			Assert.Equal("Player World", aLobby.name);
			Assert.Equal("secret", aLobby.password);
			Assert.Equal(8, aLobby.numPlayersMax);
			Assert.Equal(1, aLobby.numPlayers);
			Assert.Equal(aHost, aLobby.ownerID);
			Assert.Equal(Kernel.Version.GetShort(), aLobby.gameVersion);
			Assert.Equal(5555, aLobby.hostPort);
			Assert.False(aLobby.isBanned);
			Assert.True(aList.transform.Find("joinButton").GetComponent<Button>().interactable);
		}

		[Fact]
		public void BannedPlayerIsKickedAndCannotJoinAgain()
		{
			Mp.Host();
			RemotePeer aBob = new RemotePeer("Bob");
			aBob.Join(Kernel.Multiplayers.LobbyID);
			aBob.ReceiveWorld();

			// The host bans Bob (the diplomacy panel's ban, confirmed)
			Kernel.Multiplayers.BanPlayer(aBob.Id);
			Game.Frames(2);
			aBob.Pump();

			// Bob's game hears it is banned
			NetworkReader aKick = aBob.ReceivedRpcs("RpcDeletePlayer")[0];
			Assert.Equal(aBob.Id.ToString(), aKick.ReadString());
			Assert.True(aKick.ReadBoolean());

			// The lobby as Bob's server list sees it: banned, not joinable
			LobbyData aLobby = null;
			bool aJoinable = true;
			aBob.As(() =>
			{
				aLobby = Kernel.Multiplayers.GetLobbyData(Kernel.Multiplayers.LobbyID);
				aJoinable = Kernel.Multiplayers.IsServerJoinable(aLobby);
			});
			Assert.True(aLobby.isBanned);
			Assert.False(aJoinable);
		}
	}
}
