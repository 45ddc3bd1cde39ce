/*
 * Holds a bot's tunable data and stores it. This covers timing ranges for respawn, attack, repair,
 * collecting, chest items and castle upgrade, plus a list of ItemChance entries and an evolution
 * timeline. WriteData and ReadData handle the ranges and items in one fixed order. ReadData checks
 * for end of block before the chest block and before the castle upgrade period, so shorter blocks
 * still load and the missing fields keep their current values. The timeline is stored only through
 * Load and Save, after the base data.
 */
using System.Collections.Generic;
using System.IO;

using Engine.Common;
using Engine.Storage;

using Quavetro.Game.Bot.Evolution;
using Quavetro.Game.Items;

namespace Quavetro.Game.Bot
{
    public class BotMind : DataBlock
    {
        public string name;
        public bool isShow;
        public int SelectedItem = -1;
        
        protected RangeI mRespawnDuration = new RangeI(10, 5u);
        protected RangeI mAttackPeriod = new RangeI(200, 10u);
        protected RangeI mRepairPeriod = new RangeI(200, 10u);
        protected RangeI mCollectingPeriod = new RangeI(200, 10u);
        protected RangeI mChestItemsPeriod = new RangeI(20, 28);
        protected List<ItemChance> mChestItems = new List<ItemChance>();

        protected RangeI mCastleUpgradePeriod = new RangeI(20, 28);

        /// <summary>
        /// Not part of WriteData or ReadData; it is stored only through Load and Save.
        /// </summary>
        protected Timeline mEvolutionTimeline = new Timeline();

        public RangeI RespawnDuration { get { return mRespawnDuration; } set { mRespawnDuration = value; } }
        public RangeI AttackPeriod { get { return mAttackPeriod; } set { mAttackPeriod = value; } }
        public RangeI RepairPeriod { get { return mRepairPeriod; } set { mRepairPeriod = value; } }
        public RangeI CollectingPeriod { get { return mCollectingPeriod; } set { mCollectingPeriod = value; } }
        public RangeI ChestItemsPeriod { get { return mChestItemsPeriod; } set { mChestItemsPeriod = value; } }
        public List<ItemChance> ChestItems { get { return mChestItems; } }
        public RangeI CastleUpgradePeriod { get { return mCastleUpgradePeriod; } set { mCastleUpgradePeriod = value; } }

        public Timeline EvolutionTimeline { get { return mEvolutionTimeline; } set { mEvolutionTimeline = value; } }

        /// <summary>
        /// The timeline is read right after the base data, matching the order Save writes them in.
        /// </summary>
        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);
            mEvolutionTimeline.Load(theReader);
        }
        public override void Save(StreamWriter theWriter) 
        {
            base.Save(theWriter);
            mEvolutionTimeline.Save(theWriter);
        }

        public override void WriteData(BlockWriter writer)
        {
            // The order here must match ReadData exactly. The item count comes before the items so
            // the reader knows how many to read.
            writer.Write(mRespawnDuration);
            writer.Write(mAttackPeriod);
            writer.Write(mRepairPeriod);
            writer.Write(mCollectingPeriod);
            writer.Write(mChestItemsPeriod);
            writer.Write<int>(mChestItems.Count);
            foreach (var lChestItems in mChestItems) {
                lChestItems.WriteData(writer);
            }
            writer.Write(mCastleUpgradePeriod);
        }

        public override void ReadData(BlockReader reader)
        {
            reader.TryRead(out mRespawnDuration);
            reader.TryRead(out mAttackPeriod);
            reader.TryRead(out mRepairPeriod);
            reader.TryRead(out mCollectingPeriod);
            
            // With a block that holds only the first four ranges, this is skipped and the chest
            // period and items keep their current values.
            if (!reader.Eob) {
                reader.TryRead(out mChestItemsPeriod);
                var lItemsCount = reader.ReadInt();
                // Clearing stops items from piling up when data is read more than once; a count of
                // zero leaves the list empty.
                mChestItems.Clear();
                for (int i = 0; i < lItemsCount; i++) {
                    var lItemChance = new ItemChance();
                    lItemChance.ReadData(reader);
                    mChestItems.Add(lItemChance);
                }
            }

            // Read only if data remains after the chest block; otherwise the castle upgrade period
            // keeps its default.
            if (!reader.Eob) {
                reader.TryRead(out mCastleUpgradePeriod);
            }
        }
    }
}
