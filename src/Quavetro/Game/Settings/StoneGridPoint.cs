using Engine.Common;
using Engine.Storage;
using UnityEngine;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// A place where a stone can appear on a location (stored like FaunaGridPoint: id, position).
	/// </summary>
	public class StoneGridPoint : DataBlock, IOwnerId<int>
	{
		public const int InvalidId = -1;

		private int mId = InvalidId;

		public Vector2 Position;

		int IOwnerId<int>.Id
		{
			get { return mId; }
			set { mId = value; }
		}

		public int Id
		{
			get { return mId; }
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			mId = reader.ReadInt();
			Position = reader.ReadVector2();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(mId);
			writer.Write(Position);
		}
	}
}
