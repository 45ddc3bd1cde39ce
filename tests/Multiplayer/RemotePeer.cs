using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Steamworks;
using Quavetro.Game.Actors;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Multiplayer
{
	// The other side of a multiplayer game in this process: a second Steam user whose own game does not run here.
	// It speaks to the game only through Steam (the lobby, P2P packets), with the game's own transport
	// (SteamNetworkingManager, SteamConnection) and messages, as the other game's MultiplayerManager would; its
	// transport runs only while it is the signed-in user (Pump), never in the game's frames.
	public sealed class RemotePeer
	{
		private static readonly short[] sListened = { MsgType.Rpc, MsgType.Owner, MsgType.Ready, MsgType.AddPlayer };

		public readonly CSteamID Id;
		public readonly CSteamID GameUser;
		public readonly SteamNetworkingManager Transport;
		public SteamConnection Connection;
		public int NetworkId = -1;

		/// <summary>The peer's player object on the host (the UNet Owner message).</summary>
		public NetworkInstanceId PlayerObject;

		/// <summary>The custom P2P packets received (type, the rest of the packet).</summary>
		public readonly List<KeyValuePair<P2P_PacketType, byte[]>> Packets = new List<KeyValuePair<P2P_PacketType, byte[]>>();

		/// <summary>The UNet messages received on the connection (type, body).</summary>
		public readonly List<KeyValuePair<short, byte[]>> Messages = new List<KeyValuePair<short, byte[]>>();

		public RemotePeer(string theName)
		{
			GameUser = SteamStandIn.CurrentUser;
			Id = SteamStandIn.AddUser(theName);
			Transport = new GameObject("[RemotePeer " + theName + "]").AddComponent<SteamNetworkingManager>();
			Transport.enabled = false;
			Transport.PacketHandler += OnPacket;
		}

		/// <summary>This peer's password lobby "Hal World" of this game's version, as his game hosts it: its settings and players
		/// (a saved session's if theSaved).</summary>
		public CSteamID OpenLobby(string theSettings, string thePlayers, bool theSaved = false)
		{
			CSteamID aLobby = CSteamID.Nil;
			As(() =>
			{
				SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, 8);
				SteamMatchmaking.RequestLobbyList();
				aLobby = SteamMatchmaking.GetLobbyByIndex(0);
				SteamMatchmaking.SetLobbyData(aLobby, "name", "Hal World");
				SteamMatchmaking.SetLobbyData(aLobby, "password", "secret");
				SteamMatchmaking.SetLobbyData(aLobby, "creator", Id.ToString());
				if (theSaved)
				{
					SteamMatchmaking.SetLobbyData(aLobby, "saved_session", "1");
				}
				SteamMatchmaking.SetLobbyData(aLobby, "max_players", "8");
				SteamMatchmaking.SetLobbyData(aLobby, "game_version", Quavetro.Game.Kernel.Version.GetShort());
				SteamMatchmaking.SetLobbyData(aLobby, "settings", theSettings);
				SteamMatchmaking.SetLobbyData(aLobby, "players", thePlayers);
			});
			return aLobby;
		}

		/// <summary>Runs theAction with this peer signed in.</summary>
		public void As(Action theAction)
		{
			CSteamID aWas = SteamStandIn.CurrentUser;
			SteamStandIn.CurrentUser = Id;
			try
			{
				theAction();
			}
			finally
			{
				SteamStandIn.CurrentUser = aWas;
			}
		}

		/// <summary>One update of the peer's transport: reads what came to it.</summary>
		public void Pump()
		{
			As(() => typeof(SteamNetworkingManager).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Transport, null));
		}

		/// <summary>
		/// Joins the game's Steam lobby (in theLand if not -1: the world settings' land chosen, a SELECT_TOTEM lobby chat
		/// command) and its running game as a joining game does: ClientConnect (ClientConnected gives the network id), ready,
		/// a player asked for, PLAYER_ID (a Berserk, as run B chooses). Until the world has come (ReceiveWorld) the transport is connecting:
		/// what the host sends meanwhile waits in its buffer.
		/// </summary>
		public void Join(CSteamID theLobby, int theLand = -1)
		{
			Transport.ConnectionState = SteamNetworkingManager.State.Connecting;
			As(() => SteamMatchmaking.JoinLobby(theLobby));
			Game.Frames(2);
			if (theLand >= 0)
			{
				As(() => Quavetro.Game.Kernel.Multiplayers.SendChatMessage(ChatCommandID.SELECT_TOTEM, theLand.ToString()));
				Game.Frames(2);
			}
			As(() => Transport.SendP2PPacket(GameUser, P2P_PacketType.ClientConnect));
			Game.Until(() => { Pump(); return NetworkId >= 0; }, "ClientConnected", 20);
			Open(NetworkId);

			MessagePlayerId aPlayerId = new MessagePlayerId();
			aPlayerId.connectionId = NetworkId;
			aPlayerId.steamId = Id.m_SteamID;
			aPlayerId.playerClass = (int)ActorClass.Berserk;
			As(() =>
			{
				Connection.Send(MsgType.Ready, new EmptyMessage());
				NetworkWriter aWriter = new NetworkWriter();
				aWriter.StartMessage(MsgType.AddPlayer);
				aWriter.Write((ushort)0);
				aWriter.WriteBytesAndSize(null, 0);
				aWriter.FinishMessage();
				Connection.SendWriter(aWriter, 0);
				Connection.Send((short)NetworkMessageType.PLAYER_ID, aPlayerId);
			});
			Game.Frames(2);
			Pump();
		}

		/// <summary>Takes the host's world snapshot part by part (SaveFilePart packets; each part but the last is acknowledged
		/// with INIT_DATA_RECEIVED), then is connected: what the transport buffered meanwhile is handled. Gives the file.</summary>
		public byte[] ReceiveWorld()
		{
			MemoryStream aFile = new MemoryStream();
			int aSize = -1;
			int aPacket = 0;
			Game.Until(() =>
			{
				Pump();
				for (; aPacket < Packets.Count; aPacket++)
				{
					if (Packets[aPacket].Key != P2P_PacketType.SaveFilePart)
					{
						continue;
					}
					BinaryReader aReader = new BinaryReader(new MemoryStream(Packets[aPacket].Value));
					aReader.ReadInt32();
					int aOffset = aReader.ReadInt32();
					int aPart = aReader.ReadInt32();
					aSize = aReader.ReadInt32();
					aFile.Position = aOffset;
					aFile.Write(aReader.ReadBytes(aPart), 0, aPart);
					if (aOffset + aPart < aSize)
					{
						MessageInitialDataReceived aReceived = new MessageInitialDataReceived();
						aReceived.dataOffset = aOffset + aPart;
						Send((short)NetworkMessageType.INIT_DATA_RECEIVED, aReceived);
					}
				}
				return aSize >= 0 && aFile.Length == aSize;
			}, "world snapshot", 50);
			Transport.ConnectionState = SteamNetworkingManager.State.Connected;
			return aFile.ToArray();
		}

		/// <summary>As the game's host: accepts the game's P2P session, waits for its ClientConnect, answers ClientConnected
		/// with theNetworkId and opens the connection to it.</summary>
		public void Accept(int theNetworkId)
		{
			Transport.ConnectionState = SteamNetworkingManager.State.Connected;
			As(() => SteamNetworking.AcceptP2PSessionWithUser(GameUser));
			Game.Until(() => { Pump(); return Packets.Exists(p => p.Key == P2P_PacketType.ClientConnect); }, "ClientConnect", 20);
			As(() => Transport.SendP2PPacket(GameUser, P2P_PacketType.ClientConnected, theNetworkId));
			Open(theNetworkId);
		}

		/// <summary>Sends a UNet message.</summary>
		public void Send(short theType, MessageBase theMessage)
		{
			As(() => Connection.Send(theType, theMessage));
		}

		/// <summary>Sends theCommand (e.g. CmdPlayerMoveStop) of the peer's player object, its arguments written by
		/// theArguments, as the weaver's CallCmd of the other game writes it.</summary>
		public void Command(string theCommand, Action<NetworkWriter> theArguments)
		{
			NetworkWriter aWriter = new NetworkWriter();
			aWriter.StartMessage(MsgType.Command);
			aWriter.WritePackedUInt32((uint)Hash("kCmd" + theCommand));
			aWriter.Write(PlayerObject);
			theArguments(aWriter);
			aWriter.FinishMessage();
			As(() => Connection.SendWriter(aWriter, 0));
		}

		/// <summary>The bodies of the received messages of theType.</summary>
		public List<NetworkReader> Received(short theType)
		{
			List<NetworkReader> aResult = new List<NetworkReader>();
			foreach (KeyValuePair<short, byte[]> aMessage in Messages)
			{
				if (aMessage.Key == theType)
				{
					aResult.Add(new NetworkReader(aMessage.Value));
				}
			}
			return aResult;
		}

		/// <summary>The bodies (after the hash and the object) of the received RPCs theRpc (e.g. RpcHit).</summary>
		public List<NetworkReader> ReceivedRpcs(string theRpc)
		{
			List<NetworkReader> aResult = new List<NetworkReader>();
			int aHash = Hash("kRpc" + theRpc);
			foreach (NetworkReader aReader in Received(MsgType.Rpc))
			{
				if ((int)aReader.ReadPackedUInt32() == aHash)
				{
					aReader.ReadNetworkId();
					aResult.Add(aReader);
				}
			}
			return aResult;
		}

		/// <summary>The hash the weaver gave a command or RPC of MultiplayerPlayerUpdater (its static field, e.g. kCmdCmdHit).</summary>
		public static int Hash(string theField)
		{
			return (int)typeof(MultiplayerPlayerUpdater).GetField(theField, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		}

		private void Open(int theNetworkId)
		{
			Connection = Transport.CreateConnection(GameUser, theNetworkId);
			foreach (short aType in sListened)
			{
				Listen(aType);
			}
			foreach (NetworkMessageType aType in Enum.GetValues(typeof(NetworkMessageType)))
			{
				Listen((short)aType);
			}
			// The host's objects are not made here: the peer's own game is not in this process
			Connection.RegisterHandler(MsgType.ObjectSpawn, delegate { });
			Connection.RegisterHandler(MsgType.ObjectDestroy, delegate { });
		}

		private void Listen(short theType)
		{
			Connection.RegisterHandler(theType, delegate(NetworkMessage theMessage)
			{
				byte[] aBody = theMessage.reader.ReadBytes(theMessage.reader.Length - (int)theMessage.reader.Position);
				Messages.Add(new KeyValuePair<short, byte[]>(theMessage.msgType, aBody));
				if (theMessage.msgType == MsgType.Owner)
				{
					PlayerObject = new NetworkReader(aBody).ReadNetworkId();
				}
			});
		}

		private void OnPacket(P2P_PacketType theType, CSteamID theSender, BinaryReader theReader)
		{
			byte[] aRest = theReader.ReadBytes((int)(theReader.BaseStream.Length - theReader.BaseStream.Position));
			Packets.Add(new KeyValuePair<P2P_PacketType, byte[]>(theType, aRest));
			if (theType == P2P_PacketType.ClientConnected)
			{
				NetworkId = BitConverter.ToInt32(aRest, 0);
			}
		}
	}
}
