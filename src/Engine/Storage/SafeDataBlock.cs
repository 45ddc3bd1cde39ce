namespace Engine.Storage
{
	/// <summary>
	/// A versioned DataBlock that also stores a safe flag after its version:
	/// data that was generated or loaded whole is Correct; data that was reset
	/// and never filled, or whose flag is missing or unreadable in the file, is not.
	/// The session checks the flags after loading and restores the backup when one fails.
	/// </summary>
	public abstract class SafeDataBlock : VerDataBlock
	{
		public enum SafeFlags : byte
		{
			Correct,
			Undefined
		}

		protected SafeFlags mSafeFlag = SafeFlags.Correct;

		public SafeFlags SafeFlag
		{
			get { return mSafeFlag; }
			set { mSafeFlag = value; }
		}

		public void ResetSafeFlag()
		{
			mSafeFlag = SafeFlags.Undefined;
		}

		public bool CheckSafeFlag()
		{
			return mSafeFlag == SafeFlags.Correct;
		}

		public void ReadSafeFlag(BlockReader reader)
		{
			if (!reader.TryReadEnum(out mSafeFlag))
			{
				mSafeFlag = SafeFlags.Undefined;
			}
		}

		public void WriteSafeFlag(BlockWriter writer)
		{
			writer.Write(mSafeFlag);
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			ReadSafeFlag(reader);
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			WriteSafeFlag(writer);
		}
	}
}
