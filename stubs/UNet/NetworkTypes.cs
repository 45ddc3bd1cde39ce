// Stand-in for the small UnityEngine.Networking types (Unity UNet): messages, MsgType, NetworkInstanceId, PlayerController,
// ConnectionConfig, HostTopology, NetworkCRC and the [Command]/[ClientRpc] attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage theNetMsg);

	public abstract class MessageBase
	{
		public virtual void Deserialize(NetworkReader theReader)
		{
		}

		public virtual void Serialize(NetworkWriter theWriter)
		{
		}
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;
		public int channelId;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg message = new TMsg();
			message.Deserialize(reader);
			return message;
		}
	}

	public class MsgType
	{
		public const short ObjectDestroy = 1;
		public const short Rpc = 2;
		public const short ObjectSpawn = 3;
		public const short Owner = 4;
		public const short Command = 5;
		public const short InternalHighest = 31;
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Error = 34;
		public const short Ready = 35;
		public const short NotReady = 36;
		public const short AddPlayer = 37;
		public const short RemovePlayer = 38;
		public const short Highest = 47;
	}

	[Serializable]
	public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
	{
		public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
		public static readonly NetworkInstanceId Zero = new NetworkInstanceId(0);

		private readonly uint mValue;

		public NetworkInstanceId(uint theValue)
		{
			mValue = theValue;
		}

		public uint Value
		{
			get { return mValue; }
		}

		public bool IsEmpty()
		{
			return mValue == 0;
		}

		public static bool operator ==(NetworkInstanceId theA, NetworkInstanceId theB) { return theA.mValue == theB.mValue; }
		public static bool operator !=(NetworkInstanceId theA, NetworkInstanceId theB) { return theA.mValue != theB.mValue; }
		public bool Equals(NetworkInstanceId theOther) { return mValue == theOther.mValue; }
		public override bool Equals(object theOther) { return theOther is NetworkInstanceId && Equals((NetworkInstanceId)theOther); }
		public override int GetHashCode() { return (int)mValue; }
		public override string ToString() { return mValue.ToString(); }
	}

	public class PlayerController
	{
		public short playerControllerId = -1;
		public NetworkIdentity unetView;
		public GameObject gameObject;

		public PlayerController()
		{
		}

		internal PlayerController(GameObject theGameObject, short thePlayerControllerId)
		{
			gameObject = theGameObject;
			unetView = theGameObject != null ? theGameObject.GetComponent<NetworkIdentity>() : null;
			playerControllerId = thePlayerControllerId;
		}

		public bool IsValid
		{
			get { return playerControllerId != -1; }
		}

		public override string ToString()
		{
			return "ID=" + playerControllerId + " NetworkIdentity NetID=" + (unetView != null ? unetView.netId.ToString() : "null") + " Player=" + (gameObject != null ? gameObject.name : "null");
		}
	}

	public enum QosType
	{
		Unreliable = 0,
		UnreliableSequenced = 2,
		Reliable = 3,
		ReliableSequenced = 5,
	}

	public class ConnectionConfig
	{
		private readonly List<QosType> mChannels = new List<QosType>();

		public byte AddChannel(QosType theValue)
		{
			if (mChannels.Count >= byte.MaxValue)
			{
				throw new ArgumentOutOfRangeException("theValue", "ConnectionConfig: too many channels");
			}
			mChannels.Add(theValue);
			return (byte)(mChannels.Count - 1);
		}
	}

	public class HostTopology
	{
		private readonly ConnectionConfig mDefaultConfig;
		private readonly int mMaxDefaultConnections;

		public HostTopology(ConnectionConfig theDefaultConfig, int theMaxDefaultConnections)
		{
			mDefaultConfig = theDefaultConfig;
			mMaxDefaultConnections = theMaxDefaultConnections;
		}

		public ConnectionConfig DefaultConfig
		{
			get { return mDefaultConfig; }
		}

		public int MaxDefaultConnections
		{
			get { return mMaxDefaultConnections; }
		}
	}

	// The weaver registers each NetworkBehaviour's script with its channel for the CRC handshake.
	public class NetworkCRC
	{
		private static readonly Dictionary<string, int> sScripts = new Dictionary<string, int>();

		public static bool scriptCRCCheck = true;

		public static void RegisterBehaviour(string theName, int theChannel)
		{
			sScripts[theName] = theChannel;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public int channel = 0;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
		public int channel = 0;
	}
}

namespace UnityEngine.Networking.NetworkSystem
{
	public class EmptyMessage : MessageBase
	{
	}
}
