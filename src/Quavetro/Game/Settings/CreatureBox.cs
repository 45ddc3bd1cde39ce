/*
 * Pairs a box id with a creature id, stored as two strings, and sorts boxes by id length first and
 * then ordinally. It has no parent or game balance link.
 */
using System;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class CreatureBox : DataBlock, IComparable<CreatureBox>, IOwnerId<string>
    {
        private string mId = "NULL";

        private string mCreatureId = "NULL";


        public string Id
        {
            get { return mId; }
        }

        public string CreatureId
        {
            get { return mCreatureId; }
            set { mCreatureId = value; }
        }

        string IOwnerId<string>.Id
        {
            get { return mId; }
            set { mId = value; }
        }


        /// <summary>
        /// The base class is skipped on both read and write, and the order id then creature id must
        /// stay the same on both sides.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            reader.TryRead(out mId);
            reader.TryRead(out mCreatureId);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
            writer.Write(mCreatureId);
        }


        public int CompareTo(CreatureBox theItem)
        {
            if (theItem == null)
            {
                return 1;
            }

            // Length decides first, so "b9" sorts before "a10".
            if (Id.Length > theItem.Id.Length)
            {
                return 1;
            }

            if (Id.Length < theItem.Id.Length)
            {
                return -1;
            }

            return string.Compare(Id, theItem.Id, StringComparison.Ordinal);
        }
    }
}
