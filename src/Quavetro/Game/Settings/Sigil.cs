/*
 * Sigil record with an id and an experience cost, owned by a SigilSettings that leads to the
 * GameBalance and its localization. It serializes the base DataBlock fields first, then the id and
 * cost, and sorts ordinally by id.
 */
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;
using System;
using System.Text;

namespace Quavetro.Game.Settings
{
    public class Sigil: DataBlock, IChild, IComparable<Sigil>, IOwnerId<string>
    {
        private SigilSettings mParent;
        private string mId = "NULL";
        public int ExpCost;



        public Sigil()
        {

        }

        #region IChild implementation

        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as SigilSettings; }
        }

        #endregion

        #region IOwnerId<string> implementation

        /// <summary>
        /// Only this explicit interface setter changes the id; the public Id is read-only.
        /// </summary>
        string IOwnerId<string>.Id
        {
            get { return mId; }
            set { mId = value; }
        }

        #endregion

        public string Id
        {
            get { return mId; }
        }



        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        public ILocalization Localization
        {
            get { return GameBalance != null ? GameBalance.Localization : null; }
        }



        public override void ReadData(BlockReader reader)
        {
            // Base data comes first on both read and write, so the two stay in step.
            base.ReadData(reader);

            reader.TryRead(out mId);
            reader.TryRead(out ExpCost);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(Id);
            writer.Write(ExpCost);
        }

        public int CompareTo(Sigil theOther)
        {
            // Null compares as smaller, so sigils sort after it.
            if (theOther == null)
                return 1;

            return string.Compare(Id, theOther.Id, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the same builder it was given without appending anything, so calls can be
        /// chained.
        /// </summary>
        public StringBuilder FormatShortDescription(StringBuilder theText)
        {
            return theText;
        }
    }
}
