using System.IO;
using Steamworks;

namespace Quavetro.Game.Utils
{
	/// <summary>
	/// A Steam P2P packet arrived (its data are read from theReader).
	/// </summary>
	public delegate void P2PPacketHandler(P2P_PacketType theType, CSteamID theSenderId, BinaryReader theReader);

	/// <summary>
	/// The Steam P2P networking failed.
	/// </summary>
	public delegate void P2PErrorHandler(P2P_Error theError);

	/// <summary>
	/// A server answered the ping.
	/// </summary>
	public delegate void PingResponseHandler(CSteamID theUserId);

	/// <summary>
	/// The P2P session with a user could not be made or was lost.
	/// </summary>
	public delegate void ConnectFailHandler(CSteamID theUserId);

	/// <summary>
	/// The server allowed or refused a resource transaction.
	/// </summary>
	public delegate void ResourceTransactionHandler(bool theIsAllowed);
}
