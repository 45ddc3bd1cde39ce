/*
 * Carries UNET connection traffic over Steam P2P packets. Each frame, Update reads every available
 * packet and then flushes the channels of all connections, doing nothing while Steam is not
 * initialized or the state is Disabled. Every packet starts with an int type and an int channel;
 * Data packets then carry an int length and bytes that go to the sender's SteamConnection, while
 * other types go to PacketHandler. Data that arrives while Connecting is buffered and replayed
 * once the state becomes Connected.
 */
using Engine;
using Steamworks;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Quavetro.Game.Utils
{
  public class SteamNetworkingManager : MonoBehaviour
  {
    public enum State
    {
      Disabled,
      Connecting,
      Connected,
    }

    /// <summary>
    /// Shared across all instances and starts at 1; CreateConnection takes the next value only when
    /// the caller passes -1.
    /// </summary>
    static int currentConnectionId = 1;

    private State connectionState = State.Disabled;
    public State ConnectionState
    {
      get { return connectionState; }
      set
      {
        // Entering Connecting empties the buffer and creates a fresh writer for it; entering
        // Connected replays whatever was buffered to the matching connections.
        if ( connectionState != value )
        {
          connectionState = value;

          if ( connectionState == State.Connecting )
          {
            dataBuffer.SetLength( 0 );
            dataWriter = new BinaryWriter( dataBuffer );
          }
          else if ( connectionState == State.Connected )
          {
            ProcessBufferedData();
          }
        }
      }
    }

    private P2PPacketHandler packetHandler;
    public event P2PPacketHandler PacketHandler
    {
      add
      {
        // Removing first keeps any handler subscribed at most once.
        packetHandler -= value;
        packetHandler += value;
      }
      remove { packetHandler -= value; }
    }

    private P2PErrorHandler errorHandler;
    public event P2PErrorHandler ErrorHandler
    {
      add
      {
        errorHandler -= value;
        errorHandler += value;
      }
      remove { errorHandler -= value; }
    }

    private Dictionary<CSteamID, SteamConnection> connections = new Dictionary<CSteamID, SteamConnection>();

    public SteamConnection CreateConnection( CSteamID userId, int connectionId = -1)
    {
      var connection = new SteamConnection();
      connection.SteamId = userId;

      if ( connectionId == -1 )
      {
        connectionId = currentConnectionId;
        ++currentConnectionId;
      }

      // Channel 0 is reliable sequenced and channel 1 unreliable sequenced, matching SendStream,
      // which sends channel 0 reliably and every other channel unreliably.
      var config = new ConnectionConfig();
      config.AddChannel( QosType.ReliableSequenced );
      config.AddChannel( QosType.UnreliableSequenced );
      var topology = new HostTopology( config, 16 );

      connection.Initialize( "steam", 0, connectionId, topology );

      // A second connection for the same Steam id replaces the first.
      if ( connections.ContainsKey( userId ) )
        connections[userId] = connection;
      else
        connections.Add( userId, connection );

      return connection;
    }

    private MemoryStream dataBuffer = new MemoryStream(64 * 1024);
    private BinaryWriter dataWriter = null;

    private void Update()
    {
      if ( !SteamManager.Initialized || ConnectionState == State.Disabled )
        return;

      ReadPackets();
      FlushConnections();
    }

    public bool RemoveConnection( CSteamID userId )
    {
      if ( connections.ContainsKey( userId ) )
      {
        connections.Remove( userId );
        return true;
      }

      return false;
    }

    /// <summary>
    /// The packet layout is int type, int channel, int dataLength, then dataLength bytes, so 100
    /// bytes of data make a 112-byte packet.
    /// </summary>
    public bool SendP2PPacket( CSteamID userId, P2P_PacketType type, byte[] data = null, int dataLength = 0, int channel = 0 )
    {
      var packet = new MemoryStream();
      var writer = new BinaryWriter( packet );
      writer.Write( ( int )type );
      writer.Write( channel );
      writer.Write( dataLength );
      if ( data != null )
        writer.Write( data, 0, dataLength );
      writer.Flush();

      var result = SendStream( userId, packet, channel );

      packet.Dispose();

      return result;
    }

    /// <summary>
    /// Sends the type, the channel and one int value, 12 bytes in all, with no length field.
    /// </summary>
    public bool SendP2PPacket( CSteamID userId, P2P_PacketType type, int data, int channel = 0 )
    {
      var packet = new MemoryStream();
      var writer = new BinaryWriter( packet );
      writer.Write( ( int )type );
      writer.Write( channel );
      writer.Write( data );
      writer.Flush();

      var result = SendStream( userId, packet, channel );

      packet.Dispose();

      return result;
    }

    private bool SendStream( CSteamID userId, MemoryStream stream, int channel = 0 )
    {
      var p2pType = (channel == 0) ? EP2PSend.k_EP2PSendReliable : EP2PSend.k_EP2PSendUnreliable;

      // GetBuffer can be longer than the data written, so only stream.Length bytes are sent; a
      // failed send also raises ErrorHandler with SendFailed.
      var result = SteamNetworking.SendP2PPacket( userId, stream.GetBuffer(), ( uint )stream.Length, p2pType );

      if ( !result && errorHandler != null )
        errorHandler( P2P_Error.SendFailed );

      return result;
    }

    private void FlushConnections()
    {
      foreach ( var iter in connections )
      {
        iter.Value.FlushChannels();
      }
    }

    private void ProcessBufferedData()
    {
      Debug.LogFormat( "SteamNetworkingManager -> Processing buffered data {0} bytes", dataBuffer.Length );

      dataBuffer.Seek( 0, SeekOrigin.Begin );
      var reader = new BinaryReader( dataBuffer );

      // Each buffered record is a ulong Steam id, an int channel, an int length and the data
      // bytes, matching what ReadPackets writes while Connecting; records for Steam ids with no
      // connection are dropped.
      while ( dataBuffer.Position < dataBuffer.Length )
      {
        var steamId = new CSteamID( reader.ReadUInt64() );
        var channelId = reader.ReadInt32();
        var dataLength = reader.ReadInt32();
        var data = reader.ReadBytes( dataLength );

        if ( connections.ContainsKey( steamId ) )
          connections[steamId].TransportReceive( data, dataLength, channelId );
      }

      dataBuffer.SetLength( 0 );
    }

    private void ReadPackets()
    {
      uint msgSize;
      while ( SteamNetworking.IsP2PPacketAvailable( out msgSize ) )
      {
        var packetBuffer = new byte[msgSize];
        uint size;
        CSteamID senderId;

        if ( SteamNetworking.ReadP2PPacket( packetBuffer, msgSize, out size, out senderId ) )
        {
          var packet = new MemoryStream( packetBuffer );
          var reader = new BinaryReader( packet );
          var packetType = ( P2P_PacketType )reader.ReadInt32();
          var channelId = reader.ReadInt32();

          // DATA
          if ( packetType == P2P_PacketType.Data )
          {
            if ( ConnectionState != State.Disabled )
            {
              var dataSize = reader.ReadInt32();
              // Rejects negative sizes and sizes larger than the bytes left in the packet: a
              // 112-byte packet read up to position 12 allows at most 100.
              if ( dataSize < 0 || dataSize > ( long )size - packet.Position )
                continue;

              var data = new byte[dataSize];
              reader.Read( data, 0, dataSize );

              if ( ConnectionState == State.Connected )
              {
                if ( connections.ContainsKey( senderId ) )
                  connections[senderId].TransportReceive( data, dataSize, channelId );
              }
              else if ( ConnectionState == State.Connecting )
              {
                dataWriter.Write( ( ulong )senderId );
                dataWriter.Write( channelId );
                dataWriter.Write( dataSize );
                dataWriter.Write( data );
              }
            }

          }
          // CUSTOM PACKETS
          else if ( ConnectionState != State.Disabled && packetHandler != null )
          {
              // The handler gets the reader positioned just after the type and channel ints, so it
              // reads its own payload from there.
              packetHandler( packetType, senderId, reader );
          }
        }
      }
    }

  }
}
