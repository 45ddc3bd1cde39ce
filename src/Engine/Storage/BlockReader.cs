using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Engine.Common;
using Engine.Geom2d;
using UnityEngine;

namespace Engine.Storage
{
	/// <summary>
	/// Reads blocks written by BlockWriter: one block per line, values split by
	/// the separator, '\' escapes (separator, '\', new lines, \0 = null, \e = empty).
	/// Read* throw on a missing (EndOfStreamException) or unparsable (FormatException)
	/// value; TryRead* return false instead, at the end of the block without consuming.
	/// </summary>
	public class BlockReader : IDisposable
	{
		#region Fields

		private StreamReader mReader;
		private readonly char mSeparator;
		private readonly List<string> mValues = new List<string>();
		private int mPosition;
		private int mLastPosition;

		#endregion

		public BlockReader(StreamReader theReader, char theSeparator)
		{
			mReader = theReader;
			mSeparator = theSeparator;
		}

		#region Block

		/// <summary>
		/// Number of values in the current block.
		/// </summary>
		public int BufferLength
		{
			get { return mValues.Count; }
		}

		/// <summary>
		/// End of block: every value of the current block was read.
		/// </summary>
		public bool Eob
		{
			get { return mPosition >= mValues.Count; }
		}

		/// <summary>
		/// Reads the next line of the stream as the current block; false at the end of the stream.
		/// </summary>
		public bool ReadBlock()
		{
			mValues.Clear();
			mPosition = 0;
			mLastPosition = 0;

			if (mReader == null)
			{
				return false;
			}
			string aLine = mReader.ReadLine();
			if (aLine == null)
			{
				return false;
			}
			Split(aLine);
			return true;
		}

		/// <summary>
		/// Steps back before the last read value (e.g. after a TryRead that failed).
		/// </summary>
		public void RevertBuffer()
		{
			mPosition = mLastPosition;
		}

		public void Dispose()
		{
			mReader = null;
			mValues.Clear();
			mPosition = 0;
			mLastPosition = 0;
		}

		private void Split(string theLine)
		{
			if (theLine.Length == 0)
			{
				return;
			}

			StringBuilder aValue = new StringBuilder();
			bool isNull = false;
			for (int i = 0; i < theLine.Length; ++i)
			{
				char c = theLine[i];
				if (c == '\\' && i + 1 < theLine.Length)
				{
					char anEscaped = theLine[++i];
					if (anEscaped == 'n')
						aValue.Append('\n');
					else if (anEscaped == 'r')
						aValue.Append('\r');
					else if (anEscaped == '0')
						isNull = true;
					else if (anEscaped != 'e')
						aValue.Append(anEscaped);
				}
				else if (c == mSeparator)
				{
					mValues.Add(isNull ? null : aValue.ToString());
					aValue.Length = 0;
					isNull = false;
				}
				else
				{
					aValue.Append(c);
				}
			}
			mValues.Add(isNull ? null : aValue.ToString());
		}

		private string Next()
		{
			if (Eob)
			{
				throw new EndOfStreamException("BlockReader: no value left in the block.");
			}
			mLastPosition = mPosition;
			return mValues[mPosition++];
		}

		private static FormatException Bad(string theValue, string theType)
		{
			return new FormatException("BlockReader: '" + theValue + "' is not a " + theType + ".");
		}

		#endregion

		#region Parsing

		private static bool Parse(string theText, out int theValue)
		{
			return int.TryParse(theText, NumberStyles.Integer, CultureInfo.InvariantCulture, out theValue);
		}

		private static bool Parse(string theText, out uint theValue)
		{
			return uint.TryParse(theText, NumberStyles.Integer, CultureInfo.InvariantCulture, out theValue);
		}

		private static bool Parse(string theText, out ushort theValue)
		{
			return ushort.TryParse(theText, NumberStyles.Integer, CultureInfo.InvariantCulture, out theValue);
		}

		private static bool Parse(string theText, out byte theValue)
		{
			return byte.TryParse(theText, NumberStyles.Integer, CultureInfo.InvariantCulture, out theValue);
		}

		private static bool Parse(string theText, out float theValue)
		{
			return float.TryParse(theText, NumberStyles.Float, CultureInfo.InvariantCulture, out theValue);
		}

		private static bool Parse(string theText, out double theValue)
		{
			return double.TryParse(theText, NumberStyles.Float, CultureInfo.InvariantCulture, out theValue);
		}

		private static bool Parse(string theText, out bool theValue)
		{
			theValue = false;
			if (theText == "1" || string.Equals(theText, "true", StringComparison.OrdinalIgnoreCase))
			{
				theValue = true;
				return true;
			}
			return theText == "0" || string.Equals(theText, "false", StringComparison.OrdinalIgnoreCase);
		}

		private static bool Parse<T>(string theText, out T theValue) where T : struct, Enum
		{
			return Enum.TryParse(theText, out theValue);
		}

		/// <summary>
		/// One value of a type stored in a single field, for the list and array forms.
		/// </summary>
		private bool TryReadValue<T>(out T theValue)
		{
			theValue = default(T);
			if (Eob)
			{
				return false;
			}
			string aText = Next();
			object aValue = null;
			bool isRead = true;
			Type aType = typeof(T);
			if (aType == typeof(string))
			{
				aValue = aText;
			}
			else if (aType == typeof(int))
			{
				int anInt;
				isRead = Parse(aText, out anInt);
				aValue = anInt;
			}
			else if (aType == typeof(uint))
			{
				uint anUInt;
				isRead = Parse(aText, out anUInt);
				aValue = anUInt;
			}
			else if (aType == typeof(ushort))
			{
				ushort anUShort;
				isRead = Parse(aText, out anUShort);
				aValue = anUShort;
			}
			else if (aType == typeof(byte))
			{
				byte aByte;
				isRead = Parse(aText, out aByte);
				aValue = aByte;
			}
			else if (aType == typeof(float))
			{
				float aFloat;
				isRead = Parse(aText, out aFloat);
				aValue = aFloat;
			}
			else if (aType == typeof(bool))
			{
				bool aBool;
				isRead = Parse(aText, out aBool);
				aValue = aBool;
			}
			else if (aType.IsEnum)
			{
				isRead = aText != null && Enum.TryParse(aType, aText, out aValue);
			}
			else
			{
				throw new NotSupportedException("BlockReader: can't read a list of " + aType.Name + ".");
			}
			if (isRead)
			{
				theValue = (T)aValue;
			}
			return isRead;
		}

		#endregion

		#region Read

		public int ReadInt()
		{
			string aText = Next();
			int aValue;
			if (!Parse(aText, out aValue))
				throw Bad(aText, "int");
			return aValue;
		}

		public uint ReadUInt()
		{
			string aText = Next();
			uint aValue;
			if (!Parse(aText, out aValue))
				throw Bad(aText, "uint");
			return aValue;
		}

		public ushort ReadUShort()
		{
			string aText = Next();
			ushort aValue;
			if (!Parse(aText, out aValue))
				throw Bad(aText, "ushort");
			return aValue;
		}

		public byte ReadByte()
		{
			string aText = Next();
			byte aValue;
			if (!Parse(aText, out aValue))
				throw Bad(aText, "byte");
			return aValue;
		}

		public float ReadFloat()
		{
			string aText = Next();
			float aValue;
			if (!Parse(aText, out aValue))
				throw Bad(aText, "float");
			return aValue;
		}

		public bool ReadBool()
		{
			string aText = Next();
			bool aValue;
			if (!Parse(aText, out aValue))
				throw Bad(aText, "bool");
			return aValue;
		}

		public string ReadString()
		{
			return Next();
		}

		public Vector2 ReadVector2()
		{
			int aStart = mPosition;
			Vector2 aValue = new Vector2(ReadFloat(), ReadFloat());
			mLastPosition = aStart;
			return aValue;
		}

		/// <summary>
		/// Reads an enum written by name (or by number).
		/// </summary>
		public T ReadEnum<T>() where T : struct, Enum
		{
			string aText = Next();
			T aValue;
			if (!Parse(aText, out aValue))
				throw Bad(aText, typeof(T).Name);
			return aValue;
		}

		#endregion

		#region TryRead

		public bool TryRead(out string theValue)
		{
			theValue = null;
			if (Eob)
				return false;
			theValue = Next();
			return true;
		}

		public bool TryRead(out int theValue)
		{
			theValue = 0;
			return !Eob && Parse(Next(), out theValue);
		}

		public bool TryRead(out uint theValue)
		{
			theValue = 0;
			return !Eob && Parse(Next(), out theValue);
		}

		public bool TryRead(out ushort theValue)
		{
			theValue = 0;
			return !Eob && Parse(Next(), out theValue);
		}

		public bool TryRead(out bool theValue)
		{
			theValue = false;
			return !Eob && Parse(Next(), out theValue);
		}

		public bool TryRead(out float theValue)
		{
			theValue = 0f;
			return !Eob && Parse(Next(), out theValue);
		}

		public bool TryRead(out double theValue)
		{
			theValue = 0.0;
			return !Eob && Parse(Next(), out theValue);
		}

		public bool TryRead(out Vector2 theValue)
		{
			theValue = default(Vector2);
			int aStart = mPosition;
			bool isRead = TryRead(out theValue.x) && TryRead(out theValue.y);
			mLastPosition = aStart;
			return isRead;
		}

		public bool TryRead(out Vector2i theValue)
		{
			int x = 0;
			int y = 0;
			int aStart = mPosition;
			bool isRead = TryRead(out x) && TryRead(out y);
			mLastPosition = aStart;
			theValue = isRead ? new Vector2i(x, y) : default(Vector2i);
			return isRead;
		}

		public bool TryRead(out RangeI theValue)
		{
			theValue = default(RangeI);
			int aStart = mPosition;
			bool isRead = TryRead(out theValue.Min) && TryRead(out theValue.Max);
			mLastPosition = aStart;
			return isRead;
		}

		public bool TryRead(out RangeF theValue)
		{
			theValue = default(RangeF);
			int aStart = mPosition;
			bool isRead = TryRead(out theValue.Min) && TryRead(out theValue.Max);
			mLastPosition = aStart;
			return isRead;
		}

		public bool TryRead(out FixFloat theValue)
		{
			theValue = FixFloat.Zero;
			return !Eob && FixFloat.TryParse(Next(), out theValue);
		}

		public bool TryReadEnum<T>(out T theValue) where T : struct, Enum
		{
			theValue = default(T);
			return !Eob && Parse(Next(), out theValue);
		}

		/// <summary>
		/// Reads a list written by WriteArray (count, then the values) into theList:
		/// values overwrite the list's items in order, and the list ends with
		/// exactly the read count. On a bad value it stops and returns false.
		/// </summary>
		public bool TryRead<T>(System.Collections.Generic.List<T> theList)
		{
			int aCount;
			if (!TryRead(out aCount) || aCount < 0)
			{
				return false;
			}
			for (int i = 0; i < aCount; ++i)
			{
				T aValue;
				if (!TryReadValue(out aValue))
				{
					return false;
				}
				if (i < theList.Count)
					theList[i] = aValue;
				else
					theList.Add(aValue);
			}
			if (theList.Count > aCount)
			{
				theList.RemoveRange(aCount, theList.Count - aCount);
			}
			return true;
		}

		/// <summary>
		/// Reads an array written by WriteArray into theArray (as many values as fit;
		/// the rest of the written values are skipped).
		/// </summary>
		public bool TryRead(int[] theArray)
		{
			return TryReadArray(theArray);
		}

		public bool TryRead(byte[] theArray)
		{
			return TryReadArray(theArray);
		}

		private bool TryReadArray<T>(T[] theArray)
		{
			int aCount;
			if (!TryRead(out aCount) || aCount < 0)
			{
				return false;
			}
			for (int i = 0; i < aCount; ++i)
			{
				T aValue;
				if (!TryReadValue(out aValue))
				{
					return false;
				}
				if (i < theArray.Length)
				{
					theArray[i] = aValue;
				}
			}
			return true;
		}

		#endregion
	}
}
