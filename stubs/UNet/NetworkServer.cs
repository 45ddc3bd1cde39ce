// Stand-in for UnityEngine.Networking.NetworkServer (Unity UNet): the server of this process; clients reach it through
// connections paired in memory (the host's own client, NetworkClient.Connect) or added by the game (AddExternalConnection).
// A client in another process hears of the spawned objects (ObjectSpawn, once ready) and of their end (ObjectDestroy).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking
{
	public sealed class NetworkServer
	{
		private static bool sActive;
		private static bool sLocalClientActive;
		private static int sListenPort = -1;
		private static uint sLastNetId;
		private static Type sConnectionClass = typeof(NetworkConnection);
		private static readonly List<NetworkConnection> sConnections = new List<NetworkConnection>();
		private static readonly ReadOnlyCollection<NetworkConnection> sConnectionsView = sConnections.AsReadOnly();
		private static readonly Dictionary<short, NetworkMessageDelegate> sHandlers = new Dictionary<short, NetworkMessageDelegate>();

		public static bool active
		{
			get { return sActive; }
		}

		public static bool localClientActive
		{
			get { return sLocalClientActive; }
		}

		// Indexed by connectionId; the slots of gone connections hold null.
		public static ReadOnlyCollection<NetworkConnection> connections
		{
			get { return sConnectionsView; }
		}

		public static bool Listen(int theServerPort)
		{
			sListenPort = theServerPort;
			sActive = true;
			sHandlers[MsgType.Ready] = delegate(NetworkMessage theNetMsg) { SetClientReady(theNetMsg.conn); };
			sHandlers[MsgType.Command] = OnCommandMessage;
			return true;
		}

		public static void Shutdown()
		{
			foreach (NetworkConnection conn in sConnections.ToArray())
			{
				if (conn != null)
				{
					conn.Disconnect();
					conn.Dispose();
				}
			}
			sConnections.Clear();
			sHandlers.Clear();
			sConnectionClass = typeof(NetworkConnection);
			sListenPort = -1;
			sActive = false;
			sLocalClientActive = false;
		}

		public static void RegisterHandler(short theMsgType, NetworkMessageDelegate theHandler)
		{
			sHandlers[theMsgType] = theHandler;
		}

		public static void UnregisterHandler(short theMsgType)
		{
			sHandlers.Remove(theMsgType);
		}

		public static void ClearHandlers()
		{
			sHandlers.Clear();
		}

		public static void SetNetworkConnectionClass<T>() where T : NetworkConnection
		{
			sConnectionClass = typeof(T);
		}

		public static bool AddExternalConnection(NetworkConnection theConn)
		{
			int id = theConn.connectionId;
			if (id < 0 || (id < sConnections.Count && sConnections[id] != null))
			{
				Debug.LogError("AddExternalConnection failed, already connection for id:" + id);
				return false;
			}
			Add(theConn);
			theConn.InvokeHandlerNoData(MsgType.Connect);
			return true;
		}

		public static bool RemoveExternalConnection(int theConnectionId)
		{
			if (theConnectionId < 0 || theConnectionId >= sConnections.Count || sConnections[theConnectionId] == null)
			{
				return false;
			}
			sConnections[theConnectionId] = null;
			return true;
		}

		public static bool SendToAll(short theMsgType, MessageBase theMsg)
		{
			bool result = true;
			foreach (NetworkConnection conn in sConnections.ToArray())
			{
				if (conn != null)
				{
					result &= conn.Send(theMsgType, theMsg);
				}
			}
			return result;
		}

		public static void SetClientReady(NetworkConnection theConn)
		{
			bool wasReady = theConn.isReady;
			theConn.isReady = true;
			if (!wasReady && theConn.IsRemote)
			{
				foreach (NetworkIdentity identity in NetworkIdentity.OnServer())
				{
					theConn.SendWriter(SpawnMessage(identity), 0);
				}
			}
		}

		// [netId][asset][position]; the asset names the object's NetworkBehaviour types (the stand-in's assetId).
		private static NetworkWriter SpawnMessage(NetworkIdentity theIdentity)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.ObjectSpawn);
			writer.Write(theIdentity.netId);
			writer.Write(NetworkIdentity.AssetOf(theIdentity.gameObject));
			writer.Write(theIdentity.transform.position);
			writer.FinishMessage();
			return writer;
		}

		// Sends theWriter to the ready clients of other processes.
		internal static void SendToRemote(NetworkWriter theWriter)
		{
			foreach (NetworkConnection conn in sConnections.ToArray())
			{
				if (conn != null && conn.isReady && conn.IsRemote)
				{
					conn.SendWriter(theWriter, 0);
				}
			}
		}

		public static bool AddPlayerForConnection(NetworkConnection theConn, GameObject thePlayer, short thePlayerControllerId)
		{
			NetworkIdentity identity = NetworkIdentity.Of(thePlayer);
			if (!sActive)
			{
				Debug.LogError("AddPlayer: NetworkServer is not active");
				return false;
			}
			if (identity == null)
			{
				Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + thePlayer);
				return false;
			}
			foreach (PlayerController controller in theConn.playerControllers)
			{
				if (controller.playerControllerId == thePlayerControllerId && controller.gameObject != null)
				{
					Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + thePlayerControllerId);
					return false;
				}
			}
			theConn.playerControllers.Add(new PlayerController(thePlayer, thePlayerControllerId));
			identity.SetOwner(theConn, thePlayerControllerId);
			Spawn(identity, false);

			// The client makes it its local player on the Owner message.
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.Owner);
			writer.Write(identity.netId);
			writer.Write(thePlayerControllerId);
			writer.FinishMessage();
			theConn.SendWriter(writer, 0);
			return true;
		}

		public static void Spawn(GameObject theObject)
		{
			NetworkIdentity identity = NetworkIdentity.Of(theObject);
			if (identity == null)
			{
				Debug.LogError("SpawnObject " + theObject + " has no NetworkIdentity. Please add a NetworkIdentity to " + theObject);
				return;
			}
			Spawn(identity, true);
		}

		public static void Destroy(GameObject theObject)
		{
			NetworkIdentity identity = theObject != null ? theObject.GetComponent<NetworkIdentity>() : null;
			if (identity != null)
			{
				identity.NetworkDestroy();
			}
			UnityEngine.Object.Destroy(theObject);
		}

		public static void DestroyPlayersForConnection(NetworkConnection theConn)
		{
			foreach (PlayerController controller in theConn.playerControllers.ToArray())
			{
				if (controller.gameObject != null)
				{
					Destroy(controller.gameObject);
				}
			}
			theConn.playerControllers.Clear();
		}

		internal static void SendWriterToReady(NetworkWriter theWriter, int theChannelId)
		{
			foreach (NetworkConnection conn in sConnections.ToArray())
			{
				if (conn != null && conn.isReady)
				{
					conn.SendWriter(theWriter, theChannelId);
				}
			}
		}

		// The host's own client: connection 0, paired with theClientSide; what is spawned already starts on the client too.
		internal static void AddLocalClient(NetworkConnection theClientSide)
		{
			NetworkConnection serverSide = new NetworkConnection();
			serverSide.Initialize("localClient", 0, 0, null);
			theClientSide.Initialize("localServer", 0, 0, null);
			NetworkConnection.Pair(serverSide, theClientSide, false);
			sLocalClientActive = true;
			NetworkIdentity.StartAllOnClient();
			Add(serverSide);
			serverSide.InvokeHandlerNoData(MsgType.Connect);
		}

		// A client of this process connecting to theServerPort; gives the server side's connection id, or -1.
		internal static int Accept(NetworkConnection theClientSide, string theAddress, int theServerPort)
		{
			if (!sActive || theServerPort != sListenPort)
			{
				return -1;
			}
			int id = 1;
			while (id < sConnections.Count && sConnections[id] != null)
			{
				id++;
			}
			NetworkConnection serverSide = (NetworkConnection)Activator.CreateInstance(sConnectionClass);
			serverSide.Initialize(theAddress, 0, id, null);
			theClientSide.Initialize(theAddress, 0, id, null);
			NetworkConnection.Pair(serverSide, theClientSide, true);
			Add(serverSide);
			serverSide.InvokeHandlerNoData(MsgType.Connect);
			return id;
		}

		private static void Add(NetworkConnection theConn)
		{
			while (sConnections.Count <= theConn.connectionId)
			{
				sConnections.Add(null);
			}
			sConnections[theConn.connectionId] = theConn;
			theConn.SetHandlers(sHandlers);
		}

		private static void Spawn(NetworkIdentity theIdentity, bool theServerAuthority)
		{
			if (!sActive)
			{
				Debug.LogError("SpawnObject for " + theIdentity.gameObject + ", NetworkServer is not active. Cannot spawn objects without an active server.");
				return;
			}
			if (theIdentity.netId.IsEmpty())
			{
				theIdentity.StartOnServer(new NetworkInstanceId(++sLastNetId), theServerAuthority);
				if (sLocalClientActive)
				{
					theIdentity.StartOnClient();
				}
				SendToRemote(SpawnMessage(theIdentity));
			}
		}

		// [packed cmd hash][netId][arguments]: runs the command on that object if theNetMsg's connection owns it.
		private static void OnCommandMessage(NetworkMessage theNetMsg)
		{
			int cmdHash = (int)theNetMsg.reader.ReadPackedUInt32();
			NetworkInstanceId netId = theNetMsg.reader.ReadNetworkId();
			NetworkIdentity identity = NetworkIdentity.Find(netId);
			if (identity == null)
			{
				Debug.LogWarning("Instance not found when handling Command message [netId=" + netId + "]");
				return;
			}
			if (identity.connectionToClient != theNetMsg.conn)
			{
				Debug.LogWarning("Command for object without authority [netId=" + netId + "]");
				return;
			}
			identity.Invoke(cmdHash, theNetMsg.reader, true);
		}
	}
}
