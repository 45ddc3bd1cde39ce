// Stand-in for UnityEngine.Networking.NetworkConnection (Unity UNet): messages are framed into bytes, sent through
// TransportSend (by default straight to the peer connection in this process) and split back into messages by TransportReceive.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkConnection : IDisposable
	{
		public int hostId = -1;
		public int connectionId = -1;
		public bool isReady;
		public string address;
		public float lastMessageTime;

		private readonly List<PlayerController> mPlayerControllers = new List<PlayerController>();
		private Dictionary<short, NetworkMessageDelegate> mHandlers = new Dictionary<short, NetworkMessageDelegate>();
		private bool mConnected;
		private NetworkConnection mPeer;
		private bool mTellPeer;

		public List<PlayerController> playerControllers
		{
			get { return mPlayerControllers; }
		}

		public bool isConnected
		{
			get { return mConnected; }
		}

		public virtual void Initialize(string theNetworkAddress, int theNetworkHostId, int theNetworkConnectionId, HostTopology theHostTopology)
		{
			address = theNetworkAddress;
			hostId = theNetworkHostId;
			connectionId = theNetworkConnectionId;
			mConnected = true;
		}

		// Joins two connections of this process; theTellPeer: a Disconnect on one side reaches the other (not so for a host's own client).
		internal static void Pair(NetworkConnection theA, NetworkConnection theB, bool theTellPeer)
		{
			theA.mPeer = theB;
			theB.mPeer = theA;
			theA.mTellPeer = theTellPeer;
			theB.mTellPeer = theTellPeer;
		}

		// A connection to another process (one the game made, e.g. over Steam), not paired in this one.
		internal bool IsRemote
		{
			get { return mPeer == null; }
		}

		internal void SetHandlers(Dictionary<short, NetworkMessageDelegate> theHandlers)
		{
			mHandlers = theHandlers;
		}

		public void Dispose()
		{
			mConnected = false;
			mPeer = null;
		}

		public void Disconnect()
		{
			address = string.Empty;
			isReady = false;
			mConnected = false;
			NetworkConnection peer = mPeer;
			mPeer = null;
			if (peer != null && peer.mPeer == this)
			{
				peer.mPeer = null;
				if (mTellPeer && peer.mConnected)
				{
					peer.mConnected = false;
					peer.InvokeHandlerNoData(MsgType.Disconnect);
				}
			}
		}

		public void RegisterHandler(short theMsgType, NetworkMessageDelegate theHandler)
		{
			mHandlers[theMsgType] = theHandler;
		}

		public void UnregisterHandler(short theMsgType)
		{
			mHandlers.Remove(theMsgType);
		}

		public bool InvokeHandlerNoData(short theMsgType)
		{
			return InvokeHandler(theMsgType, null, 0);
		}

		public bool InvokeHandler(short theMsgType, NetworkReader theReader, int theChannelId)
		{
			NetworkMessage message = new NetworkMessage();
			message.msgType = theMsgType;
			message.conn = this;
			message.reader = theReader;
			message.channelId = theChannelId;
			return InvokeHandler(message);
		}

		public bool InvokeHandler(NetworkMessage theNetMsg)
		{
			NetworkMessageDelegate handler;
			if (!mHandlers.TryGetValue(theNetMsg.msgType, out handler) || handler == null)
			{
				return false;
			}
			handler(theNetMsg);
			return true;
		}

		public virtual bool Send(short theMsgType, MessageBase theMsg)
		{
			return SendByChannel(theMsgType, theMsg, 0);
		}

		public virtual bool SendByChannel(short theMsgType, MessageBase theMsg, int theChannelId)
		{
			NetworkWriter writer = new NetworkWriter();
			writer.StartMessage(theMsgType);
			theMsg.Serialize(writer);
			writer.FinishMessage();
			return SendWriter(writer, theChannelId);
		}

		public virtual bool SendWriter(NetworkWriter theWriter, int theChannelId)
		{
			return SendBytes(theWriter.AsArray(), theWriter.Position, theChannelId);
		}

		public virtual bool SendBytes(byte[] theBytes, int theNumBytes, int theChannelId)
		{
			byte error;
			if (theNumBytes <= 0 || theNumBytes > theBytes.Length)
			{
				Debug.LogError("NetworkConnection:SendBytes cannot send " + theNumBytes + " bytes");
				return false;
			}
			if (!TransportSend(theBytes, theNumBytes, theChannelId, out error))
			{
				Debug.LogError("NetworkConnection:SendBytes failed on connection " + connectionId + ", error " + error);
				return false;
			}
			return true;
		}

		// Sending is immediate here, so there is nothing to flush.
		public void FlushChannels()
		{
		}

		// Error 2 is UNet's WrongConnection.
		public virtual bool TransportSend(byte[] theBytes, int theNumBytes, int theChannelId, out byte theError)
		{
			NetworkConnection peer = mPeer;
			if (peer == null || !mConnected)
			{
				theError = 2;
				return false;
			}
			theError = 0;
			byte[] copy = new byte[theNumBytes];
			Array.Copy(theBytes, copy, theNumBytes);
			peer.TransportReceive(copy, theNumBytes, theChannelId);
			return true;
		}

		public virtual void TransportReceive(byte[] theBytes, int theNumBytes, int theChannelId)
		{
			HandleBytes(theBytes, theNumBytes, theChannelId);
		}

		// Each message is [ushort body size][short type][body]; a message nobody handles ends the batch, as in UNet.
		protected void HandleBytes(byte[] theBuffer, int theReceivedSize, int theChannelId)
		{
			NetworkReader reader = new NetworkReader(theBuffer, theReceivedSize);
			lastMessageTime = Time.realtimeSinceStartup;
			while (reader.Position < theReceivedSize)
			{
				ushort size = reader.ReadUInt16();
				short msgType = reader.ReadInt16();
				NetworkReader body = new NetworkReader(reader.ReadBytes(size));
				if (!InvokeHandler(msgType, body, theChannelId))
				{
					Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
					break;
				}
			}
		}

		public override string ToString()
		{
			return string.Format("hostId: {0} connectionId: {1} isReady: {2}", hostId, connectionId, isReady);
		}
	}
}
