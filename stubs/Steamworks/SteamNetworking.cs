// Stand-in for Steamworks.NET's SteamNetworking (Steam P2P packets): packets go between the local users of this process
// through in-memory queues per (receiver, channel); a receiver reads a sender's packets once it accepted the session
// (P2PSessionRequest_t) or sent to that sender itself; sending to an unknown user gives P2PSessionConnectFail_t.
// Packets to a user signed in by another run of this machine go through the runs' shared folder (SteamShared).
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamNetworking
	{
		private struct Packet
		{
			public CSteamID Sender;
			public byte[] Data;
		}

		private static readonly Dictionary<KeyValuePair<ulong, int>, List<Packet>> sQueues = new Dictionary<KeyValuePair<ulong, int>, List<Packet>>();
		private static readonly HashSet<KeyValuePair<ulong, ulong>> sSessions = new HashSet<KeyValuePair<ulong, ulong>>();
		private static readonly HashSet<KeyValuePair<ulong, ulong>> sRequested = new HashSet<KeyValuePair<ulong, ulong>>();

		public static bool SendP2PPacket(CSteamID theSteamIDRemote, byte[] theData, uint theDataSize, EP2PSend theSendType, int theChannel = 0)
		{
			CSteamID user = SteamStandIn.CurrentUser;
			if (theSteamIDRemote == CSteamID.Nil || theData == null || theDataSize > theData.Length)
			{
				return false;
			}
			bool local = SteamStandIn.Find(theSteamIDRemote) != null;
			if (!local && SteamShared.NameOf(theSteamIDRemote) == null)
			{
				P2PSessionConnectFail_t fail;
				fail.m_steamIDRemote = theSteamIDRemote;
				fail.m_eP2PSessionError = (byte)EP2PSessionError.k_EP2PSessionErrorDestinationNotLoggedIn;
				SteamDispatch.Post(user, fail);
				return true;
			}
			sSessions.Add(Pair(user, theSteamIDRemote));
			byte[] data = new byte[theDataSize];
			Array.Copy(theData, data, (int)theDataSize);
			if (local)
			{
				Arrive(theSteamIDRemote, user, theChannel, data);
			}
			else
			{
				SteamShared.SendPacket(theSteamIDRemote, user, theChannel, data);
			}
			return true;
		}

		public static bool IsP2PPacketAvailable(out uint theMsgSize, int theChannel = 0)
		{
			int index = FirstReadable(theChannel);
			theMsgSize = index >= 0 ? (uint)Queue(SteamStandIn.CurrentUser.m_SteamID, theChannel)[index].Data.Length : 0;
			return index >= 0;
		}

		public static bool ReadP2PPacket(byte[] theDest, uint theDestSize, out uint theMsgSize, out CSteamID theSteamIDRemote, int theChannel = 0)
		{
			theMsgSize = 0;
			theSteamIDRemote = CSteamID.Nil;
			int index = FirstReadable(theChannel);
			if (index < 0 || theDest == null)
			{
				return false;
			}
			List<Packet> queue = Queue(SteamStandIn.CurrentUser.m_SteamID, theChannel);
			Packet packet = queue[index];
			queue.RemoveAt(index);
			theMsgSize = (uint)Math.Min(packet.Data.Length, Math.Min((long)theDestSize, theDest.Length));
			Array.Copy(packet.Data, theDest, (int)theMsgSize);
			theSteamIDRemote = packet.Sender;
			return true;
		}

		public static bool AcceptP2PSessionWithUser(CSteamID theSteamIDRemote)
		{
			KeyValuePair<ulong, ulong> session = Pair(SteamStandIn.CurrentUser, theSteamIDRemote);
			sRequested.Remove(session);
			sSessions.Add(session);
			return true;
		}

		// Ends the session and drops what that user sent and was not read yet.
		public static bool CloseP2PSessionWithUser(CSteamID theSteamIDRemote)
		{
			CSteamID user = SteamStandIn.CurrentUser;
			KeyValuePair<ulong, ulong> session = Pair(user, theSteamIDRemote);
			sRequested.Remove(session);
			bool open = sSessions.Remove(session);
			foreach (KeyValuePair<KeyValuePair<ulong, int>, List<Packet>> queue in sQueues)
			{
				if (queue.Key.Key == user.m_SteamID)
				{
					queue.Value.RemoveAll(delegate(Packet thePacket) { return thePacket.Sender == theSteamIDRemote; });
				}
			}
			return open;
		}

		// A packet arrives (from this run's user or another run's): the receiver hears of a sender it has no session with, once until it accepts or closes.
		internal static void Arrive(CSteamID theReceiver, CSteamID theSender, int theChannel, byte[] theData)
		{
			KeyValuePair<ulong, ulong> session = Pair(theReceiver, theSender);
			if (!sSessions.Contains(session) && sRequested.Add(session))
			{
				P2PSessionRequest_t request;
				request.m_steamIDRemote = theSender;
				SteamDispatch.Post(theReceiver, request);
			}
			Packet packet;
			packet.Sender = theSender;
			packet.Data = theData;
			Queue(theReceiver.m_SteamID, theChannel).Add(packet);
		}

		// SteamAPI.Shutdown: every session closed, every packet dropped.
		internal static void Shutdown()
		{
			sQueues.Clear();
			sSessions.Clear();
			sRequested.Clear();
		}

		private static int FirstReadable(int theChannel)
		{
			CSteamID user = SteamStandIn.CurrentUser;
			List<Packet> queue = Queue(user.m_SteamID, theChannel);
			return queue.FindIndex(delegate(Packet thePacket) { return sSessions.Contains(Pair(user, thePacket.Sender)); });
		}

		private static List<Packet> Queue(ulong theReceiver, int theChannel)
		{
			KeyValuePair<ulong, int> key = new KeyValuePair<ulong, int>(theReceiver, theChannel);
			List<Packet> queue;
			if (!sQueues.TryGetValue(key, out queue))
			{
				queue = new List<Packet>();
				sQueues[key] = queue;
			}
			return queue;
		}

		private static KeyValuePair<ulong, ulong> Pair(CSteamID theUser, CSteamID theRemote)
		{
			return new KeyValuePair<ulong, ulong>(theUser.m_SteamID, theRemote.m_SteamID);
		}
	}
}
