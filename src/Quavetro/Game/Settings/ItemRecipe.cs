/*
 * Describes one recipe kept in RecipesSettings. It holds an id, a type, a level, a time and a
 * product count on top of the base Recipe data. The owning collection sets the parent through
 * IChild. The game balance, and through it the produced item, are reached only through that
 * parent. The item lookup is cached and is redone whenever the cached item's id no longer matches
 * the recipe id.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;
using System;

namespace Quavetro.Game.Settings
{
    public class ItemRecipe: Recipe, IComparable<ItemRecipe>, IOwnerId<string>, IChild, IGameBalanceHolder
    {
        private RecipesSettings mParent;

        public const string InvalidId = "NULL";
        private string mId = InvalidId;
        private RecipeType mType;

        public int Level;
        public float Time;
        public int ProductCount = 1;

        private Item mItem;

        public ItemRecipe()
        {
        }

        public ItemRecipe(ItemRecipe etalon)
            : base(etalon)
        {
            // With a null source the fields below keep their defaults: id NULL and product count
            // 1.
            if (etalon == null)
                return;

            mId = etalon.Id;
            mType = etalon.mType;

            Level = etalon.Level;
            Time = etalon.Time;

            ProductCount = etalon.ProductCount;
        }

        /// <summary>
        /// The id can be assigned only through this explicit interface; the public Id property has
        /// no setter.
        /// </summary>
        string IOwnerId<string>.Id
        {
            get { return Id; }
            set { mId = value; }
        }

        object IChild.Parent
        {
            get { return mParent; }
            // A parent of any other type is stored as null, which makes GameBalance and Item null
            // too.
            set { mParent = value as RecipesSettings; }
        }

        public RecipesSettings Parent
        {
            get { return mParent; }
        }

        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        public string Id
        {
            get { return mId; }
        }

        public RecipeType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        public Item Item
        {
            // Each read may trigger a lookup; see UpdateItem.
            get { return UpdateItem(); }
        }

        public override void ReadData(BlockReader reader)
        {
            // The field order must match WriteData: id, type, level, time, product count, then
            // base data.
            reader.TryRead(out mId);
            reader.TryReadEnum(out mType);
            reader.TryRead(out Level);
            reader.TryRead(out Time);
            reader.TryRead(out ProductCount);

            base.ReadData(reader);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
            writer.Write(mType);
            writer.Write(Level);
            writer.Write(Time);
            writer.Write(ProductCount);

            base.WriteData(writer);
        }

        /// IComparable
        public int CompareTo(ItemRecipe theRecipe)
        {
            if (theRecipe == null)
                return 1;

            // The comparison is ordinal, so ID_10 sorts before ID_2 because '1' is less than '2'.
            return string.Compare(Id, theRecipe.Id, StringComparison.Ordinal);
        }

        public Item UpdateItem()
        {
            // Reuses the cached item while its id still equals the recipe id. After the id
            // changes, the next read looks the item up again.
            if (mItem != null && mItem.Id == Id)
                return mItem;

            var gameBalance = GameBalance;
            // Without a parent or balance the cache becomes null, and the next call tries the
            // lookup again.
            mItem = gameBalance != null ? gameBalance.Items.Get(Id) : null;

            return mItem;
        }
    }
}
