/*
 * Holds one ammunition entry of the game balance: an id, an ammunition type, an effect id and a
 * characteristic list, stored in two ways. ReadData and WriteData carry the id, type and effect id
 * through the block reader and writer. Load and Save pass the text stream first to the base class
 * and then to the characteristics. The parent, set through IChild, is the only route to the game
 * balance, so Effect and Localization stay null until an AmmunitionSettings parent is attached;
 * the resolved effect is cached until EffectId changes.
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
    public class Ammunition : DataBlock, IChild, IComparable<Ammunition>, IOwnerId<string>, IGameBalanceHolder, IResettable, IDisposable
    {
        /// <summary>
        /// Set only through IChild.Parent; a value that is not an AmmunitionSettings becomes null
        /// through the as cast, which cuts off every balance lookup.
        /// </summary>
        private AmmunitionSettings mParent;

        public AmmunitionType Type;
        /// <summary>
        /// Cache behind Effect, reused only while its Id still equals EffectId.
        /// </summary>
        private Effect mEffect;

        private string mId = "NULL";
        private readonly CharacteristicList mCharacteristics = new CharacteristicList();
        public string EffectId = "NULL";


        public Ammunition()
        {
            // Makes this entry the parent of its characteristic list at construction, so every new
            // instance starts linked.
            Expose();
        }

        object IChild.Parent
        {
            set { mParent = value as AmmunitionSettings; }
            get { return mParent; }
        }


        /// <summary>
        /// The id can be written only through the IOwnerId interface; the public Id below is
        /// read-only.
        /// </summary>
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


        public Effect Effect
        {
            // Each read goes through UpdateEffect, which may replace the cached effect.
            get { return UpdateEffect(); }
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
            base.ReadData(reader);

            reader.TryRead(out mId);
            reader.TryReadEnum(out Type);
            // EffectId is optional in the block: at end of block it keeps its current value,
            // "NULL" on a fresh instance, so blocks holding only id and type still read.
            if (!reader.Eob)
            {
                reader.TryRead(out EffectId);
            }
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(Id);
            writer.Write(Type);
            // EffectId is written unconditionally, so written blocks always carry all three
            // fields.
            writer.Write(EffectId);
        }

        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);
            // Characteristics follow the base data in the text stream, so Save must keep the same
            // order.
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
            // Disposes the characteristics before clearing their parent link; the entry's own
            // parent stays set.
            mCharacteristics.Dispose();
            ((IChild) mCharacteristics).Parent = null;
            mEffect = null;
        }


        private Effect UpdateEffect()
        {
            // Example: after EffectId changes from "A" to "B", a cached effect with Id "A" fails
            // this check and the lookup runs again.
            if (mEffect != null && mEffect.Id == EffectId)
            {
                return mEffect;
            }

            var aGameBalance = GameBalance;
            // Without a game balance the cache becomes null, so the next read tries the lookup
            // again.
            mEffect = aGameBalance != null ? aGameBalance.Effects.Get(EffectId) : null;

            return mEffect;
        }

        public int CompareTo(Ammunition theOther)
        {
            if (theOther == null)
            {
                return 1;
            }

            // Ordinal by Id alone, with no length step, so "10" sorts before "9".
            return string.Compare(Id, theOther.Id, StringComparison.Ordinal);
        }
    }
}
