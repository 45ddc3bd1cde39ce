/*
 * Base type for an evolution timeline key. It holds an integer range whose minimum is the key's
 * time, orders keys by that time, and serializes only the range. Subclasses report their kind
 * through GetKeyType and add their own payload, and BotPlayer switches on that kind to pick a
 * handler.
 */
using System;
using Engine.Common;
using Engine.Storage;
using UnityEngine;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;

namespace Quavetro.Game.Bot.Evolution
{
	public class Key : DataBlock, IComparable<Key>
    {
    	public enum Type : byte
    	{
    		Undefined,
            Castle,
            Inventory,
            Workshop,
            Experience,
            DungeonDigging,
            Flora,
            Support,
            Money,
            WorkshopChest,
            
            Count
    	}

        public string name;
        public bool isShow = false;
        protected RangeI mRange = default(RangeI);

        public RangeI Range { get { return mRange; } set { mRange = value; } }

        public Key() {}

        public int Time { get { return mRange.Min; } }
        public Key.Type KeyType { get { return GetKeyType(); } }

        /// <summary>
        /// Orders keys by start time. Any key compares greater than null, so a null key sorts
        /// first.
        /// </summary>
        int IComparable<Key>.CompareTo(Key theKey)
        {
			if (theKey == null) {
				return 1;
			}

			return mRange.Min.CompareTo(theKey.mRange.Min);
        }

        public virtual Key.Type GetKeyType() {
            return Key.Type.Undefined;
        }

		public virtual void SetRange(RangeI theValue) {
			mRange = theValue;
		}

		/// <summary>
		/// Only the range round-trips here; name and isShow are not written.
		/// </summary>
		public override void WriteData(BlockWriter writer) {
			writer.Write(mRange);
		}

		public override void ReadData(BlockReader reader) {
			reader.TryRead(out mRange);
		}
    }
}
