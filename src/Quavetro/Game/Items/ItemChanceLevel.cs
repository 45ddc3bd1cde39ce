/*
 * Extends an item chance with a level, where -1 means unassigned, and writes that level after the
 * base fields. On reading, if the level cannot be read the reader's buffer is reverted and Level
 * is left unchanged, which for a new instance is the unassigned default.
 */
using Engine.Storage;
using Engine.Storage.Collections;
using UnityEngine;

namespace Quavetro.Game.Items
{
    public class ItemChanceLevel : ItemChance
    {
        public const int LevelUnassigned = -1;

        public int Level = LevelUnassigned;

        public ItemChanceLevel()
            :base()
        {

        }

        public ItemChanceLevel(ItemChance other)
            :base(other)
        {

        }

        public ItemChanceLevel(ItemChanceLevel theOther)
        {
            Copy(theOther);
            this.Level = theOther.Level;
        }

        public ItemChanceLevel Copy(ItemChanceLevel other)
        {
            ItemId = other.ItemId;
            ItemCount.Copy(other.ItemCount);
            Chance = other.Chance;
            Level = other.Level;
            return this;
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);
            writer.Write(Level);
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            int temp;
            if (reader.TryRead(out temp))
            {
                Level = temp;
            }
            else
            {
                reader.RevertBuffer();
            }
        }

        public int CompareTo(ItemChanceLevel other)
        {
            if (other == null)
            {
                return 1;
            }

            // Orders by ascending level: levels 3 and 5 give -2. A null other counts as smaller,
            // so it sorts first.
            return this.Level - other.Level;
        }

        public string Id
        {
            get { return ItemId; }
            // Assignments to Id are discarded; the id changes only through ItemId.
            set { }
        }
    }
}
