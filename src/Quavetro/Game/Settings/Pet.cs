/*
 * Holds a pet entry: an id, an effect id and a prefab name, read and written after the base block
 * data in that order. The effect is resolved lazily from the game balance and cached until
 * EffectId changes. The constructor does no setup and Dispose only clears the cached effect. The
 * game balance comes from the Parent property of the PetSettings parent, which is set through
 * IChild.
 */
using System;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class Pet : DataBlock, IChild, IComparable<Pet>, IOwnerId<string>, IGameBalanceHolder, IDisposable
    {
        private PetSettings mParent;
        private string mId = "NULL";
        public string PrefabName = string.Empty;
        public string EffectId = "NULL";
        private Effect mEffect;


        public Pet()
        {
        }

        object IChild.Parent
        {
            set { mParent = value as PetSettings; }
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

        public PetSettings Parent
        {
            get { return mParent; }
        }

        public GameBalance GameBalance
        {
            // Goes through mParent.Parent, so a PetSettings with no parent leaves GameBalance, and
            // with it Effect, null.
            get { return mParent != null ? mParent.Parent : null; }
        }


        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            reader.TryRead(out mId);
            // Stored order is id, effect id, prefab name, and WriteData writes the same order.
            reader.TryRead(out EffectId);
            reader.TryRead(out PrefabName);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(mId);
            writer.Write(EffectId);
            writer.Write(PrefabName);
        }


        public void Dispose()
        {
            mEffect = null;
        }

        private Effect UpdateEffect()
        {
            // Reuses the cache only while its Id still equals EffectId; changing EffectId forces a
            // new lookup.
            if (mEffect != null && mEffect.Id == EffectId)
            {
                return mEffect;
            }

            var aGameBalance = GameBalance;
            // Without a game balance the cache becomes null and the lookup is retried on the next
            // read.
            mEffect = aGameBalance != null ? aGameBalance.Effects.Get(EffectId) : null;

            return mEffect;
        }

        public int CompareTo(Pet theItem)
        {
            if (theItem == null)
            {
                return 1;
            }

            // Length decides first, so "P9" sorts before "P10".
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
