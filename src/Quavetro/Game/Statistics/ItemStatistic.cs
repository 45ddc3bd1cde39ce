/*
 * Records a count for one item, keyed by a string id, as a storable data block. Items compare by
 * id using a case-sensitive, culture-invariant string comparison, so a sorted collection of them
 * is ordered by item id, not by count.
 */
using System;
using System.Globalization;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Statistics
{
    public class ItemStatistic : DataBlock, IOwnerId<string>, IComparable<ItemStatistic>
    {
        private int mItemCount;
        /// <summary>
        /// Holds the text NULL until set through the IOwnerId setter or ReadData.
        /// </summary>
        private string mItemId = "NULL";

        string IOwnerId<string>.Id { get { return mItemId; }  set { mItemId = value; } }

        public string ItemId { get { return mItemId; } }
        public int ItemCount { get { return mItemCount; } set { mItemCount = value; } }

        int IComparable<ItemStatistic>.CompareTo(ItemStatistic theOther)
        {
            return string.Compare(mItemId, theOther.mItemId, false, CultureInfo.InvariantCulture);
        }
        
        public override void ReadData(BlockReader reader)
        {
            // Base block data comes first, then id, then count; WriteData uses the same order, so
            // the two must change together.
            base.ReadData(reader);

            reader.TryRead(out mItemId);
            reader.TryRead(out mItemCount);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(mItemId);
            writer.Write(mItemCount);
        }
    }
}
