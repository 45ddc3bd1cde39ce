/*
 * Dungeon-digging key that adds one floor number to the base key data, written as a single int
 * after the base fields.
 */
using System;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Dungeons;
using UnityEngine;

namespace Quavetro.Game.Bot.Evolution
{
    public class KeyDungeonDigging : Key
    {
		private int mFloor = 0;

		public int Floor { get { return mFloor; } set { mFloor = value; } }

		public KeyDungeonDigging() {}

		public override Key.Type GetKeyType() {
			return Key.Type.DungeonDigging;
		}

		public override void ReadData(BlockReader reader) {
			base.ReadData(reader);
			// Reads the floor after the base fields, in the same order WriteData writes them, so
			// saved data lines up on reload.
			mFloor = reader.ReadInt();
		}

		public override void WriteData(BlockWriter writer) {
			base.WriteData(writer);
			writer.Write(mFloor);
		}
	}
}
