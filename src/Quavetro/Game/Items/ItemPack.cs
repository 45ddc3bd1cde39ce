/*
 * Holds a concrete item id and count, the outcome of a drop roll, with copying and binary
 * read/write. Unlike ItemChance it calls no base block read or write and reads both fields with
 * TryRead.
 */
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Engine.Collections;

using UnityEngine;

namespace Quavetro.Game.Items
{
    public class ItemPack : DataBlock, ICopyable<ItemPack>
    {
        public string ItemId = "NULL";
        /// <summary>
        /// A new pack starts with count 1; TryGetItem overwrites this with 0 before rolling.
        /// </summary>
        public int ItemCount = 1;

        public ItemPack()
        {

        }

        public ItemPack(ItemPack theItemPack)
        {
            Copy(theItemPack);
        }

        public ItemPack(string theItemId, int theItemCount)
        {
            ItemId = theItemId;
            ItemCount = theItemCount;
        }

        public override string ToString()
        {
            return ItemId + " " + ItemCount;
        }

        public override void ReadData(BlockReader reader)
        {
            reader.TryRead(out ItemId);
            reader.TryRead(out ItemCount);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(ItemId);
            writer.Write(ItemCount);
        }

        public ItemPack Copy(ItemPack theOther)
        {
            ItemId = theOther.ItemId ;
            ItemCount = theOther.ItemCount ;
            return this;
        }
    }
}
