// Stand-in for UnityEngine.Networking.NetworkManager (Unity UNet): starts the server and clients of this process and routes
// their system messages to the virtual callbacks; StartHost calls OnStartHost, OnStartServer, OnServerConnect, OnStartClient,
// OnClientConnect in that order.
using System;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public GameObject playerPrefab;
		public bool autoCreatePlayer = true;
		public int maxConnections = 4;
		public bool customConfig;
		public NetworkClient client;
		public bool isNetworkActive;

		private ConnectionConfig mConnectionConfig;

		public ConnectionConfig connectionConfig
		{
			get
			{
				if (mConnectionConfig == null)
				{
					mConnectionConfig = new ConnectionConfig();
				}
				return mConnectionConfig;
			}
		}

		public int numPlayers
		{
			get
			{
				int count = 0;
				foreach (NetworkConnection conn in NetworkServer.connections)
				{
					if (conn != null)
					{
						count += conn.playerControllers.FindAll(delegate(PlayerController thePlayer) { return thePlayer.IsValid; }).Count;
					}
				}
				return count;
			}
		}

		private void Awake()
		{
			singleton = this;
		}

		// The manager's object gone (at the latest with the play session): the server and the clients it ran stop with it.
		private void OnDestroy()
		{
			if (singleton != this)
			{
				return;
			}
			NetworkServer.Shutdown();
			NetworkClient.ShutdownAll();
			ClientScene.Clear();
			singleton = null;
		}

		public bool StartServer()
		{
			singleton = this;
			if (!NetworkServer.Listen(networkPort))
			{
				Debug.LogError("StartServer listen failed.");
				return false;
			}
			NetworkServer.RegisterHandler(MsgType.Connect, delegate(NetworkMessage theMsg) { OnServerConnect(theMsg.conn); });
			NetworkServer.RegisterHandler(MsgType.Disconnect, delegate(NetworkMessage theMsg) { OnServerDisconnect(theMsg.conn); });
			NetworkServer.RegisterHandler(MsgType.Ready, delegate(NetworkMessage theMsg) { OnServerReady(theMsg.conn); });
			NetworkServer.RegisterHandler(MsgType.AddPlayer, OnServerAddPlayerMessage);
			isNetworkActive = true;
			OnStartServer();
			return true;
		}

		public virtual NetworkClient StartHost()
		{
			OnStartHost();
			if (!StartServer())
			{
				return null;
			}
			client = new NetworkClient();
			RegisterClientMessages(client);
			NetworkClient localClient = client;
			localClient.ConnectLocalServer();
			OnStartClient(localClient);
			localClient.connection.InvokeHandlerNoData(MsgType.Connect);
			return localClient;
		}

		public NetworkClient StartClient()
		{
			singleton = this;
			isNetworkActive = true;
			client = new NetworkClient();
			RegisterClientMessages(client);
			NetworkClient started = client;
			OnStartClient(started);
			started.Connect(networkAddress, networkPort);
			return client;
		}

		public void StopHost()
		{
			OnStopHost();
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (!NetworkServer.active)
			{
				return;
			}
			OnStopServer();
			NetworkServer.Shutdown();
			isNetworkActive = false;
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null)
			{
				client.Disconnect();
				client.Shutdown();
				client = null;
			}
			ClientScene.DestroyAllClientObjects();
			isNetworkActive = false;
		}

		// A client the game connected itself; null stops using the current one without closing its connection.
		public void UseExternalClient(NetworkClient theExternalClient)
		{
			if (theExternalClient != null)
			{
				client = theExternalClient;
				isNetworkActive = true;
				RegisterClientMessages(client);
				OnStartClient(client);
				return;
			}
			OnStopClient();
			ClientScene.DestroyAllClientObjects();
			if (client != null && client.connection != null)
			{
				ClientScene.Forget(client.connection);
			}
			client = null;
		}

		private void RegisterClientMessages(NetworkClient theClient)
		{
			if (playerPrefab != null)
			{
				ClientScene.RegisterPrefab(playerPrefab);
			}
			theClient.RegisterHandler(MsgType.Connect, delegate(NetworkMessage theMsg) { OnClientConnect(theMsg.conn); });
			theClient.RegisterHandler(MsgType.Disconnect, delegate(NetworkMessage theMsg) { OnClientDisconnect(theMsg.conn); });
		}

		// [ushort playerControllerId][ushort size][extra bytes]
		private void OnServerAddPlayerMessage(NetworkMessage theMsg)
		{
			short playerControllerId = (short)theMsg.reader.ReadUInt16();
			byte[] extra = theMsg.reader.ReadBytesAndSize();
			if (extra.Length > 0)
			{
				OnServerAddPlayer(theMsg.conn, playerControllerId, new NetworkReader(extra));
			}
			else
			{
				OnServerAddPlayer(theMsg.conn, playerControllerId);
			}
		}

		public virtual void OnServerConnect(NetworkConnection theConn)
		{
		}

		public virtual void OnServerDisconnect(NetworkConnection theConn)
		{
			NetworkServer.DestroyPlayersForConnection(theConn);
		}

		public virtual void OnServerReady(NetworkConnection theConn)
		{
			NetworkServer.SetClientReady(theConn);
		}

		public virtual void OnServerAddPlayer(NetworkConnection theConn, short thePlayerControllerId, NetworkReader theExtraMessageReader)
		{
			OnServerAddPlayer(theConn, thePlayerControllerId);
		}

		public virtual void OnServerAddPlayer(NetworkConnection theConn, short thePlayerControllerId)
		{
			if (playerPrefab == null)
			{
				Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
				return;
			}
			GameObject player = UnityEngine.Object.Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
			NetworkServer.AddPlayerForConnection(theConn, player, thePlayerControllerId);
		}

		public virtual void OnServerRemovePlayer(NetworkConnection theConn, PlayerController thePlayer)
		{
			if (thePlayer.gameObject != null)
			{
				NetworkServer.Destroy(thePlayer.gameObject);
			}
		}

		public virtual void OnServerError(NetworkConnection theConn, int theErrorCode)
		{
		}

		public virtual void OnClientConnect(NetworkConnection theConn)
		{
			ClientScene.Ready(theConn);
			if (autoCreatePlayer)
			{
				ClientScene.AddPlayer(0);
			}
		}

		public virtual void OnClientDisconnect(NetworkConnection theConn)
		{
			StopClient();
		}

		public virtual void OnClientError(NetworkConnection theConn, int theErrorCode)
		{
		}

		public virtual void OnClientNotReady(NetworkConnection theConn)
		{
		}

		public virtual void OnStartHost()
		{
		}

		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient(NetworkClient theClient)
		{
		}

		public virtual void OnStopServer()
		{
		}

		public virtual void OnStopClient()
		{
		}

		public virtual void OnStopHost()
		{
		}
	}
}
