// Stand-in for UnityEngine.Networking.NetworkClient and ClientScene (Unity UNet): a client connects to the NetworkServer
// of this process (or uses a connection the game made); ClientScene keeps the ready connection and the local players.
using System;
using System.Collections.Generic;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		private static readonly List<NetworkClient> sClients = new List<NetworkClient>();
		private static bool sActive;

		private readonly Dictionary<short, NetworkMessageDelegate> mHandlers = new Dictionary<short, NetworkMessageDelegate>();
		private Type mConnectionClass = typeof(NetworkConnection);
		private NetworkConnection mConnection;

		public NetworkClient()
		{
			sClients.Add(this);
		}

		public NetworkClient(NetworkConnection theConn)
		{
			sClients.Add(this);
			sActive = true;
			UseConnection(theConn);
		}

		public static List<NetworkClient> allClients
		{
			get { return sClients; }
		}

		public static bool active
		{
			get { return sActive; }
		}

		public NetworkConnection connection
		{
			get { return mConnection; }
		}

		public bool isConnected
		{
			get { return mConnection != null && mConnection.isConnected; }
		}

		public void SetNetworkConnectionClass<T>() where T : NetworkConnection
		{
			mConnectionClass = typeof(T);
		}

		// Reaches a NetworkServer of this process listening on theServerPort; else the client hears Disconnect.
		public void Connect(string theServerIp, int theServerPort)
		{
			sActive = true;
			UseConnection((NetworkConnection)Activator.CreateInstance(mConnectionClass));
			if (NetworkServer.Accept(mConnection, theServerIp, theServerPort) < 0)
			{
				Debug.LogError("NetworkClient: no server at " + theServerIp + ":" + theServerPort);
				mConnection.InvokeHandlerNoData(MsgType.Disconnect);
				return;
			}
			mConnection.InvokeHandlerNoData(MsgType.Connect);
		}

		internal void ConnectLocalServer()
		{
			sActive = true;
			UseConnection(new NetworkConnection());
			NetworkServer.AddLocalClient(mConnection);
		}

		public bool Send(short theMsgType, MessageBase theMsg)
		{
			return SendByChannel(theMsgType, theMsg, 0);
		}

		public bool SendByChannel(short theMsgType, MessageBase theMsg, int theChannelId)
		{
			if (mConnection == null)
			{
				Debug.LogError("NetworkClient Send with no connection");
				return false;
			}
			return mConnection.SendByChannel(theMsgType, theMsg, theChannelId);
		}

		public void RegisterHandler(short theMsgType, NetworkMessageDelegate theHandler)
		{
			mHandlers[theMsgType] = theHandler;
		}

		public void UnregisterHandler(short theMsgType)
		{
			mHandlers.Remove(theMsgType);
		}

		public void Disconnect()
		{
			if (mConnection != null)
			{
				ClientScene.Forget(mConnection);
				mConnection.Disconnect();
				mConnection.Dispose();
				mConnection = null;
			}
		}

		public void Shutdown()
		{
			sClients.Remove(this);
			if (sClients.Count == 0)
			{
				sActive = false;
			}
		}

		public static void ShutdownAll()
		{
			foreach (NetworkClient client in sClients.ToArray())
			{
				client.Shutdown();
			}
			sActive = false;
		}

		private void UseConnection(NetworkConnection theConn)
		{
			mConnection = theConn;
			theConn.SetHandlers(mHandlers);
			mHandlers[MsgType.Rpc] = ClientScene.OnRpcMessage;
			mHandlers[MsgType.Owner] = ClientScene.OnOwnerMessage;
			mHandlers[MsgType.ObjectSpawn] = ClientScene.OnObjectSpawnMessage;
			mHandlers[MsgType.ObjectDestroy] = ClientScene.OnObjectDestroyMessage;
		}
	}

	public class ClientScene
	{
		private static readonly List<PlayerController> sLocalPlayers = new List<PlayerController>();
		private static readonly List<GameObject> sPrefabs = new List<GameObject>();
		private static NetworkConnection sReadyConnection;

		public static List<PlayerController> localPlayers
		{
			get { return sLocalPlayers; }
		}

		public static bool ready
		{
			get { return sReadyConnection != null; }
		}

		public static NetworkConnection readyConnection
		{
			get { return sReadyConnection; }
		}

		public static bool Ready(NetworkConnection theConn)
		{
			if (sReadyConnection != null)
			{
				Debug.LogError("A connection has already been set as ready. There can only be one.");
				return false;
			}
			if (theConn == null)
			{
				Debug.LogError("Ready() called with invalid connection object: conn=null");
				return false;
			}
			sReadyConnection = theConn;
			theConn.isReady = true;
			theConn.Send(MsgType.Ready, new EmptyMessage());
			return true;
		}

		// Asks the server for a player; it arrives with the Owner message. The body is [ushort id][ushort extra size = 0].
		public static bool AddPlayer(short thePlayerControllerId)
		{
			if (sReadyConnection == null)
			{
				Debug.LogError("Must call AddPlayer() with a connection the first time to become ready.");
				return false;
			}
			foreach (PlayerController controller in sLocalPlayers)
			{
				if (controller.playerControllerId == thePlayerControllerId && controller.gameObject != null)
				{
					Debug.LogWarning("ClientScene::AddPlayer: playerControllerId of " + thePlayerControllerId + " already in use.");
					return false;
				}
			}
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(MsgType.AddPlayer);
			writer.Write((ushort)thePlayerControllerId);
			writer.WriteBytesAndSize(null, 0);
			writer.FinishMessage();
			return sReadyConnection.SendWriter(writer, 0);
		}

		// The prefabs whose objects a server of another process may spawn here.
		public static void RegisterPrefab(GameObject thePrefab)
		{
			if (!sPrefabs.Contains(thePrefab))
			{
				sPrefabs.Add(thePrefab);
			}
		}

		// [netId][asset][position]: an object the server spawned, made here from the registered prefab of that asset
		// (unless this process holds that object already, as the server's own).
		internal static void OnObjectSpawnMessage(NetworkMessage theNetMsg)
		{
			NetworkInstanceId netId = theNetMsg.reader.ReadNetworkId();
			string asset = theNetMsg.reader.ReadString();
			Vector3 position = theNetMsg.reader.ReadVector3();
			if (NetworkIdentity.Find(netId) != null)
			{
				return;
			}
			GameObject prefab = sPrefabs.Find(delegate(GameObject thePrefab) { return thePrefab != null && NetworkIdentity.AssetOf(thePrefab) == asset; });
			if (prefab == null)
			{
				Debug.LogError("Failed to spawn server object, did you forget to add it to the NetworkManager? assetId=" + asset + " netId=" + netId);
				return;
			}
			GameObject spawned = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
			NetworkIdentity.Of(spawned).StartOnClient(netId);
		}

		// [netId]: the server's object is gone, so is its copy here.
		internal static void OnObjectDestroyMessage(NetworkMessage theNetMsg)
		{
			NetworkIdentity identity = NetworkIdentity.Find(theNetMsg.reader.ReadNetworkId());
			if (identity != null && !identity.isServer)
			{
				identity.NetworkDestroy();
				UnityEngine.Object.Destroy(identity.gameObject);
			}
		}

		internal static void Forget(NetworkConnection theConn)
		{
			if (sReadyConnection == theConn)
			{
				sReadyConnection = null;
				sLocalPlayers.Clear();
			}
		}

		internal static void Clear()
		{
			sReadyConnection = null;
			sLocalPlayers.Clear();
		}

		internal static void DestroyAllClientObjects()
		{
			NetworkIdentity.DestroyAll();
		}

		internal static void OnRpcMessage(NetworkMessage theNetMsg)
		{
			int hash = (int)theNetMsg.reader.ReadPackedUInt32();
			NetworkInstanceId netId = theNetMsg.reader.ReadNetworkId();
			NetworkIdentity identity = NetworkIdentity.Find(netId);
			if (identity == null)
			{
				Debug.LogWarning("Did not find target for RPC message for " + netId);
				return;
			}
			identity.Invoke(hash, theNetMsg.reader, false);
		}

		// [netId][short playerControllerId]: that object becomes this client's local player.
		internal static void OnOwnerMessage(NetworkMessage theNetMsg)
		{
			NetworkInstanceId netId = theNetMsg.reader.ReadNetworkId();
			short playerControllerId = theNetMsg.reader.ReadInt16();
			NetworkIdentity identity = NetworkIdentity.Find(netId);
			if (identity == null)
			{
				Debug.LogWarning("Owner message for unknown object " + netId);
				return;
			}
			PlayerController controller = new PlayerController(identity.gameObject, playerControllerId);
			sLocalPlayers.RemoveAll(delegate(PlayerController thePlayer) { return thePlayer.playerControllerId == playerControllerId; });
			sLocalPlayers.Add(controller);
			if (theNetMsg.conn.playerControllers.Find(delegate(PlayerController thePlayer) { return thePlayer.gameObject == identity.gameObject; }) == null)
			{
				theNetMsg.conn.playerControllers.Add(controller);
			}
			identity.StartLocalPlayer(theNetMsg.conn, playerControllerId);
		}
	}
}
