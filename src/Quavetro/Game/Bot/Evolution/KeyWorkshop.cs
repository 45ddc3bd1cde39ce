/*
 * Keeps a list of workshop entries, each a WorkshopType with a level, on a timeline key, and saves
 * them in two parts. WriteData stores only the entry count alongside the base key data. Save then
 * writes the entries as one extra space-separated block. On loading, ReadData turns the stored
 * count into that many null placeholders, and Load fills them from the extra block.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using Quavetro.Game.Buildings;
using Quavetro.Game.Bot.Evolution;

namespace Quavetro.Game.Bot.Evolution
{
    public class KeyWorkshop : Key
	{
        public class Item
        {
            public WorkshopType type;
            public int level;
        }

        /// <summary>
        /// Not read or written by this class's load and save code.
        /// </summary>
        public bool isShowList;

        public List<Item> mItems = new List<Item>();


        public KeyWorkshop()
            : base()
        {
        }

        public List<Item> Items
        {
            get { return mItems; }
        }
        

        public override Type GetKeyType()
        {
            return Type.Workshop;
        }

        public override void Load(StreamReader theReader)
        {
            // Clearing first matters because ReadItems reads exactly mItems.Count entries, so
            // leftovers from an earlier load would be counted too.
            mItems.Clear();
            base.Load(theReader);

            Engine.Storage.BlockReader block_reader = new Engine.Storage.BlockReader(theReader, ' ');
            // If no block can be read, any placeholders added by ReadData stay null.
            if (block_reader.ReadBlock())
                ReadItems(block_reader);
            block_reader.Dispose();
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);

            // The entries go in a block of their own, after whatever base.Save wrote.
            Engine.Storage.BlockWriter block_writer = new Engine.Storage.BlockWriter(theWriter, ' ');
            WriteItems(block_writer);
            block_writer.WriteBlock();
            block_writer.Dispose();
        }

        public override void ReadData(Engine.Storage.BlockReader reader)
        {
            base.ReadData(reader);

            int count = reader.ReadInt();
            // Placeholders only: the count fixes how many entries ReadItems will later pull from
            // the item block.
            for (int i = 0; i < count; ++i)
                mItems.Add(null);
        }

        public override void WriteData(Engine.Storage.BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(mItems.Count);
        }

        protected void ReadItems(Engine.Storage.BlockReader theReader)
        {
            // Entries are replaced in place and never appended, so the count comes only from the
            // placeholders already in the list. Each entry is an enum followed by an int, in the
            // order WriteItems uses.
            int count = mItems.Count;
            for (int i = 0; i < count; ++i)
            {
                Item item = new Item();
                item.type = theReader.ReadEnum<WorkshopType>();
                item.level = theReader.ReadInt();

                mItems[i] = item;
            }
        }

        protected void WriteItems(Engine.Storage.BlockWriter theWriter)
        {
            foreach (Item item in mItems)
            {
                theWriter.Write(item.type);
                theWriter.Write(item.level);
            }
        }
	}
}
