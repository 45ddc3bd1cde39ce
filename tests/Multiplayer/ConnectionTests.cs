using System;
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// J127-J129: the host's game and its own client, another game connecting over Steam P2P, UNet's player objects and ids.
	[Collection("EngineHost")]
	public class ConnectionTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J127
		[Fact]
		public void HostStartsItsGameAndClientsConnect()
		{
			Mp.Host();

			MultiplayerManager aManager = Kernel.Multiplayers;
			Assert.True(aManager.IsServer());
			Assert.True(NetworkServer.active);
			Assert.Equal(5555, aManager.networkManager.networkPort);
			Assert.Equal("NA|NA|5555", aManager.GetLobbyData("host_data"));
			Assert.True(aManager.updater.IsRunning);

			// The host's own client joined: its player object is the local player, connection 0
			MultiplayerPlayerUpdater aOwn = aManager.playerUpdater;
			Assert.Equal("[MP_Player]", aOwn.name);
			Assert.True(aOwn.isLocalPlayer);
			Assert.Equal(0, aOwn.NetworkID);
			Assert.Equal(0, aManager.FindPlayer(aManager.GetSteamID()).networkID);

			// Another game connects over P2P
			RemotePeer aBob = new RemotePeer("Bob");
			aBob.Join(aManager.LobbyID);
			Assert.Contains("Client connecting " + aBob.Id + " networkID " + aBob.NetworkId + " OK", Game.Log);
			SteamConnection aConnection = (SteamConnection)NetworkServer.connections[aBob.NetworkId];
			Assert.Equal(aBob.Id, aConnection.SteamId);
		}

		// J127: the joining side, from the main menu's server list to the host's answer
		[Fact]
		public void ClientJoinsTheLobbyOwnersGame()
		{
			Game.Boot();
			CSteamID aMe = Kernel.Multiplayers.GetSteamID();

			// Hal's game hosts: its lobby with the data a host's game writes
			RemotePeer aHal = new RemotePeer("Hal");
			CSteamID aLobby = CSteamID.Nil;
			aHal.As(() =>
			{
				SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, 8);
				SteamMatchmaking.RequestLobbyList();
				aLobby = SteamMatchmaking.GetLobbyByIndex(0);
				SteamMatchmaking.SetLobbyData(aLobby, "name", "Hal World");
				SteamMatchmaking.SetLobbyData(aLobby, "creator", aHal.Id.ToString());
				SteamMatchmaking.SetLobbyData(aLobby, "max_players", "8");
				SteamMatchmaking.SetLobbyData(aLobby, "game_version", Kernel.Version.GetShort());
				SteamMatchmaking.SetLobbyData(aLobby, "settings", "0|1|" + aHal.Id + "|0|Warrior|2|2|2|2|0");
				SteamMatchmaking.SetLobbyData(aLobby, "players", "1|" + aHal.Id);
			});

			// The server list shows it; join (no password)
			ServerListPanel aList = Game.MainMenu.GetComponentInChildren<ServerListPanel>(true);
			Game.Feed("click Multiplayer", "click Join");
			Game.Until(() => aList.SelectedServer != null, "Hal's server listed", 10);
			Game.Feed("click joinButton");

			// In the lobby, whose settings Hal's game updates with the new member in its land: world settings OK, the character
			Game.Until(() => Kernel.FormManager.Get<WorldSettingsDialog>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<WorldSettingsDialog>().gameObject, "world settings");
			aHal.As(() =>
			{
				SteamMatchmaking.SetLobbyData(aLobby, "settings", "0|2|" + aHal.Id + "|0|Warrior|" + aMe + "|0|Undefined|2|2|2|2|0");
				SteamMatchmaking.SetLobbyData(aLobby, "players", "2|" + aHal.Id + "|" + aMe);
			});
			Game.Frames(2);
			Kernel.FormManager.Get<WorldSettingsDialog>().PressOk();
			Mp.ChooseCharacter(ActorClass.Shaman);

			// Hal's game answers the P2P connect; this game's client then introduces itself
			aHal.Accept(3);
			Game.Frames(3);
			aHal.Pump();

			Assert.Contains("Connected to server! ID = 3", Game.Log);
			Assert.Equal(3, Kernel.Multiplayers.GetNetworkID());
			Assert.Single(aHal.Received(MsgType.Ready));
			Assert.Single(aHal.Received(MsgType.AddPlayer));
			MessagePlayerId aPlayerId = new MessagePlayerId();
			aPlayerId.Deserialize(aHal.Received((short)NetworkMessageType.PLAYER_ID)[0]);
			Assert.Equal(3, aPlayerId.connectionId);
			Assert.Equal(aMe.m_SteamID, aPlayerId.steamId);
			Assert.False(aPlayerId.isServer);

			// Hal's game goes away: the lobby passes to this game, not its creator; it leaves it and tells the player
			aHal.As(() => SteamMatchmaking.LeaveLobby(aLobby));
			Game.Until(() => Kernel.FormManager.Get<OneButtonDialog>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<OneButtonDialog>().gameObject, "error dialog", 10);
			Assert.Equal(Kernel.Localization.Get("SERVER_NOTAVAILABLE"), Kernel.FormManager.Get<OneButtonDialog>().Text);
			Assert.False(Kernel.Multiplayers.IsInLobby());
			Assert.Equal(MultiplayerUpdater.ServerStateID.NONE, Kernel.Multiplayers.updater.ServerState);
		}

		// J128: what the host sends while the joining game is still connecting waits in its transport
		[Fact]
		public void HostMessagesWaitUntilTheWorldIsLoaded()
		{
			Mp.Host();
			RemotePeer aBob = new RemotePeer("Bob");
			aBob.Join(Kernel.Multiplayers.LobbyID);

			// Bob's data reached the host through its transport and connection
			Assert.Equal(aBob.NetworkId, Kernel.Multiplayers.FindPlayer(aBob.Id).networkID);

			// The host's answers came, but wait in Bob's connecting transport; only the world's first part was handled
			Assert.Empty(aBob.Messages);
			Assert.Contains(aBob.Packets, p => p.Key == P2P_PacketType.SaveFilePart);

			aBob.ReceiveWorld();
			Assert.Equal(MsgType.Owner, aBob.Messages[0].Key);
			Assert.NotEmpty(aBob.Received((short)NetworkMessageType.PLAYER_IDS));
		}

		// J129
		[Fact]
		public void EachConnectionGetsAPlayerObjectAndTheIds()
		{
			Mp.Host();
			RemotePeer aBob = new RemotePeer("Bob");
			aBob.Join(Kernel.Multiplayers.LobbyID);
			aBob.ReceiveWorld();

			MultiplayerPlayerUpdater[] aObjects = UnityEngine.Object.FindObjectsOfType<MultiplayerPlayerUpdater>();
			Assert.Equal(2, aObjects.Length);
			MultiplayerPlayerUpdater aBobs = Array.Find(aObjects, o => !o.isLocalPlayer);
			Assert.Equal("[MP_Player]", aBobs.name);
			Assert.Equal(aBob.PlayerObject, aBobs.netId);
			Assert.Same(NetworkServer.connections[aBob.NetworkId], aBobs.connectionToClient);

			MessagePlayerIds aIds = new MessagePlayerIds();
			aIds.Deserialize(aBob.Received((short)NetworkMessageType.PLAYER_IDS)[0]);
			MessagePlayerIds.PlayerId aHost = Array.Find(aIds.playerIds, p => p.steamId == Kernel.Multiplayers.GetSteamID().m_SteamID);
			MessagePlayerIds.PlayerId aPeer = Array.Find(aIds.playerIds, p => p.steamId == aBob.Id.m_SteamID);
			Assert.Equal(0, aHost.networkId);
			Assert.True(aHost.isServer);
			Assert.Equal(aBob.NetworkId, aPeer.networkId);
			Assert.False(aPeer.isServer);
		}
	}
}
