/*
 * Holds a potion entry of an id and an effect id, stored after the base block data. Effect
 * resolves EffectId against the game balance, reached through the Parent of the PotionSettings
 * parent set via IChild, and caches the result until EffectId changes. Dispose only drops that
 * cache.
 */
using System;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class Potion : DataBlock, IDisposable, IChild, IComparable<Potion>, IOwnerId<string>, IGameBalanceHolder
    {
        private PotionSettings mParent;

        private string mId = "NULL";
        public string EffectId = "NULL";
        private Effect mEffect;

        public Potion()
        {
        }

        object IChild.Parent
        {
            set { mParent = value as PotionSettings; }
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

        public Effect Effect
        {
            get { return UpdateEffect(); }
        }

        public PotionSettings Parent
        {
            get { return mParent; }
        }

        public GameBalance GameBalance
        {
            // Read through mParent.Parent, so a PotionSettings with no parent leaves GameBalance
            // null.
            get { return mParent != null ? mParent.Parent : null; }
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            reader.TryRead(out mId);
            // Reads id then effect id; WriteData keeps the same order.
            reader.TryRead(out EffectId);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(mId);
            writer.Write(EffectId);
        }

        public void Dispose()
        {
            mEffect = null;
        }

        public int CompareTo(Potion theItem)
        {
            if (theItem == null)
            {
                return 1;
            }

            // Length decides first, so "P9" sorts before "P10"; equal lengths use ordinal order.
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

        private Effect UpdateEffect()
        {
            // Example: after EffectId changes from "A" to "B", a cached effect with Id "A" fails
            // here and a new lookup runs.
            if (mEffect != null && mEffect.Id == EffectId)
            {
                return mEffect;
            }

            var aGameBalance = GameBalance;
            // With no game balance the cache becomes null, so the next Effect read tries again.
            mEffect = aGameBalance != null ? aGameBalance.Effects.Get(EffectId) : null;

            return mEffect;
        }
    }
}
