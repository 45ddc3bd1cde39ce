/*
 * Holds one armor set of the game balance: an id, a localization key for its name and a
 * characteristic list, and builds display text for it. ReadData and WriteData carry the id and
 * name key, while Load and Save pass the text stream to the base and then to the characteristics.
 * FormatTitle and FormatCharacterisctics append to a caller's StringBuilder, adding a newline
 * first whenever the buffer already holds text, so both can be chained into one block. The
 * ArmorSetSettings parent, set via IChild, is the sole way to the game balance and localization.
 */
using System;
using System.IO;
using System.Text;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class ArmorSet : DataBlock, IChild, IComparable<ArmorSet>, IOwnerId<string>, IGameBalanceHolder, IResettable, IDisposable
    {
        private ArmorSetSettings mParent;

        public const string InvalidId = "NULL";

        /// <summary>
        /// Starts as null, not "NULL", so Id stays null until ReadData or IOwnerId.Id sets it;
        /// string.Compare in CompareTo orders a null id before any other.
        /// </summary>
        private string mId;
        private readonly CharacteristicList mCharacteristics = new CharacteristicList();
        public string NameId = string.Empty;

        public ArmorSet()
        {
            Expose();
        }

        object IChild.Parent
        {
            set { mParent = value as ArmorSetSettings; }
            get { return mParent; }
        }

        string IOwnerId<string>.Id
        {
            get { return mId; }
            set { mId = value; }
        }

        public string Id
        {
            get { return mId; }
        }

        public CharacteristicList Charactersitics
        {
            get { return mCharacteristics; }
        }


        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }


        public ILocalization Localization
        {
            get { return GameBalance != null ? GameBalance.Localization : null; }
        }

        public string Name
        {
            // Without localization the key is shown in braces, e.g. "{}" for the default empty
            // NameId.
            get { return Localization != null ? Localization.Get(NameId) : "{" + NameId + "}"; }
        }


        public override string ToString()
        {
            return Name;
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            reader.TryRead(out mId);
            reader.TryRead(out NameId);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(Id);
            writer.Write(NameId);
        }

        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);
            mCharacteristics.Load(theReader);
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);
            mCharacteristics.Save(theWriter);
        }


        public void Expose()
        {
            ((IChild) mCharacteristics).Parent = this;
            mCharacteristics.Expose();
        }


        public void Dispose()
        {
            mCharacteristics.Dispose();
            ((IChild) mCharacteristics).Parent = null;
        }


        public int CompareTo(ArmorSet theOther)
        {
            if (theOther == null)
            {
                return 1;
            }

            // Ordinal comparison only, with no length step, so "S10" sorts before "S9".
            return string.Compare(Id, theOther.Id, System.StringComparison.Ordinal);
        }

        public StringBuilder FormatTitle(StringBuilder theBuffer)
        {
            // A newline is added only when the buffer has content, so an empty buffer gets no
            // leading blank line.
            if (theBuffer.Length > 0)
            {
                theBuffer.Append("\n");
            }

            // Appends brace-wrapped keys and a color tag, not localized text; for Id "S1" the
            // added text is "{S_SET_NAME}: <#E600FF>{S_SET_NAME_S1}</color>".
            theBuffer.Append("{S_SET_NAME}").Append(": <#E600FF>{S_SET_NAME_").Append(Id).Append("}</color>");

            return theBuffer;
        }

        public StringBuilder FormatCharacterisctics(StringBuilder theBuffer)
        {
            // One line per characteristic, each written by the characteristic itself; an empty
            // list returns the buffer unchanged.
            for (var i = 0; i < Charactersitics.Count; i++)
            {
                // Checked inside the loop, so each characteristic after the first starts a new
                // line, and the first does too when the buffer already has text, e.g. after
                // FormatTitle.
                if (theBuffer.Length > 0)
                {
                    theBuffer.Append("\n");
                }

                var aCharacteristic = Charactersitics.GetByIndex(i);
                aCharacteristic.Format(theBuffer);
            }

            return theBuffer;
        }
    }
}
