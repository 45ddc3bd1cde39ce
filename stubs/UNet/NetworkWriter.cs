// Stand-in for UnityEngine.Networking.NetworkWriter (Unity UNet): little-endian bytes, UNet's packed integers,
// strings and byte arrays behind a ushort size; StartMessage/FinishMessage frame a message as [ushort size][short type][body].
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		internal const int kMaxStringLength = 32768;
		private byte[] mBuffer;
		private int mPosition;

		public NetworkWriter()
		{
			mBuffer = new byte[64];
		}

		public NetworkWriter(byte[] theBuffer)
		{
			mBuffer = theBuffer;
		}

		public int Position
		{
			get { return mPosition; }
		}

		public void SeekZero()
		{
			mPosition = 0;
		}

		public byte[] ToArray()
		{
			byte[] copy = new byte[mPosition];
			Array.Copy(mBuffer, copy, mPosition);
			return copy;
		}

		public byte[] AsArray()
		{
			return mBuffer;
		}

		public void StartMessage(short theMsgType)
		{
			SeekZero();
			Write((short)0);
			Write(theMsgType);
		}

		// Writes the body size (all after the 4-byte header) in front.
		public void FinishMessage()
		{
			BinaryPrimitives.WriteUInt16LittleEndian(new Span<byte>(mBuffer, 0, 2), (ushort)(mPosition - 4));
		}

		public void Write(byte theValue)
		{
			Span(1)[0] = theValue;
		}

		public void Write(short theValue) { BinaryPrimitives.WriteInt16LittleEndian(Span(2), theValue); }
		public void Write(ushort theValue) { BinaryPrimitives.WriteUInt16LittleEndian(Span(2), theValue); }
		public void Write(int theValue) { BinaryPrimitives.WriteInt32LittleEndian(Span(4), theValue); }
		public void Write(uint theValue) { BinaryPrimitives.WriteUInt32LittleEndian(Span(4), theValue); }
		public void Write(long theValue) { BinaryPrimitives.WriteInt64LittleEndian(Span(8), theValue); }
		public void Write(ulong theValue) { BinaryPrimitives.WriteUInt64LittleEndian(Span(8), theValue); }
		public void Write(float theValue) { BinaryPrimitives.WriteSingleLittleEndian(Span(4), theValue); }
		public void Write(double theValue) { BinaryPrimitives.WriteDoubleLittleEndian(Span(8), theValue); }

		public void Write(bool theValue)
		{
			Write((byte)(theValue ? 1 : 0));
		}

		// A null string goes as an empty one.
		public void Write(string theValue)
		{
			if (theValue == null)
			{
				Write((ushort)0);
				return;
			}
			int count = Encoding.UTF8.GetByteCount(theValue);
			if (count >= kMaxStringLength)
			{
				throw new IndexOutOfRangeException("NetworkWriter: string too long, " + count + " bytes");
			}
			Write((ushort)count);
			Encoding.UTF8.GetBytes(theValue, Span(count));
		}

		public void Write(Vector2 theValue)
		{
			Write(theValue.x);
			Write(theValue.y);
		}

		public void Write(Vector3 theValue)
		{
			Write(theValue.x);
			Write(theValue.y);
			Write(theValue.z);
		}

		public void Write(NetworkInstanceId theValue)
		{
			WritePackedUInt32(theValue.Value);
		}

		public void Write(MessageBase theMessage)
		{
			theMessage.Serialize(this);
		}

		public void Write(byte[] theBuffer, int theCount)
		{
			Write(theBuffer, 0, theCount);
		}

		public void Write(byte[] theBuffer, int theOffset, int theCount)
		{
			new ReadOnlySpan<byte>(theBuffer, theOffset, theCount).CopyTo(Span(theCount));
		}

		public void WriteBytesAndSize(byte[] theBuffer, int theCount)
		{
			if (theBuffer == null || theCount <= 0)
			{
				Write((ushort)0);
				return;
			}
			if (theCount > ushort.MaxValue)
			{
				throw new IndexOutOfRangeException("NetworkWriter: " + theCount + " bytes is more than a ushort size holds");
			}
			Write((ushort)theCount);
			Write(theBuffer, 0, theCount);
		}

		public void WriteBytesFull(byte[] theBuffer)
		{
			WriteBytesAndSize(theBuffer, theBuffer == null ? 0 : theBuffer.Length);
		}

		public void WritePackedUInt32(uint theValue)
		{
			WritePackedUInt64(theValue);
		}

		// UNet's packing: one byte up to 240, two up to 2287, three up to 67823, else a marker byte and 3..8 bytes.
		public void WritePackedUInt64(ulong theValue)
		{
			if (theValue <= 240)
			{
				Write((byte)theValue);
			}
			else if (theValue <= 2287)
			{
				Write((byte)((theValue - 240) / 256 + 241));
				Write((byte)((theValue - 240) % 256));
			}
			else if (theValue <= 67823)
			{
				Write((byte)249);
				Write((byte)((theValue - 2288) / 256));
				Write((byte)((theValue - 2288) % 256));
			}
			else
			{
				int count = 3;
				while (count < 8 && (theValue >> (8 * count)) != 0)
				{
					count++;
				}
				Write((byte)(247 + count));
				for (int i = 0; i < count; i++)
				{
					Write((byte)(theValue >> (8 * i)));
				}
			}
		}

		private Span<byte> Span(int theCount)
		{
			if (mPosition + theCount > mBuffer.Length)
			{
				Array.Resize(ref mBuffer, Math.Max(mBuffer.Length * 2, mPosition + theCount));
			}
			Span<byte> span = new Span<byte>(mBuffer, mPosition, theCount);
			mPosition += theCount;
			return span;
		}
	}
}
