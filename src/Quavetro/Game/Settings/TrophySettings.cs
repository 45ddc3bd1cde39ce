/*
 * Maps each creature type to a required creature count. A Trophy is keyed by the integer value of
 * its CreatureType, and TrophySettings falls back to a configurable default for types that have no
 * entry.
 */
using System;

using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;

namespace Quavetro.Game.Settings
{
	public class Trophy : DataBlock, IComparable<Trophy>, IOwnerId<int>
	{
		int IOwnerId<int>.Id
		{
			get { return (int)mCreatureType; }
			set {mCreatureType = (CreatureType)value;}
		}

		CreatureType mCreatureType;
		public int CreatureCount = 10;


		public CreatureType CreatureType
		{
			get { return mCreatureType; }
		}

		public override void ReadData (BlockReader reader)
		{
			// Reads only the type and the count, in the order WriteData writes them, and reads no
			// base block data.
			mCreatureType = reader.ReadEnum<CreatureType> ();
			CreatureCount = reader.ReadInt ();
		}

		public override void WriteData (BlockWriter writer)
		{
			writer.Write (mCreatureType);
			writer.Write (CreatureCount);
		}

		public int CompareTo( Trophy theOther)
		{
			if (theOther == null)
				return -1;

			return CreatureType.CompareTo( theOther.CreatureType );
		}
	}

	public class TrophySettings : SortedListSettings<int, Trophy>
	{
		public const int InvalidId = 0;

		public int DefaultCreatureCount = 10;

		public TrophySettings ()
		{
			FileName = "TrophySettings.txt";
		}

		public int GetCreatureCount( CreatureType theType )
		{
			// Example: when a type has no entry, the result is DefaultCreatureCount, which is 10
			// unless a loaded file stored another value.
			Trophy trophy = Get( (int) theType);
			return trophy != null ? trophy.CreatureCount : DefaultCreatureCount;
		}

		public override int GetUniqueItemId ()
		{
			return GetUniqueItemId<Trophy> (this);
		}

		public override int GetInvalidItemId ()
		{
			return InvalidId;
		}

		public override void ReadData (BlockReader reader)
		{
			base.ReadData (reader);

			// The default count is read after the list data, matching the order WriteData uses.
			reader.TryRead (out DefaultCreatureCount);
		}

		public override void WriteData (BlockWriter writer)
		{
			base.WriteData (writer);

			writer.Write (DefaultCreatureCount);
		}
	}
}
