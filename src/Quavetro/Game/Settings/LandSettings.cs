/*
 * Per-land settings keyed by the Land enum. Each LandDesc holds a land value and a drought
 * duration. LandSettings keeps the entries in a sorted list whose key is the land cast to ushort.
 * Setting the owner id casts the ushort back into Land, so the key and the land value are the same
 * field.
 */
using Quavetro.Game.Base;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using System;

namespace Quavetro.Game.Settings
{
    public class LandDesc: DataBlock, IOwnerId<ushort>, IComparable<LandDesc>
    {
        /// <summary>
        /// ushort.MaxValue marks no land; LandSettings reports it as the invalid key.
        /// </summary>
        public const ushort InvalidId = ushort.MaxValue;

        private Land mLand = Land.Unknown;
        public int DroughtDuration = 154;

        public LandDesc()
        {

        }

        public Land Land
        {
            get { return mLand; }
        }

        ushort IOwnerId<ushort>.Id
        {
            get { return (ushort)mLand; }
            set { mLand = (Land)value; }
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            // Base data is read before the land fields, and WriteData writes them in the same
            // order.
            reader.TryReadEnum(out mLand);
            reader.TryRead(out DroughtDuration);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(mLand);
            writer.Write(DroughtDuration);
        }

        public int CompareTo(LandDesc theOther)
        {
            // Sorts by the numeric Land value, which is the same order as the ushort key.
            return ((int)mLand).CompareTo((int)theOther.mLand);
        }
    }

    public class LandSettings: SortedListSettings<ushort, LandDesc>
    {
        public LandSettings()
        {
            FileName = "LandSettings.txt";
        }

        public override ushort GetUniqueItemId()
        {
            // Delegates to the shared id generator with no format string, since keys here are
            // numeric.
            return GetUniqueItemId<LandDesc>(this);
        }

        public override ushort GetInvalidItemId()
        {
            return LandDesc.InvalidId;
        }
    }
}
