/*
 * Holds one castle weapon entry: id, range, reload time, ammunition type and a characteristic
 * list. ReadData and WriteData carry the four scalar fields directly without calling the base
 * versions, while Load and Save go through the base and then the characteristics. The
 * CastleWeaponSettings parent, set through IChild, supplies the game balance. Entries sort by id
 * length first and then ordinally.
 */
using System;
using System.IO;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class CastleWeapon : DataBlock, IChild, IComparable<CastleWeapon>, IOwnerId<string>, IGameBalanceHolder, IResettable, IDisposable
    {
        private CastleWeaponSettings mParent;

        private string mId = "NULL";
        public int Range;
        public float ReloadTime = 0.5f;
        private readonly CharacteristicList mCharacteristics = new CharacteristicList();
        public AmmunitionType AmmoType;


        public CastleWeapon()
        {
            Expose();
        }

        object IChild.Parent
        {
            set { mParent = value as CastleWeaponSettings; }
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

        /// <summary>
        /// The base ReadData is not called, so the block holds only these four fields; WriteData
        /// likewise skips the base, keeping both sides in step.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            reader.TryRead(out mId);
            reader.TryRead(out Range);
            reader.TryRead(out ReloadTime);
            reader.TryReadEnum(out AmmoType);
        }

        /// <summary>
        /// Field order must match ReadData: id, range, reload time, ammunition type.
        /// </summary>
        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
            writer.Write(Range);
            writer.Write(ReloadTime);
            writer.Write(AmmoType);
        }

        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);
            // Characteristics follow the base text data, the same order Save writes.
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
            // Disposes the characteristics before clearing their parent link; the weapon's own
            // parent stays set.
            mCharacteristics.Dispose();
            ((IChild) mCharacteristics).Parent = null;
        }


        public int CompareTo(CastleWeapon theItem)
        {
            if (theItem == null)
            {
                return 1;
            }

            // Compares the private ids of both weapons, length first, so "B" sorts before "AA".
            if (mId.Length > theItem.mId.Length)
            {
                return 1;
            }

            if (mId.Length < theItem.mId.Length)
            {
                return -1;
            }

            return string.Compare(mId, theItem.mId, StringComparison.Ordinal);
        }
    }
}
