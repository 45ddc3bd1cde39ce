/*
 * Holds one armor entry of the game balance: id, armor type, the id of its armor set, a
 * localization key for its name and a characteristic list. ReadData and WriteData carry the four
 * scalar fields in a fixed order, and Load and Save append the characteristics after the base text
 * data. The game balance, the localization and the armor set are reached only through the
 * ArmorSettings parent set via IChild. The resolved armor set is cached until ArmorSetId changes,
 * and entries sort by id length first, then ordinally.
 */
using System;
using System.IO;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class Armor : DataBlock, IChild, IComparable<Armor>, IOwnerId<string>, IGameBalanceHolder, IResettable, IDisposable
    {
        /// <summary>
        /// A value that is not an ArmorSettings becomes null through the as cast.
        /// </summary>
        private ArmorSettings mParent;

        public ArmorType Type;

        public string ArmorSetId = "NULL";
        /// <summary>
        /// Cached result of looking up ArmorSetId, reused only while its Id still matches.
        /// </summary>
        private ArmorSet mArmorSet;

        private string mId = "NULL";
        private readonly CharacteristicList mCharacteristics = new CharacteristicList();
        public string NameId = string.Empty;

        public Armor()
        {
            Expose();
        }

        object IChild.Parent
        {
            set { mParent = value as ArmorSettings; }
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


        public ArmorSet ArmorSet
        {
            get { return UpdateArmorSet(); }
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
            // Without localization the raw key is shown in braces: NameId "A1" gives "{A1}", which
            // is also what ToString returns then.
            get { return Localization != null ? Localization.Get(NameId) : "{" + NameId + "}"; }
        }


        public override string ToString()
        {
            return Name;
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            // All four fields are read in sequence with no end-of-block check; the order must
            // match WriteData.
            reader.TryRead(out mId);
            reader.TryReadEnum(out Type);
            reader.TryRead(out ArmorSetId);
            reader.TryRead(out NameId);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(mId);
            writer.Write(Type);
            writer.Write(ArmorSetId);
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
            // The characteristics are disposed before their parent link is cleared, and the cached
            // set is dropped so the next ArmorSet read looks it up again.
            mCharacteristics.Dispose();
            ((IChild) mCharacteristics).Parent = null;
            mArmorSet = null;
        }

        /// <summary>
        /// Public, so callers can force resolution: returns the cached set while its Id equals
        /// ArmorSetId, otherwise asks the balance's ArmorSets and caches the result, which is null
        /// when there is no balance.
        /// </summary>
        public ArmorSet UpdateArmorSet()
        {
            if (mArmorSet != null && mArmorSet.Id == ArmorSetId)
            {
                return mArmorSet;
            }

            mArmorSet = GameBalance != null ? GameBalance.ArmorSets.Get(ArmorSetId) : null;

            return mArmorSet;
        }

        public int CompareTo(Armor theItem)
        {
            if (theItem == null)
            {
                return 1;
            }

            // Shorter ids sort first whatever their content, so "9" comes before "10"; only ids of
            // equal length reach the ordinal comparison.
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
