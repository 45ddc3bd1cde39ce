// Stand-in for the Steamworks.NET value types: ids, handles, enums and callback structs (Steam platform).
using System;

namespace Steamworks
{
	public struct CSteamID : IEquatable<CSteamID>
	{
		public static readonly CSteamID Nil = new CSteamID();

		public ulong m_SteamID;

		public CSteamID(ulong theSteamID)
		{
			m_SteamID = theSteamID;
		}

		public static explicit operator CSteamID(ulong theValue) { return new CSteamID(theValue); }
		public static explicit operator ulong(CSteamID theId) { return theId.m_SteamID; }
		public static bool operator ==(CSteamID theA, CSteamID theB) { return theA.m_SteamID == theB.m_SteamID; }
		public static bool operator !=(CSteamID theA, CSteamID theB) { return theA.m_SteamID != theB.m_SteamID; }
		public bool Equals(CSteamID theOther) { return m_SteamID == theOther.m_SteamID; }
		public override bool Equals(object theOther) { return theOther is CSteamID && Equals((CSteamID)theOther); }
		public override int GetHashCode() { return m_SteamID.GetHashCode(); }
		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct HAuthTicket : IEquatable<HAuthTicket>
	{
		public static readonly HAuthTicket Invalid = new HAuthTicket(0);

		public uint m_HAuthTicket;

		public HAuthTicket(uint theValue) { m_HAuthTicket = theValue; }

		public static bool operator ==(HAuthTicket theA, HAuthTicket theB) { return theA.m_HAuthTicket == theB.m_HAuthTicket; }
		public static bool operator !=(HAuthTicket theA, HAuthTicket theB) { return theA.m_HAuthTicket != theB.m_HAuthTicket; }
		public bool Equals(HAuthTicket theOther) { return m_HAuthTicket == theOther.m_HAuthTicket; }
		public override bool Equals(object theOther) { return theOther is HAuthTicket && Equals((HAuthTicket)theOther); }
		public override int GetHashCode() { return m_HAuthTicket.GetHashCode(); }
		public override string ToString() { return m_HAuthTicket.ToString(); }
	}

	public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
	{
		public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);

		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong theValue) { m_SteamAPICall = theValue; }

		public static bool operator ==(SteamAPICall_t theA, SteamAPICall_t theB) { return theA.m_SteamAPICall == theB.m_SteamAPICall; }
		public static bool operator !=(SteamAPICall_t theA, SteamAPICall_t theB) { return theA.m_SteamAPICall != theB.m_SteamAPICall; }
		public bool Equals(SteamAPICall_t theOther) { return m_SteamAPICall == theOther.m_SteamAPICall; }
		public override bool Equals(object theOther) { return theOther is SteamAPICall_t && Equals((SteamAPICall_t)theOther); }
		public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
		public override string ToString() { return m_SteamAPICall.ToString(); }
	}

	public struct AppId_t
	{
		public static readonly AppId_t Invalid = new AppId_t(0);

		public uint m_AppId;

		public AppId_t(uint theValue) { m_AppId = theValue; }

		public static explicit operator AppId_t(uint theValue) { return new AppId_t(theValue); }
		public static explicit operator uint(AppId_t theId) { return theId.m_AppId; }
		public override string ToString() { return m_AppId.ToString(); }
	}

	public struct ControllerHandle_t
	{
		public ulong m_ControllerHandle;

		public ControllerHandle_t(ulong theValue) { m_ControllerHandle = theValue; }
	}

	public struct ControllerDigitalActionHandle_t
	{
		public ulong m_ControllerDigitalActionHandle;

		public ControllerDigitalActionHandle_t(ulong theValue) { m_ControllerDigitalActionHandle = theValue; }
	}

	public struct ControllerActionSetHandle_t
	{
		public ulong m_ControllerActionSetHandle;

		public ControllerActionSetHandle_t(ulong theValue) { m_ControllerActionSetHandle = theValue; }

		public static explicit operator ulong(ControllerActionSetHandle_t theHandle) { return theHandle.m_ControllerActionSetHandle; }
	}

	public struct ControllerDigitalActionData_t
	{
		public byte bState;
		public byte bActive;
	}

	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultAccessDenied = 15,
		k_EResultLimitExceeded = 25,
	}

	public enum ELobbyType
	{
		k_ELobbyTypePrivate = 0,
		k_ELobbyTypeFriendsOnly = 1,
		k_ELobbyTypePublic = 2,
		k_ELobbyTypeInvisible = 3,
	}

	public enum EChatEntryType
	{
		k_EChatEntryTypeInvalid = 0,
		k_EChatEntryTypeChatMsg = 1,
	}

	public enum EChatRoomEnterResponse
	{
		k_EChatRoomEnterResponseSuccess = 1,
		k_EChatRoomEnterResponseDoesntExist = 2,
		k_EChatRoomEnterResponseFull = 4,
	}

	[Flags]
	public enum EChatMemberStateChange
	{
		k_EChatMemberStateChangeEntered = 0x0001,
		k_EChatMemberStateChangeLeft = 0x0002,
		k_EChatMemberStateChangeDisconnected = 0x0004,
		k_EChatMemberStateChangeKicked = 0x0008,
		k_EChatMemberStateChangeBanned = 0x0010,
	}

	public enum EFriendRelationship
	{
		k_EFriendRelationshipNone = 0,
		k_EFriendRelationshipFriend = 3,
	}

	public enum EP2PSend
	{
		k_EP2PSendUnreliable = 0,
		k_EP2PSendUnreliableNoDelay = 1,
		k_EP2PSendReliable = 2,
		k_EP2PSendReliableWithBuffering = 3,
	}

	public enum EP2PSessionError
	{
		k_EP2PSessionErrorNone = 0,
		k_EP2PSessionErrorNotRunningApp = 1,
		k_EP2PSessionErrorNoRightsToApp = 2,
		k_EP2PSessionErrorDestinationNotLoggedIn = 3,
		k_EP2PSessionErrorTimeout = 4,
	}

	// Callback structs: the ids are Steam's (k_iSteam*Callbacks + n).
	public struct GameLobbyJoinRequested_t
	{
		public const int k_iCallback = 333;
		public CSteamID m_steamIDLobby;
		public CSteamID m_steamIDFriend;
	}

	public struct LobbyEnter_t
	{
		public const int k_iCallback = 504;
		public ulong m_ulSteamIDLobby;
		public uint m_rgfChatPermissions;
		public bool m_bLocked;
		public uint m_EChatRoomEnterResponse;
	}

	public struct LobbyDataUpdate_t
	{
		public const int k_iCallback = 505;
		public ulong m_ulSteamIDLobby;
		public ulong m_ulSteamIDMember;
		public byte m_bSuccess;
	}

	public struct LobbyChatUpdate_t
	{
		public const int k_iCallback = 506;
		public ulong m_ulSteamIDLobby;
		public ulong m_ulSteamIDUserChanged;
		public ulong m_ulSteamIDMakingChange;
		public uint m_rgfChatMemberStateChange;
	}

	public struct LobbyChatMsg_t
	{
		public const int k_iCallback = 507;
		public ulong m_ulSteamIDLobby;
		public ulong m_ulSteamIDUser;
		public byte m_eChatEntryType;
		public uint m_iChatID;
	}

	public struct LobbyMatchList_t
	{
		public const int k_iCallback = 510;
		public uint m_nLobbiesMatching;
	}

	public struct LobbyCreated_t
	{
		public const int k_iCallback = 513;
		public EResult m_eResult;
		public ulong m_ulSteamIDLobby;
	}

	public struct P2PSessionRequest_t
	{
		public const int k_iCallback = 1202;
		public CSteamID m_steamIDRemote;
	}

	public struct P2PSessionConnectFail_t
	{
		public const int k_iCallback = 1203;
		public CSteamID m_steamIDRemote;
		public byte m_eP2PSessionError;
	}
}
