using System;
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;
using Xunit;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// J127-J129: the host's game (run A's lines) and its own client, another game connecting over Steam P2P, UNet's player objects and ids (the joining side: tests/Menu/MultiplayerMenuTests).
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
