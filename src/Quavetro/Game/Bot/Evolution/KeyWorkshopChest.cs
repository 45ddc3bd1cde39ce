/*
 * Carries a list of ItemChance entries on a timeline key, stored inline with the base key data as
 * a count followed by each entry's own data. Load and Save only pass through to the base, so this
 * serialization happens in ReadData and WriteData.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Quavetro.Game.Items;

namespace Quavetro.Game.Bot.Evolution
{
    public class KeyWorkshopChest : Key
    {
        /// <summary>
        /// Starts at -1 and is not part of the saved data.
        /// </summary>
        public int mSelectedItem = -1;
        
        private List<ItemChance> mItems = new List<ItemChance>();


        public KeyWorkshopChest()
	        : base()
        {
        }

        public List<ItemChance> Items
        {
            get { return mItems; }
        }
        

        public override Type GetKeyType()
        {
            return Type.WorkshopChest;
        }

        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);
        }

        public override void ReadData(Engine.Storage.BlockReader reader)
        {
            base.ReadData(reader);

            int count = reader.ReadInt();
            // Cleared before reading, so calling it again replaces the list instead of growing it.
            mItems.Clear();
            for (int i = 0; i < count; ++i)
            {
                ItemChance item_chance = new ItemChance();
                item_chance.ReadData(reader);
                mItems.Add(item_chance);
            }
        }

        public override void WriteData(Engine.Storage.BlockWriter writer)
        {
            base.WriteData(writer);

            // The count goes first because ReadData needs it to know how many ItemChance records
            // follow.
            writer.Write(mItems.Count);
            foreach (ItemChance ic in mItems)
            {
                ic.WriteData(writer);
            }
        }
    }
}
