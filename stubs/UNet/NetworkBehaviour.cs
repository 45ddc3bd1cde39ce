// Stand-in for UnityEngine.Networking.NetworkIdentity and NetworkBehaviour (Unity UNet): one process-wide table of the spawned
// objects by netId; commands and RPCs written by the weaver code travel as Command/Rpc messages and run the delegates
// registered with RegisterCommandDelegate/RegisterRpcDelegate on the behaviour of that netId.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		private static readonly Dictionary<uint, NetworkIdentity> sSpawned = new Dictionary<uint, NetworkIdentity>();

		private NetworkInstanceId mNetId;
		private bool mIsServer;
		private bool mIsClient;
		private bool mIsLocalPlayer;
		private bool mHasAuthority;
		private short mPlayerControllerId = -1;
		private NetworkConnection mConnectionToServer;
		private NetworkConnection mConnectionToClient;

		public NetworkInstanceId netId { get { return mNetId; } }
		public bool isServer { get { return mIsServer && NetworkServer.active; } }
		public bool isClient { get { return mIsClient; } }
		public bool isLocalPlayer { get { return mIsLocalPlayer; } }
		public bool hasAuthority { get { return mHasAuthority; } }
		public short playerControllerId { get { return mPlayerControllerId; } }
		public NetworkConnection connectionToServer { get { return mConnectionToServer; } }
		public NetworkConnection connectionToClient { get { return mConnectionToClient; } }

		// Like [RequireComponent]: an object with a NetworkBehaviour has a NetworkIdentity.
		internal static NetworkIdentity Of(GameObject theObject)
		{
			if (theObject == null)
			{
				return null;
			}
			NetworkIdentity identity = theObject.GetComponent<NetworkIdentity>();
			if (identity == null && theObject.GetComponent<NetworkBehaviour>() != null)
			{
				identity = theObject.AddComponent<NetworkIdentity>();
			}
			return identity;
		}

		internal static NetworkIdentity Find(NetworkInstanceId theNetId)
		{
			NetworkIdentity identity;
			return sSpawned.TryGetValue(theNetId.Value, out identity) && identity != null ? identity : null;
		}

		// The server's spawned objects.
		internal static List<NetworkIdentity> OnServer()
		{
			return new List<NetworkIdentity>(sSpawned.Values).FindAll(delegate(NetworkIdentity theIdentity) { return theIdentity != null && theIdentity.mIsServer; });
		}

		internal static string AssetOf(GameObject theObject)
		{
			List<string> types = new List<string>();
			foreach (NetworkBehaviour behaviour in theObject.GetComponents<NetworkBehaviour>())
			{
				types.Add(behaviour.GetType().FullName);
			}
			return string.Join(",", types);
		}

		// A client of another process's server: the object spawned there takes its netId here.
		internal void StartOnClient(NetworkInstanceId theNetId)
		{
			mNetId = theNetId;
			sSpawned[theNetId.Value] = this;
			StartOnClient();
		}

		internal static void StartAllOnClient()
		{
			foreach (NetworkIdentity identity in new List<NetworkIdentity>(sSpawned.Values))
			{
				identity.StartOnClient();
			}
		}

		internal static void DestroyAll()
		{
			foreach (NetworkIdentity identity in new List<NetworkIdentity>(sSpawned.Values))
			{
				identity.NetworkDestroy();
				if (identity != null)
				{
					UnityEngine.Object.Destroy(identity.gameObject);
				}
			}
		}

		internal void SetOwner(NetworkConnection theConn, short thePlayerControllerId)
		{
			mConnectionToClient = theConn;
			mPlayerControllerId = thePlayerControllerId;
		}

		internal void StartOnServer(NetworkInstanceId theNetId, bool theAuthority)
		{
			mNetId = theNetId;
			mIsServer = true;
			mHasAuthority = theAuthority;
			sSpawned[theNetId.Value] = this;
			foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
			{
				behaviour.OnStartServer();
			}
		}

		internal void StartOnClient()
		{
			if (mIsClient)
			{
				return;
			}
			mIsClient = true;
			foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
			{
				behaviour.OnStartClient();
			}
		}

		internal void StartLocalPlayer(NetworkConnection theConn, short thePlayerControllerId)
		{
			StartOnClient();
			mIsLocalPlayer = true;
			mConnectionToServer = theConn;
			mPlayerControllerId = thePlayerControllerId;
			bool hadAuthority = mHasAuthority;
			mHasAuthority = true;
			foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
			{
				if (!hadAuthority)
				{
					behaviour.OnStartAuthority();
				}
				behaviour.OnStartLocalPlayer();
			}
		}

		// Leaves the table and the player lists; the behaviours hear OnNetworkDestroy.
		internal void NetworkDestroy()
		{
			if (mNetId.IsEmpty())
			{
				return;
			}
			sSpawned.Remove(mNetId.Value);
			if (mIsServer && NetworkServer.active)
			{
				NetworkWriter writer = new NetworkWriter();
				writer.StartMessage(MsgType.ObjectDestroy);
				writer.Write(mNetId);
				writer.FinishMessage();
				NetworkServer.SendToRemote(writer);
			}
			mNetId = NetworkInstanceId.Zero;
			foreach (NetworkConnection conn in new NetworkConnection[] { mConnectionToClient, mConnectionToServer })
			{
				if (conn != null)
				{
					conn.playerControllers.RemoveAll(delegate(PlayerController thePlayer) { return thePlayer.gameObject == gameObject; });
				}
			}
			ClientScene.localPlayers.RemoveAll(delegate(PlayerController thePlayer) { return thePlayer.gameObject == gameObject; });
			foreach (NetworkBehaviour behaviour in GetComponents<NetworkBehaviour>())
			{
				behaviour.OnNetworkDestroy();
			}
			mIsServer = false;
			mIsClient = false;
			mIsLocalPlayer = false;
			mHasAuthority = false;
			mConnectionToClient = null;
			mConnectionToServer = null;
		}

		internal void Invoke(int theHash, NetworkReader theReader, bool theCommand)
		{
			if (!NetworkBehaviour.Invoke(this, theHash, theReader, theCommand))
			{
				Debug.LogError("Found no receiver for incoming " + (theCommand ? "Command" : "ClientRpc") + " [" + theHash + "] on " + gameObject + ", the server and client should have the same NetworkBehaviour instances [netId=" + netId + "].");
			}
		}
	}

	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour theObj, NetworkReader theReader);

		private struct Invoker
		{
			public bool Command;
			public Type InvokeClass;
			public CmdDelegate Func;
		}

		private static readonly Dictionary<int, Invoker> sInvokers = new Dictionary<int, Invoker>();
		private uint mSyncVarDirtyBits;

		private NetworkIdentity Identity
		{
			get { return NetworkIdentity.Of(gameObject); }
		}

		public bool isServer { get { return Identity.isServer; } }
		public bool isClient { get { return Identity.isClient; } }
		public bool isLocalPlayer { get { return Identity.isLocalPlayer; } }
		public bool hasAuthority { get { return Identity.hasAuthority; } }
		public NetworkInstanceId netId { get { return Identity.netId; } }
		public short playerControllerId { get { return Identity.playerControllerId; } }
		public NetworkConnection connectionToServer { get { return Identity.connectionToServer; } }
		public NetworkConnection connectionToClient { get { return Identity.connectionToClient; } }

		protected uint syncVarDirtyBits
		{
			get { return mSyncVarDirtyBits; }
		}

		public virtual void OnStartServer()
		{
		}

		public virtual void OnStartClient()
		{
		}

		public virtual void OnStartLocalPlayer()
		{
		}

		public virtual void OnStartAuthority()
		{
		}

		public virtual void OnNetworkDestroy()
		{
		}

		public virtual bool OnSerialize(NetworkWriter theWriter, bool theInitialState)
		{
			if (!theInitialState)
			{
				theWriter.WritePackedUInt32(0);
			}
			return false;
		}

		public virtual void OnDeserialize(NetworkReader theReader, bool theInitialState)
		{
			if (!theInitialState)
			{
				theReader.ReadPackedUInt32();
			}
		}

		public void SetDirtyBit(uint theDirtyBit)
		{
			mSyncVarDirtyBits |= theDirtyBit;
		}

		public void ClearAllDirtyBits()
		{
			mSyncVarDirtyBits = 0;
		}

		// The weaver's writer holds [0][MsgType.Command][hash][netId][arguments]; it goes to the server by the ready connection.
		protected void SendCommandInternal(NetworkWriter theWriter, int theChannelId, string theCmdName)
		{
			if (!isLocalPlayer && !hasAuthority)
			{
				Debug.LogWarning("Trying to send command for object without authority.");
				return;
			}
			if (ClientScene.readyConnection == null)
			{
				Debug.LogError("Send command attempted with no client running [client=" + connectionToServer + "].");
				return;
			}
			theWriter.FinishMessage();
			ClientScene.readyConnection.SendWriter(theWriter, theChannelId);
		}

		// Likewise [0][MsgType.Rpc][hash][netId][arguments], to every ready client.
		protected void SendRPCInternal(NetworkWriter theWriter, int theChannelId, string theRpcName)
		{
			if (!isServer)
			{
				Debug.LogWarning("ClientRpc call on un-spawned object");
				return;
			}
			theWriter.FinishMessage();
			NetworkServer.SendWriterToReady(theWriter, theChannelId);
		}

		protected static void RegisterCommandDelegate(Type theInvokeClass, int theCmdHash, CmdDelegate theFunc)
		{
			Register(true, theInvokeClass, theCmdHash, theFunc);
		}

		protected static void RegisterRpcDelegate(Type theInvokeClass, int theCmdHash, CmdDelegate theFunc)
		{
			Register(false, theInvokeClass, theCmdHash, theFunc);
		}

		private static void Register(bool theCommand, Type theInvokeClass, int theHash, CmdDelegate theFunc)
		{
			Invoker invoker;
			invoker.Command = theCommand;
			invoker.InvokeClass = theInvokeClass;
			invoker.Func = theFunc;
			sInvokers[theHash] = invoker;
		}

		internal static bool Invoke(NetworkIdentity theIdentity, int theHash, NetworkReader theReader, bool theCommand)
		{
			Invoker invoker;
			if (!sInvokers.TryGetValue(theHash, out invoker) || invoker.Command != theCommand)
			{
				return false;
			}
			foreach (NetworkBehaviour behaviour in theIdentity.GetComponents<NetworkBehaviour>())
			{
				if (invoker.InvokeClass.IsInstanceOfType(behaviour))
				{
					invoker.Func(behaviour, theReader);
					return true;
				}
			}
			return false;
		}
	}
}
