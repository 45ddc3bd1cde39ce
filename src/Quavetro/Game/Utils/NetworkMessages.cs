/*
 * Defines the message types sent over UNET, each writing its fields in a fixed order in Serialize
 * and reading them back in the same order in Deserialize; changing one side without the other
 * misaligns every later field. Signed ints travel as packed unsigned values and are cast back on
 * read, so negative values still round-trip. MessageInitialData carries data in chunks, each with
 * its own offset and the total length.
 */
using UnityEngine.Networking;
namespace Quavetro.Game.Utils
{
  public class MessagePlayerId : MessageBase
  {
    public int connectionId;
    public ulong steamId;
    public int playerClass;
    public bool isServer;

    public override void Serialize( NetworkWriter writer )
    {
      // Casting to uint keeps the bit pattern, so -1 is sent as 4294967295, taking the longest
      // packed form, and is restored to -1 by the cast in Deserialize.
      writer.WritePackedUInt32( ( uint )connectionId );
      writer.WritePackedUInt64( steamId );
      writer.WritePackedUInt32( ( uint )playerClass );
      writer.Write( isServer );
    }

    public override void Deserialize( NetworkReader reader )
    {
      connectionId = ( int )reader.ReadPackedUInt32();
      steamId = reader.ReadPackedUInt64();
      playerClass = ( int )reader.ReadPackedUInt32();
      isServer = reader.ReadBoolean();
    }
  }

  public class MessagePlayerData : MessageBase
  {
    public int playerId;
    public string playerData;

    public override void Serialize( NetworkWriter writer )
    {
      writer.WritePackedUInt32( ( uint )playerId );
      writer.Write( playerData );
    }

    public override void Deserialize( NetworkReader reader )
    {
      playerId = ( int )reader.ReadPackedUInt32();
      playerData = reader.ReadString();
    }
  }

  public class MessageInitialData : MessageBase
  {
    public int dataOffset;
    public int dataLength;
    public byte[] data;

    /// <summary>
    /// Reports whether this chunk reaches the total: with dataOffset 1000, a 500-byte chunk and
    /// dataLength 1500, 1000 + 500 &gt;= 1500 gives true.
    /// </summary>
    public bool IsEnd()
    {
      return dataOffset + data.Length >= dataLength;
    }

    public override void Serialize( NetworkWriter writer )
    {
      writer.WritePackedUInt32( ( uint )dataOffset );
      writer.WritePackedUInt32( ( uint )dataLength );
      // The byte array is written together with its length, so Deserialize reads it back without
      // needing dataLength first.
      writer.WriteBytesFull( data );
    }

    public override void Deserialize( NetworkReader reader )
    {
      dataOffset = ( int )reader.ReadPackedUInt32();
      dataLength = ( int )reader.ReadPackedUInt32();
      data = reader.ReadBytesAndSize();
    }
  }

  public class MessageInitialDataReceived : MessageBase
  {
    public int dataOffset;

    public override void Serialize( NetworkWriter writer )
    {
      writer.WritePackedUInt32( ( uint )dataOffset );
    }

    public override void Deserialize( NetworkReader reader )
    {
      dataOffset = ( int )reader.ReadPackedUInt32();
    }
  }

  public class MessageEvent : MessageBase
  {
    public int senderId;
    public int eventId;
    public int data0, data1, data2;
    public string dataStr;

    public override void Serialize( NetworkWriter writer )
    {
      writer.WritePackedUInt32( ( uint )senderId );

      writer.WritePackedUInt32( ( uint )eventId );
      writer.WritePackedUInt32( ( uint )data0 );
      writer.WritePackedUInt32( ( uint )data1 );
      writer.WritePackedUInt32( ( uint )data2 );
      writer.Write( dataStr );
    }

    public override void Deserialize( NetworkReader reader )
    {
      senderId = ( int )reader.ReadPackedUInt32();
      eventId = ( int )reader.ReadPackedUInt32();
      data0 = ( int )reader.ReadPackedUInt32();
      data1 = ( int )reader.ReadPackedUInt32();
      data2 = ( int )reader.ReadPackedUInt32();
      dataStr = reader.ReadString();
    }
  }

  public class MessagePlayerIds : MessageBase
  {
    /// <summary>
    /// Each entry pairs a Steam id with a network connection id plus server and scene-owner flags;
    /// the whole array is written and read by the _WriteArrayPlayerId_None and
    /// _ReadArrayPlayerId_None helpers.
    /// </summary>
    public struct PlayerId
    {
      public ulong steamId;
      public int networkId;
      public bool isServer;
      public bool isSceneOwner;
    }

    public PlayerId[] playerIds;

    public override void Serialize( NetworkWriter writer )
    {
      Unity.GeneratedNetworkCode._WriteArrayPlayerId_None( writer, playerIds );
    }

    public override void Deserialize( NetworkReader reader )
    {
      playerIds = Unity.GeneratedNetworkCode._ReadArrayPlayerId_None( reader );
    }
  }

  public partial class MessageEnemy : MessageBase
  {
    public int senderId;
    public override void Serialize( NetworkWriter writer )
    {
      // senderId is written before the enemy array, and Deserialize reads it back in that same
      // order.
      writer.WritePackedUInt32( ( uint )senderId );
      Unity.GeneratedNetworkCode._WriteArrayEnemyData_None( writer, data );
    }

    public override void Deserialize( NetworkReader reader )
    {
      senderId = ( int )reader.ReadPackedUInt32();
      data = Unity.GeneratedNetworkCode._ReadArrayEnemyData_None( reader );
    }
  }
}
