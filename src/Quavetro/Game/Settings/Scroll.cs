/*
 * A scroll record with a string id and a scroll type. The two fields are serialized in that order,
 * and scrolls are ordered by id length first.
 */
using Engine.Common;
using Engine.Storage;
using System;

namespace Quavetro.Game.Settings
{
    public class Scroll: DataBlock, IComparable<Scroll>, IOwnerId<string>
    {
        private string mId = "NULL";
        private ScrollType mScrollType = ScrollType.None;

        public Scroll()
        {

        }

        public string Id
        {
            get { return mId; }
        }

        public ScrollType ScrollType
        {
            get { return mScrollType; }
            set { mScrollType = value; }
        }

        /// <summary>
        /// The id can be assigned only through this explicit interface; the public Id property has
        /// no setter.
        /// </summary>
        string IOwnerId<string>.Id
        {
            get { return mId; }
            set { mId = value; }
        }

        public override void ReadData(BlockReader reader)
        {
            // No base data is read or written here.
            reader.TryRead(out mId);
            reader.TryReadEnum(out mScrollType);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
            writer.Write(mScrollType);
        }

        public int CompareTo(Scroll theItem)
        {
            if (theItem == null)
                return 1;

            // Shorter ids sort first, so ID_9 (four characters) comes before ID_10 (five). Only
            // ids of equal length fall through to ordinal comparison.
            if (Id.Length > theItem.Id.Length)
                return 1;

            if (Id.Length < theItem.Id.Length)
                return -1;

            return string.Compare(Id, theItem.Id, StringComparison.Ordinal);
        }
    }
}
