namespace Engine.Storage
{
	/// <summary>
	/// A DataBlock whose block starts with the version of its file format.
	/// </summary>
	public abstract class VerDataBlock : DataBlock
	{
		protected uint mLoadedFileVersion;

		/// <summary>
		/// The version written on save.
		/// </summary>
		public virtual uint GetFileVersion()
		{
			return 0;
		}

		/// <summary>
		/// The version found in the last loaded block.
		/// </summary>
		public uint LoadedFileVersion
		{
			get { return mLoadedFileVersion; }
		}

		/// <summary>
		/// True when the loaded data came in another format than the current one (needs converting).
		/// </summary>
		public bool IsFileVersionDefferent
		{
			get { return mLoadedFileVersion != GetFileVersion(); }
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			mLoadedFileVersion = reader.ReadUInt();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(GetFileVersion());
		}
	}
}
