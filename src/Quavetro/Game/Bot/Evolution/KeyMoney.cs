/*
 * Evolution key holding an integer money range; when the key fires, BotPlayer adds
 * Money.GetValue() to its money. The range is written after the base key range and read back in
 * the same order.
 */
using System;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using UnityEngine;


namespace Quavetro.Game.Bot.Evolution
{
    public class KeyMoney : Key
    {
        public bool isShowList = false;
        public RangeI mMoney = default(RangeI);
        public RangeI Money { get { return mMoney; } set { mMoney = value; } }

        public KeyMoney() {}
		
		public override Key.Type GetKeyType() {
			return Key.Type.Money;
		}

		public override void ReadData(BlockReader reader) {
			base.ReadData(reader);
			reader.TryRead(out mMoney);
		}

		public override void WriteData(BlockWriter writer) {
			base.WriteData(writer);
			writer.Write(mMoney);
		}
    }
}
