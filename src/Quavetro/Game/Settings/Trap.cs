/*
 * A trap is a list of TrapCreature entries that also carries an id and a probability percentage.
 * Its data block writes the id, then the list contents through the base list, then the
 * probability, and reads them in the same order. It offers lookup by creature id, length-first
 * ordering by id, and a text line for the probability.
 */
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using System;
using System.Text;

namespace Quavetro.Game.Settings
{
    public class Trap: List<TrapCreature>, IOwnerId<string>, IComparable<Trap>
    {
        private string mId = "NULL";
        /// <summary>
        /// Defaults to 100; FormatDescription prints it as a percentage.
        /// </summary>
        private int mProbability = 100;

        public Trap()
        {

        }

        #region IOwnerId<string> implementation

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

        public int Probability
        {
            get { return mProbability; }
            set { mProbability = value; }
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
            // The list's own data sits between the id and the probability, so ReadData must keep
            // this order.
            base.WriteData(writer);
            writer.Write(mProbability);
        }

        public override void ReadData(BlockReader reader)
        {
            reader.TryRead(out mId);
            base.ReadData(reader);
            reader.TryRead(out mProbability);
        }

        public TrapCreature GetCreature(string theCreatureId)
        {
            // A linear scan that returns the first creature whose id matches exactly, or null when
            // none does.
            foreach (TrapCreature creature in this)
            {
                if (creature.CreatureId == theCreatureId)
                    return creature;
            }

            return null;
        }

        public int CompareTo(Trap theItem)
        {
            if (theItem == null)
                return 1;

            // Shorter ids sort first, so T_9 comes before T_10; only ids of equal length use
            // ordinal text order.
            if (Id.Length > theItem.Id.Length)
                return 1;

            if (Id.Length < theItem.Id.Length)
                return -1;

            return string.Compare(Id, theItem.Id, StringComparison.Ordinal);
        }

        public StringBuilder FormatDescription(StringBuilder theText)
        {
            // Adds a line break only when the builder already holds text, so the output never
            // starts with an empty line.
            if (theText.Length > 0)
                theText.Append("\n");

            // With a probability of 100 this appends {S_HUNTER}: <#00FF00>100%</color>.
            theText.Append("{S_HUNTER}: <#00FF00>").Append(mProbability).Append("%</color>");
            return theText;
        }
    }
}
