using System.IO;
using System.Text;

namespace Engine.Storage
{
	/// <summary>
	/// A piece of data stored as one block (one line) of separated values.
	/// Composite data (collections, nested blocks) override Load/Save and put
	/// their children's blocks after their own.
	/// </summary>
	public abstract class DataBlock
	{
		public const char DefaultSeparator = ' ';

		#region Virtual

		public virtual void Expose()
		{
		}

		public virtual void Dispose()
		{
		}

		public virtual void ReadData(BlockReader reader)
		{
		}

		public virtual void WriteData(BlockWriter writer)
		{
		}

		public virtual void Load(StreamReader theReader)
		{
			ReadData(theReader, DefaultSeparator);
		}

		public virtual void Save(StreamWriter theWriter)
		{
			WriteData(theWriter, DefaultSeparator);
		}

		#endregion

		#region Streams

		public void Load(StreamReader theReader, char theSeparator)
		{
			ReadData(theReader, theSeparator);
		}

		public void Save(StreamWriter theWriter, char theSeparator)
		{
			WriteData(theWriter, theSeparator);
		}

		public void ReadData(StreamReader theReader)
		{
			ReadData(theReader, DefaultSeparator);
		}

		/// <summary>
		/// Reads the next block of the stream into this object. A stream that
		/// ends where a block is expected is damaged: EndOfStreamException.
		/// </summary>
		public void ReadData(StreamReader theReader, char theSeparator)
		{
			BlockReader aReader = new BlockReader(theReader, theSeparator);
			try
			{
				if (!aReader.ReadBlock())
				{
					throw new EndOfStreamException("DataBlock '" + GetType().Name + "': the stream ended before its block.");
				}
				ReadData(aReader);
			}
			finally
			{
				aReader.Dispose();
			}
		}

		public void WriteData(StreamWriter theWriter)
		{
			WriteData(theWriter, DefaultSeparator);
		}

		public void WriteData(StreamWriter theWriter, char theSeparator)
		{
			BlockWriter aWriter = new BlockWriter(theWriter, theSeparator);
			WriteData(aWriter);
			aWriter.WriteBlock();
			aWriter.Dispose();
		}

		#endregion

		#region Text

		/// <summary>
		/// The whole saved form of this object (all its blocks) as a string.
		/// </summary>
		public virtual string GetData()
		{
			Encoding anEncoding = new UTF8Encoding(false);
			using (MemoryStream aStream = new MemoryStream())
			{
				StreamWriter aWriter = new StreamWriter(aStream, anEncoding);
				Save(aWriter);
				aWriter.Flush();
				return anEncoding.GetString(aStream.GetBuffer(), 0, (int)aStream.Length);
			}
		}

		/// <summary>
		/// Loads this object from a string made by GetData.
		/// </summary>
		public virtual void SetData(string theData)
		{
			Encoding anEncoding = new UTF8Encoding(false);
			using (MemoryStream aStream = new MemoryStream(anEncoding.GetBytes(theData ?? string.Empty)))
			using (StreamReader aReader = new StreamReader(aStream, anEncoding))
			{
				Load(aReader);
			}
		}

		#endregion
	}
}
