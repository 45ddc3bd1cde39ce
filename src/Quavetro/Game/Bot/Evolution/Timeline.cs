/*
 * Keeps an ordered list of typed keys and finds which keys bracket a given time. Key storage is
 * split across two paths: ReadData/WriteData carry only the key count, while Save/Load write and
 * read each key's type name and contents as text. Load fills the slots that ReadData reserved with
 * null placeholders, so ReadData must run first. CreateKey and GetKeyType map the Key.Type enum to
 * concrete key classes and back. AddKey and Load re-sort the list after changing it, and
 * FindRange's binary search relies on keys being in ascending Time order.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Engine.Storage;

using UnityEngine;

namespace Quavetro.Game.Bot.Evolution
{
    public class Timeline : DataBlock, IEnumerable<Key>
	{ 
		public bool isShow;

		public List<Key> mKeys = new List<Key>();


		public Timeline()
			: base()
		{
		}

		public Key this[int theIndex]
		{
		    get { return mKeys[theIndex]; }
		}

		public int Count
		{
			get { return mKeys.Count; }
		}

        /// <summary>
        /// Null when the timeline is empty, as is LastKey.
        /// </summary>
        public Key FirstKey
        {
            get { return mKeys.Count > 0 ? mKeys[0] : null; }
        }

        public Key LastKey
        {
            get { return mKeys.Count > 0 ? mKeys[mKeys.Count - 1] : null; }
        }
		

        IEnumerator<Key> IEnumerable<Key>.GetEnumerator()
		{
			return mKeys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mKeys.GetEnumerator();
		}


        /// <summary>
        /// The loop runs only over entries already in mKeys, so the list must already be sized, as
        /// ReadData does with null placeholders.
        /// </summary>
        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);

            int count = mKeys.Count;
            for (int i = 0; i < count; ++i)
            {
                string s = theReader.ReadLine();
                // An empty or missing line ends loading early, and any slots not yet reached keep
                // their placeholder values.
                if (string.IsNullOrEmpty(s))
                    break;

                // The line holds the enum name written by Save; Enum.Parse throws if the text
                // names no Key.Type member.
                Key.Type key_type = (Key.Type)Enum.Parse(typeof(Key.Type), s);
                Key key = CreateKey(key_type);
                mKeys[i] = key;
                key.Load(theReader);
            }

            mKeys.Sort();
        }

		public override void Save(StreamWriter theWriter)
		{
            base.Save(theWriter);

            // Each key is written as its type name on one line, followed by its own data, which is
            // the layout Load reads back.
            foreach (Key key in mKeys)
            {
                theWriter.WriteLine(key.KeyType);
            
                key.Save(theWriter);
            }
		}

        /// <summary>
        /// Only the count is written here; the key contents travel through Save.
        /// </summary>
        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mKeys.Count);
        }

        public override void ReadData(BlockReader reader)
        {
            mKeys.Clear();
            int count = reader.ReadInt();
            for (int i = 0; i < count; ++i)
            {
                mKeys.Add(null);
            }
        }

        /// <summary>
        /// Any type without a case, Key.Type.Undefined included, yields a plain Key.
        /// </summary>
        public Key CreateKey(Key.Type theType)
        {
            switch (theType)
            {
                case Key.Type.Castle:
                    return new KeyCastle();
                case Key.Type.Inventory:
                    return new KeyInventory();
                case Key.Type.Experience:
                    return new KeyExperience();
                case Key.Type.Support:
                    return new KeySupport();
                case Key.Type.Workshop:
                    return new KeyWorkshop();
                case Key.Type.DungeonDigging:
                    return new KeyDungeonDigging();
                case Key.Type.Flora:
                    return new KeyFlora();
                case Key.Type.Money:
                    return new KeyMoney();
                case Key.Type.WorkshopChest:
                    return new KeyWorkshopChest();
            }

            return new Key();
        }

        /// <summary>
        /// Reverse of CreateKey; a class not listed here maps to Key.Type.Undefined.
        /// </summary>
        public Key.Type GetKeyType(Type theKeyType)
        {
            if (theKeyType == typeof(KeyCastle))
                return Key.Type.Castle;
            else if (theKeyType == typeof(KeyInventory))
                return Key.Type.Inventory;
            else if (theKeyType == typeof(KeyExperience))
                return Key.Type.Experience;
            else if (theKeyType == typeof(KeySupport))
                return Key.Type.Support;
            else if (theKeyType == typeof(KeyWorkshop))
                return Key.Type.Workshop;
            else if (theKeyType == typeof(KeyWorkshopChest))
                return Key.Type.WorkshopChest;
            else if (theKeyType == typeof(KeyDungeonDigging))
                return Key.Type.DungeonDigging;
            else if (theKeyType == typeof(KeyFlora))
                return Key.Type.Flora;
            else if (theKeyType == typeof(KeyMoney))
                return Key.Type.Money;
            return Key.Type.Undefined;
        }

        public Key AddKey(Engine.Common.RangeI theRange, Key.Type theType)
        {
            Key key = CreateKey(theType);
            key.SetRange(theRange);

            mKeys.Add(key);
            mKeys.Sort();
            return key;
        }

        /// <summary>
        /// For a TKey with no mapping in GetKeyType, a plain Key is created and added, and the `as`
        /// cast then returns null.
        /// </summary>
        public TKey AddKey<TKey>(Engine.Common.RangeI theRange) where TKey : Key
        {
            return AddKey(theRange, GetKeyType(typeof(TKey))) as TKey;
        }

        /// <summary>
        /// Sets the indices of the nearest keys at or below (under) and at or above (upper)
        /// theTime, using -1 for a side with no key. It returns false only when the timeline is
        /// empty.
        /// </summary>
        public bool FindRange(int theTime, out int theUnderIndex, out int theUpperIndex)
        {
            theUnderIndex = -1;
            theUpperIndex = -1;
            if (Count <= 0)
            {
                return false;
            }

            Key key = FirstKey;
            int first = key.Time;
            // Before the first key only upper is set (0); after the last key only under is set
            // (Count - 1).
            if (theTime < first)
            {
                theUpperIndex = 0;
                return true;
            }
            else if (theTime == first)
            {
                theUpperIndex = 0;
                theUnderIndex = 0;
                return true;
            }

            key = LastKey;
            int last = key.Time;
            if (theTime > last)
            {
                theUnderIndex = Count - 1;
                return true;
            }
            else if (theTime == last)
            {
                theUpperIndex = Count - 1;
                theUnderIndex = Count - 1;
                return true;
            }

            // Example with key times [0,10,20,30] and theTime 15: under=0 and upper=3; index 1 (10
            // < 15) moves under to 1; index 2 (20 > 15) moves upper to 2; the gap is now 1, so the
            // result is 1 and 2.
            theUnderIndex = 0;
            theUpperIndex = Count - 1;

            // The loop keeps the key at under before theTime and the key at upper after it until
            // the two indices are adjacent.
            while ((theUpperIndex - theUnderIndex) > 1)
            {
                int index = theUnderIndex + ((theUpperIndex - theUnderIndex) >> 1);

                key = mKeys[index];
                int time = key.Time;
                if (theTime == time)
                {
                    theUpperIndex = index;
                    theUnderIndex = index;
                    return true;
                }
                else if (theTime < time)
                {
                    theUpperIndex = index;
                }
                else
                {
                    theUnderIndex = index;
                }
            }

            return true;
        }

        public int GetKeyIndex(Key key)
        {
            return mKeys.IndexOf(key);
        }
    }
}
