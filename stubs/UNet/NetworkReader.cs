// Stand-in for UnityEngine.Networking.NetworkReader (Unity UNet): reads back what NetworkWriter wrote.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkReader
	{
		private readonly byte[] mBuffer;
		private readonly int mLength;
		private int mPosition;

		public NetworkReader(byte[] theBuffer)
		{
			mBuffer = theBuffer;
			mLength = theBuffer.Length;
		}

		public NetworkReader(NetworkWriter theWriter)
		{
			mBuffer = theWriter.AsArray();
			mLength = theWriter.Position;
		}

		internal NetworkReader(byte[] theBuffer, int theLength)
		{
			mBuffer = theBuffer;
			mLength = theLength;
		}

		public uint Position
		{
			get { return (uint)mPosition; }
		}

		public int Length
		{
			get { return mLength; }
		}

		public void SeekZero()
		{
			mPosition = 0;
		}

		public byte ReadByte()
		{
			return Span(1)[0];
		}

		public short ReadInt16() { return BinaryPrimitives.ReadInt16LittleEndian(Span(2)); }
		public ushort ReadUInt16() { return BinaryPrimitives.ReadUInt16LittleEndian(Span(2)); }
		public int ReadInt32() { return BinaryPrimitives.ReadInt32LittleEndian(Span(4)); }
		public uint ReadUInt32() { return BinaryPrimitives.ReadUInt32LittleEndian(Span(4)); }
		public long ReadInt64() { return BinaryPrimitives.ReadInt64LittleEndian(Span(8)); }
		public ulong ReadUInt64() { return BinaryPrimitives.ReadUInt64LittleEndian(Span(8)); }
		public float ReadSingle() { return BinaryPrimitives.ReadSingleLittleEndian(Span(4)); }
		public double ReadDouble() { return BinaryPrimitives.ReadDoubleLittleEndian(Span(8)); }

		public bool ReadBoolean()
		{
			return ReadByte() != 0;
		}

		public string ReadString()
		{
			ushort count = ReadUInt16();
			return count == 0 ? string.Empty : Encoding.UTF8.GetString(Span(count));
		}

		public Vector2 ReadVector2()
		{
			float x = ReadSingle();
			return new Vector2(x, ReadSingle());
		}

		public Vector3 ReadVector3()
		{
			float x = ReadSingle();
			float y = ReadSingle();
			return new Vector3(x, y, ReadSingle());
		}

		public NetworkInstanceId ReadNetworkId()
		{
			return new NetworkInstanceId(ReadPackedUInt32());
		}

		public byte[] ReadBytes(int theCount)
		{
			if (theCount < 0)
			{
				throw new IndexOutOfRangeException("NetworkReader: ReadBytes " + theCount);
			}
			return Span(theCount).ToArray();
		}

		public byte[] ReadBytesAndSize()
		{
			return ReadBytes(ReadUInt16());
		}

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg message = new TMsg();
			message.Deserialize(this);
			return message;
		}

		public uint ReadPackedUInt32()
		{
			ulong value = ReadPackedUInt64();
			if (value > uint.MaxValue)
			{
				throw new IndexOutOfRangeException("NetworkReader: packed value " + value + " is more than a uint");
			}
			return (uint)value;
		}

		public ulong ReadPackedUInt64()
		{
			byte first = ReadByte();
			if (first < 241)
			{
				return first;
			}
			if (first <= 248)
			{
				return 240 + 256 * (ulong)(first - 241) + ReadByte();
			}
			if (first == 249)
			{
				ulong high = ReadByte();
				return 2288 + 256 * high + ReadByte();
			}
			ulong value = 0;
			int count = first - 247;
			for (int i = 0; i < count; i++)
			{
				value |= (ulong)ReadByte() << (8 * i);
			}
			return value;
		}

		private ReadOnlySpan<byte> Span(int theCount)
		{
			if (mPosition + theCount > mLength)
			{
				throw new EndOfStreamException("NetworkReader: reading " + theCount + " bytes at " + mPosition + " of " + mLength);
			}
			ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(mBuffer, mPosition, theCount);
			mPosition += theCount;
			return span;
		}
	}
}
