/*
 * Stores a lamp entry as an id and a radius, read and written as a two-field block, sorted by id
 * length first and then ordinally.
 */
using System;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    /// <summary>
    /// Game lamp data
    /// </summary>
    public class Lamp : DataBlock, IComparable<Lamp>, IOwnerId<string>
    {
        #region fields

        private string mId = "NULL";

        /// <summary>
        /// A new lamp starts with radius 1 until ReadData or the setter changes it.
        /// </summary>
        private float mRadius = 1f;

        #endregion

        #region properties

        public string Id
        {
            get { return mId; }
        }


        public float Radius
        {
            get { return mRadius; }
            set { mRadius = value; }
        }

        string IOwnerId<string>.Id
        {
            get { return mId; }
            set { mId = value; }
        }

        #endregion

        #region IDataBlock items

        public override void ReadData(BlockReader reader)
        {
            // No base ReadData call; the order id then radius must match WriteData.
            reader.TryRead(out mId);
            reader.TryRead(out mRadius);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
            writer.Write(mRadius);
        }

        #endregion

        #region IComparable<Lamp> implementation

        public int CompareTo(Lamp theItem)
        {
            if (theItem == null)
            {
                return 1;
            }

            // Length decides first, so "L2" precedes "L10"; equal lengths fall back to ordinal
            // order, e.g. "L1" before "L2".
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

        #endregion
    }
}
