/*
 * A cave entry with a string id, prefab name, chest flag and point level. It is stored as one
 * block and sorted by id using a case-sensitive invariant comparison.
 */
using System;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
	public class Cave : DataBlock, IOwnerId<string>, IComparable<Cave> {
		public const string InvalidId = "NULL";

		string mId = InvalidId;

		public string PrefabName = string.Empty;
		public bool IsChest = true;
		public int PointLevel = 11;

		public Cave() : base() {
		}

		string IOwnerId<string>.Id {
			get { return mId; }
			set { mId = value; }
		}

		public string Id {
			get { return mId; }
		}

		// ------------------------------------------------------------------------
		// Serialize
		// ------------------------------------------------------------------------

		public override void ReadData(Engine.Storage.BlockReader reader)
		{
			reader.TryRead(out mId);
			reader.TryRead(out PrefabName);
			reader.TryRead(out IsChest);
			// PointLevel is read only while data remains in the block. A block holding just the
			// first three fields leaves PointLevel at its current value, which is 11 on a new
			// Cave. WriteData always writes all four fields.
			if (!reader.Eob) {
				reader.TryRead(out PointLevel);
			}
		}

		public override void WriteData(Engine.Storage.BlockWriter writer)
		{
			writer.Write(mId);
			writer.Write(PrefabName);
			writer.Write(IsChest);
			writer.Write(PointLevel);
		}

		// ------------------------------------------------------------------------

		public int CompareTo(Cave theOther)
		{
			if (theOther == null) return 1;
			return string.Compare(mId, theOther.mId, StringComparison.InvariantCulture);
		}

		// ------------------------------------------------------------------------
	}
}
