/*
 * Describes a weapon: an id, attack, weapon and ammunition types, a range, an effect id, a postfix
 * text key and a list of characteristics it owns. The parent WeaponSettings, set through IChild,
 * supplies the GameBalance. That balance is used both to localize PostfixId and to look up the
 * effect by EffectId. The effect is cached until EffectId changes. Load and Save handle the weapon
 * fields and then the characteristics in one stream. Expose links the list to the weapon, and
 * Dispose unlinks it and drops the cached effect.
 */
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage;
using System;
using System.IO;

namespace Quavetro.Game.Settings
{
    public class Weapon: DataBlock, IChild, IComparable<Weapon>, IOwnerId<string>, IGameBalanceHolder, IResettable, IDisposable
    {
        private WeaponSettings mParent;
        private string mId = "NULL";

        public string PostfixId = string.Empty;
        public string EffectId = "NULL";
        public AttackType AttackType;
        public WeaponType Type;
        public AmmunitionType AmmunitionType;
        public int Range;

        private readonly CharacteristicList mCharacteristics = new CharacteristicList();
        /// <summary>
        /// Cache for the effect found by EffectId; UpdateEffect rebuilds it when the ids differ.
        /// </summary>
        private Effect mEffect;

        public Weapon()
        {
            Expose();
        }

        #region IChild implementation

        object IChild.Parent
        {
            get { return mParent; }
            // A parent of any other type is stored as null, which makes GameBalance, Prefix and
            // Effect fall back to empty or null.
            set { mParent = value as WeaponSettings; }
        }

        #endregion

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

        public CharacteristicList Charactersitics
        {
            get { return mCharacteristics; }
        }

        public Effect Effect
        {
            // Each read checks the cache against EffectId; see UpdateEffect.
            get { return UpdateEffect(); }
        }



        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        public string Prefix
        {
            get
            {
                // Without a parent, balance or localization, the result is an empty string instead
                // of null.
                var localization = GameBalance != null ? GameBalance.Localization : null;
                return localization != null ? localization.Get(PostfixId) : string.Empty;
            }
        }



        public override void ReadData(BlockReader reader)
        {
            // The order is base data, id, weapon type, attack type, ammunition type, range, effect
            // id, postfix id; WriteData must match it field for field.
            base.ReadData(reader);
            reader.TryRead(out mId);

            reader.TryReadEnum(out Type);
            reader.TryReadEnum(out AttackType);
            reader.TryReadEnum(out AmmunitionType);

            reader.TryRead(out Range);

            reader.TryRead(out EffectId);
            reader.TryRead(out PostfixId);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);
            writer.Write(mId);

            writer.Write(Type);
            writer.Write(AttackType);
            writer.Write(AmmunitionType);

            writer.Write(Range);

            writer.Write(EffectId);
            writer.Write(PostfixId);
        }

        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);
            // The characteristics follow the weapon block in the same stream, in the order Save
            // writes them.
            mCharacteristics.Load(theReader);
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);
            mCharacteristics.Save(theWriter);
        }

        /// IResettable
        public void Expose()
        {
            (mCharacteristics as IChild).Parent = this;
            // Runs after the list has been linked to this weapon.
            mCharacteristics.Expose();
        }

        /// <summary>
        /// Release all managed resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes and unlinks the list and clears the effect cache, so a later Effect read
            // looks the effect up again.
            mCharacteristics.Dispose();
            (mCharacteristics as IChild).Parent = null;

            mEffect = null;
        }



        private Effect UpdateEffect()
        {
            // Reuses the cached effect while its id matches EffectId; changing EffectId causes a
            // fresh lookup on the next read.
            if (mEffect != null && mEffect.Id == EffectId)
                return mEffect;

            var gameBalance = GameBalance;
            // Without a parent or balance the cache becomes null, and the lookup is retried on
            // every read.
            mEffect = gameBalance != null ? gameBalance.Effects.Get(EffectId) : null;

            return mEffect;
        }

        public int CompareTo(Weapon theItem)
        {
            if (theItem == null)
                return 1;

            // Compares id lengths first, so W_9 comes before W_10; only ids of equal length use
            // ordinal text order.
            if (mId.Length > theItem.mId.Length)
                return 1;

            if (mId.Length < theItem.mId.Length)
                return -1;

            return string.Compare(mId, theItem.mId, StringComparison.Ordinal);
        }
    }
}
