/*
 * Sends a UNET connection's outgoing bytes to its Steam id as a Data packet through
 * Kernel.Multiplayers.SendP2PPacket; the error code is always 0, and only the boolean result
 * reports failure.
 */
using Engine;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;

namespace Quavetro.Game.Utils
{
  public class SteamConnection : NetworkConnection
  {
    private CSteamID steamId = CSteamID.Nil;

    public CSteamID SteamId
    {
      get { return steamId; }
      set { steamId = value; }
    }

    public override bool TransportSend(byte[] bytes, int numBytes, int channelId, out byte error)
    {
      var result = Kernel.Multiplayers.SendP2PPacket(steamId, P2P_PacketType.Data, bytes, numBytes, channelId);
      error = 0;
      return result;
    }
  }
}
