namespace Engine.Storage.Collections
{
	/// <summary>
	/// Fixed-size array of plain values stored as one DataBlock: its block holds
	/// the length, then the values.
	/// </summary>
	public class Array<T> : DataBlock
	{
		protected T[] mItems;

		public Array(int theLength)
		{
			mItems = new T[theLength];
		}

		public int Count
		{
			get { return mItems.Length; }
		}

		public T this[int theIndex]
		{
			get { return mItems[theIndex]; }
			set { mItems[theIndex] = value; }
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			System.Collections.Generic.List<T> aValues = new System.Collections.Generic.List<T>(mItems);
			if (!reader.TryRead(aValues))
			{
				throw new System.FormatException("Array<" + typeof(T).Name + ">: bad value in the block.");
			}
			mItems = aValues.ToArray();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.WriteArray(new System.Collections.Generic.List<T>(mItems));
		}
	}

	/// <summary>
	/// Non-generic name of the storage array, imported by alias (using Array = ...Array).
	/// </summary>
	public static class Array
	{
	}
}
