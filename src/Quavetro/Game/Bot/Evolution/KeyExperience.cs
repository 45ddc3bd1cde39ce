/*
 * Experience key holding a list of skill items, each a skill type and an int value. Its data
 * record stores only the item count, and ReadData turns that count into null placeholder slots.
 * Save writes the items themselves as a separate space-delimited block after the base output. Load
 * reads that block after base.Load and fills the slots in order.
 */
using System;
using System.Collections.Generic;
using Engine.Common;
using Engine.Storage;
using System.IO;
using UnityEngine;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Bot.Evolution
{
    public class KeyExperience : Key
    {
        public bool isShowList = false;
        public List<Item> mItems = new List<Item>();
        public int mSelectedItem = -1;

		public List<Item> Items { get { return mItems; } }

        public KeyExperience() {}

		public override Key.Type GetKeyType() {
			return Key.Type.Experience;
		}

		public override void Load(StreamReader theReader) {
			// Clearing before base.Load keeps the slots added by ReadData from stacking onto items
			// from an earlier load.
			mItems.Clear();
			base.Load(theReader);
			BlockReader reader = new BlockReader(theReader, ' ');
			// If no item block follows, the slots filled by ReadData stay null.
			if (reader.ReadBlock()) {
				ReadItems(reader);
			}
            reader.Dispose();
		}

		public override void Save(StreamWriter theWriter) {
			base.Save(theWriter);
			BlockWriter writer = new BlockWriter(theWriter, ' ');
			WriteItems(writer);
			writer.WriteBlock();
            writer.Dispose();
		}

		public override void ReadData(BlockReader reader) {
			base.ReadData(reader);
			
			int count = reader.ReadInt();
			// Each slot is null until ReadItems replaces it, so a count of 3 yields three null
			// entries.
			for (int i=0; i<count; i++) {
				mItems.Add(null);
			}
		}

		public override void WriteData(BlockWriter writer) {
			base.WriteData(writer);
			writer.Write(mItems.Count);
		}

		protected void ReadItems(BlockReader theReader) {
			int count = mItems.Count;
			// Uses the slot count from ReadData, so the block is read as exactly that many type
			// and value pairs.
			for (int i=0; i<count; i++) {
				Item item = new Item();
				theReader.TryReadEnum(out item.type);
				theReader.TryRead(out item.value);
				mItems[i] = item;
			}
		}

		protected void WriteItems(BlockWriter theWriter) {
			foreach (Item item in mItems) {
				theWriter.Write(item.type);
				theWriter.Write(item.value);
			}			
		}

		public class Item
		{
			public SkillType type;
			public int value;
		}
    }
}
