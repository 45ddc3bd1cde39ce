/*
 * Support key holding a list of building items, each a building side and type. Its data record
 * stores only the item count, and ReadData turns that count into null placeholder slots. Save
 * writes each item's side and type as a separate space-delimited block after the base output. Load
 * reads that block after base.Load and fills the slots in order.
 */
using System;
using System.Collections.Generic;
using Engine.Common;
using Engine.Storage;
using System.IO;
using UnityEngine;
using Quavetro.Game.Buildings;

namespace Quavetro.Game.Bot.Evolution
{
    public class KeySupport : Key
    {
        public bool isShowList = false;
        public List<Item> mItems = new List<Item>();
        
		public List<Item> Items { get { return mItems; } }

        public KeySupport() {}

		public override Key.Type GetKeyType() {
			return Key.Type.Support;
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
			for (int i=0; i<count; i++) {
				Item item = new Item();
				// Side is read before type, matching the order WriteItems writes them.
				item.side = theReader.ReadEnum<BuildingSide>();
				item.type = theReader.ReadEnum<BuildingType>();
				mItems[i] = item;
			}
		}

		protected void WriteItems(BlockWriter theWriter) {
			foreach (Item item in mItems) {
				theWriter.Write(item.side);
				theWriter.Write(item.type);
			}			
		}

		public class Item
		{
			public BuildingSide side;
			public BuildingType type;
		}
	}
}
