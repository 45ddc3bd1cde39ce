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
	/// Writes values as text into one block, put out as one line by WriteBlock.
	/// Values are joined by the separator; the separator, '\' and line breaks
	/// inside a value are escaped with '\', null is \0 and an empty string \e,
	/// so BlockReader reads back the same values. Numbers use the invariant
	/// culture, enums their names, compound values (Vector2, ranges) one value
	/// per component.
	/// </summary>
	public class BlockWriter : IDisposable
	{
		#region Fields

		private StreamWriter mWriter;
		private readonly char mSeparator;
		private readonly StringBuilder mBlock = new StringBuilder();
		private int mValueCount;

		#endregion

		public BlockWriter(StreamWriter theWriter, char theSeparator)
		{
			mWriter = theWriter;
			mSeparator = theSeparator;
		}

		#region Block

		/// <summary>
		/// Ends the current block: writes its values as one line.
		/// </summary>
		public void WriteBlock()
		{
			mWriter.WriteLine(mBlock.ToString());
			mBlock.Length = 0;
			mValueCount = 0;
		}

		public void Dispose()
		{
			mWriter = null;
			mBlock.Length = 0;
			mValueCount = 0;
		}

		private void Put(string theValue)
		{
			if (mValueCount > 0)
			{
				mBlock.Append(mSeparator);
			}
			++mValueCount;

			if (theValue == null)
			{
				mBlock.Append("\\0");
				return;
			}
			if (theValue.Length == 0)
			{
				mBlock.Append("\\e");
				return;
			}
			for (int i = 0; i < theValue.Length; ++i)
			{
				char c = theValue[i];
				if (c == '\n')
					mBlock.Append("\\n");
				else if (c == '\r')
					mBlock.Append("\\r");
				else if (c == '\\' || c == mSeparator)
					mBlock.Append('\\').Append(c);
				else
					mBlock.Append(c);
			}
		}

		#endregion

		#region Write

		public void Write(int theValue)
		{
			Put(theValue.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(uint theValue)
		{
			Put(theValue.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(ushort theValue)
		{
			Put(theValue.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(byte theValue)
		{
			Put(theValue.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(bool theValue)
		{
			Put(theValue ? "1" : "0");
		}

		public void Write(float theValue)
		{
			Put(theValue.ToString(CultureInfo.InvariantCulture));
		}

		public void Write(string theValue)
		{
			Put(theValue);
		}

		public void Write(Vector2 theValue)
		{
			Write(theValue.x);
			Write(theValue.y);
		}

		public void Write(Vector2i theValue)
		{
			Write(theValue.x);
			Write(theValue.y);
		}

		public void Write(RangeI theValue)
		{
			Write(theValue.Min);
			Write(theValue.Max);
		}

		public void Write(RangeF theValue)
		{
			Write(theValue.Min);
			Write(theValue.Max);
		}

		public void Write(FixFloat theValue)
		{
			Put(theValue.ToString());
		}

		/// <summary>
		/// Any value: the forms above by type, enums by name, other values as invariant text.
		/// </summary>
		public void Write<T>(T theValue)
		{
			object aValue = theValue;
			if (aValue == null)
				Put(null);
			else if (aValue is string)
				Write((string)aValue);
			else if (aValue is bool)
				Write((bool)aValue);
			else if (aValue is float)
				Write((float)aValue);
			else if (aValue is Vector2)
				Write((Vector2)aValue);
			else if (aValue is Vector2i)
				Write((Vector2i)aValue);
			else if (aValue is RangeI)
				Write((RangeI)aValue);
			else if (aValue is RangeF)
				Write((RangeF)aValue);
			else if (aValue is FixFloat)
				Write((FixFloat)aValue);
			else if (aValue is Enum)
				Put(aValue.ToString());
			else if (aValue is IFormattable)
				Put(((IFormattable)aValue).ToString(null, CultureInfo.InvariantCulture));
			else
				Put(aValue.ToString());
		}

		#endregion

		#region Arrays

		/// <summary>
		/// Writes the count, then each value (BlockReader.TryRead(list) reads it back).
		/// </summary>
		public void WriteArray<T>(List<T> theList)
		{
			int aCount = theList != null ? theList.Count : 0;
			Write(aCount);
			for (int i = 0; i < aCount; ++i)
			{
				Write(theList[i]);
			}
		}

		public void WriteArray(int[] theArray)
		{
			int aCount = theArray != null ? theArray.Length : 0;
			Write(aCount);
			for (int i = 0; i < aCount; ++i)
			{
				Write(theArray[i]);
			}
		}

		public void WriteArray(byte[] theArray)
		{
			int aCount = theArray != null ? theArray.Length : 0;
			Write(aCount);
			for (int i = 0; i < aCount; ++i)
			{
				Write(theArray[i]);
			}
		}

		#endregion
	}
}
