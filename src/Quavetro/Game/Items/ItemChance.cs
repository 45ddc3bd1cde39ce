/*
 * Describes one possible drop: an item id, a count range and a percent chance, with binary
 * read/write and copying. TryGetItem rolls the chance and, on success, fills a pack supplied by
 * the caller with the id and a count drawn from the range.
 */
using System;
using Engine.Common;
using Engine.Storage;

using UnityEngine;

namespace Quavetro.Game.Items
{
    public class ItemChance : DataBlock, ICopyable<ItemChance>
    {
        public string ItemId = "NULL";
        public RangeI ItemCount = default(RangeI);
        public int Chance = 100;

        public ItemChance()
        {

        }

        public ItemChance(ItemChance theOther)
        {
            Copy(theOther);
        }

        public override string ToString()
        {
            return ItemId + " " + ItemCount + " " + Chance;
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            // ReadData reads fields back in this same order, id, chance, then count, so the two
            // methods must change together.
            writer.Write(ItemId);
            writer.Write(Chance);
            writer.Write(ItemCount);
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            ItemId = reader.ReadString();
            Chance = reader.ReadInt();
            // The count is read with TryRead, while the id and chance use plain reads.
            reader.TryRead(out ItemCount);
        }

        public ItemChance Copy(ItemChance theOther)
        {
            ItemId = theOther.ItemId;
            ItemCount.Copy(theOther.ItemCount);
            Chance = theOther.Chance;
            return this;
        }

        public bool TryGetItem(ItemPack theItemPack)
        {
            // Сбрасываем
            theItemPack.ItemCount = 0;
            theItemPack.ItemId = "NULL";

            // Пробуем выбросить удачу 
            int rndRoll = UnityEngine.Random.Range(1, 101);
            // Unity's integer Range excludes its upper bound, so the roll is 1 to 100: Chance 100
            // always succeeds, Chance 0 never does, and Chance 30 succeeds on rolls 1 to 30.
            if (rndRoll > Chance)
            {
                // On a miss the pack keeps the reset values, count 0 and id NULL, so callers can
                // rely on it being cleared.
                return false;
            }

        // Если выпала, добавляем
            theItemPack.ItemId = ItemId;
            theItemPack.ItemCount = ItemCount.GetValue();
            return true;
        }
    }
}
