/*
 * Pairs a creature id with an item id for a trap, stored as two strings in that order.
 */
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class TrapCreature: DataBlock
    {
        public string CreatureId = string.Empty;
        public string ItemId = string.Empty;

        public TrapCreature()
        {

        }

        public override void ReadData(BlockReader reader)
        {
            // Reads with ReadString instead of TryRead, and no base data is read or written.
            CreatureId = reader.ReadString();
            ItemId = reader.ReadString();
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(CreatureId);
            writer.Write(ItemId);
        }
    }
}
