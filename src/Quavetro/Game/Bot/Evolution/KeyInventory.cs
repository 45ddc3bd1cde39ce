/*
 * Evolution key carrying a list of item ids for the bot to equip. ReadData and WriteData handle
 * only the item count, while Load and Save put the ids in a separate space-separated block.
 * ReadItems reads exactly mItemCount ids, so the count must already be read before the ids are.
 */
using System;
using System.Collections.Generic;
using Engine.Common;
using Engine.Storage;
using System.IO;
using UnityEngine;
using Quavetro.Game.Items;

namespace Quavetro.Game.Bot.Evolution
{
    public class KeyInventory : Key
    {
		private int mItemCount = 0;

		public int mSelectedItem = -1;

		private List<ItemPack> mItems = new List<ItemPack>();

		public List<ItemPack> Items { get { return mItems; } }

		public KeyInventory() {}

		public override Key.Type GetKeyType() {
			return Key.Type.Inventory;
		}

		/// <summary>
		/// Clears the list first so a repeated load does not append duplicates; each item comes
		/// back with a quantity of 1.
		/// </summary>
		public override void Load(StreamReader theReader) {
			mItems.Clear();
			base.Load(theReader);
			BlockReader reader = new BlockReader(theReader, ' ');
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
			mItemCount = reader.ReadInt();
		}

		public override void WriteData(BlockWriter writer) {
			base.WriteData(writer);
			writer.Write(mItems.Count);
		}
		
		protected void ReadItems(BlockReader theReader) {
			for (int i=0; i<mItemCount; i++) {
				mItems.Add(new ItemPack(theReader.ReadString(), 1));
			}
		}

		protected void WriteItems(BlockWriter theWriter) {
			foreach (ItemPack item in mItems) {
				theWriter.Write(item.ItemId);
			}			
		}
    }
}
