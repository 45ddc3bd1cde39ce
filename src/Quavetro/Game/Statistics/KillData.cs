/*
 * Counts kills per creature type and stores the counts as a data block. AddKill increments one
 * counter and KillCount reads it back. WriteData and ReadData save and restore all thirteen
 * counters in a fixed order, with the hedgehog counter last so it can be absent from a stored
 * block. Dispose only sets a flag, and Expose zeroes the counters only when that flag is set.
 * Reset calls them in that order to clear the counts.
 */
using Engine.Storage;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Statistics
{
    public class KillData : DataBlock
    {
        /// <summary>
        /// Set by Dispose and cleared by Expose; it decides whether Expose zeroes the counters, and
        /// it is neither written nor read with the block.
        /// </summary>
        private bool mDisposed;
        private int bearKills;
        private int wolfKills;
        private int boarKills;
        private int bizonKills;
        private int rabbitKills;
        private int chickenKills;
        private int sheepKills;
        private int skeletonKills;
        private int spiderKills;
        private int priestKills;
        private int ratKills;
        private int hedgehogKills;
        private int otherKills;

        public KillData()
        {
        }

        /// <summary>
        /// A type with no case here matches no branch, so every counter stays unchanged.
        /// </summary>
        public void AddKill(CreatureType mob_type)
        {
            switch (mob_type)
            {
                case CreatureType.Bear:
                    bearKills++;
                    break;

                case CreatureType.Wolf:
                    wolfKills++;
                    break;

                case CreatureType.Boar:
                    boarKills++;
                    break;

                case CreatureType.Bizon:
                    bizonKills++;
                    break;

                case CreatureType.Rabbit:
                    rabbitKills++;
                    break;

                case CreatureType.Chicken:
                    chickenKills++;
                    break;

                case CreatureType.Sheep:
                    sheepKills++;
                    break;

                case CreatureType.Skeleton:
                    skeletonKills++;
                    break;

                case CreatureType.Spider:
                    spiderKills++;
                    break;

                case CreatureType.Priest:
                    priestKills++;
                    break;

                case CreatureType.Rat:
                    ratKills++;
                    break;

                case CreatureType.Hedgehog:
                    hedgehogKills++;
                    break;

                case CreatureType.Other:
                    otherKills++;
                    break;
            }
        }

        /// <summary>
        /// Any type without a counter returns 0, which cannot be told apart from a counted type
        /// with no kills.
        /// </summary>
        public int KillCount(CreatureType mob_type)
        {
            switch (mob_type)
            {
                case CreatureType.Bear:
                    return bearKills;

                case CreatureType.Wolf:
                    return wolfKills;

                case CreatureType.Boar:
                    return boarKills;

                case CreatureType.Bizon:
                    return bizonKills;

                case CreatureType.Rabbit:
                    return rabbitKills;

                case CreatureType.Chicken:
                    return chickenKills;

                case CreatureType.Sheep:
                    return sheepKills;

                case CreatureType.Skeleton:
                    return skeletonKills;

                case CreatureType.Spider:
                    return spiderKills;

                case CreatureType.Priest:
                    return priestKills;

                case CreatureType.Rat:
                    return ratKills;

                case CreatureType.Hedgehog:
                    return hedgehogKills;

                case CreatureType.Other:
                    return otherKills;

                default:
                    return 0;
            }
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            // Order must match ReadData exactly; hedgehog goes after other so a reader can treat
            // it as optional.
            writer.Write(bearKills);
            writer.Write(wolfKills);
            writer.Write(boarKills);
            writer.Write(bizonKills);
            writer.Write(rabbitKills);
            writer.Write(chickenKills);
            writer.Write(sheepKills);
            writer.Write(skeletonKills);
            writer.Write(spiderKills);
            writer.Write(priestKills);
            writer.Write(ratKills);
            writer.Write(otherKills);
            writer.Write(hedgehogKills);
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);
            // Values come back in WriteData's order, and the first twelve are read
            // unconditionally.
            bearKills = reader.ReadInt();
            wolfKills = reader.ReadInt();
            boarKills = reader.ReadInt();
            bizonKills = reader.ReadInt();
            rabbitKills = reader.ReadInt();
            chickenKills = reader.ReadInt();
            sheepKills = reader.ReadInt();
            skeletonKills = reader.ReadInt();
            spiderKills = reader.ReadInt();
            priestKills = reader.ReadInt();
            ratKills = reader.ReadInt();
            otherKills = reader.ReadInt();
            // Reaching the end of the block here means it was stored without the hedgehog counter,
            // so hedgehogKills keeps whatever value it held before the read.
            if (!reader.Eob)
                hedgehogKills = reader.ReadInt();
        }

        public void Expose()
        {
            // Returns without clearing unless Dispose has flagged the object, so calling Expose on
            // its own keeps the current counts.
            if (!mDisposed)
                return;
            mDisposed = false;
            bearKills = 0;
            wolfKills = 0;
            boarKills = 0;
            bizonKills = 0;
            rabbitKills = 0;
            chickenKills = 0;
            sheepKills = 0;
            skeletonKills = 0;
            spiderKills = 0;
            priestKills = 0;
            ratKills = 0;
            hedgehogKills = 0;
            otherKills = 0;
        }

        /// <summary>
        /// Only sets the flag; the counters keep their values until Expose runs.
        /// </summary>
        public void Dispose()
        {
            if (mDisposed)
                return;
            mDisposed = true;
        }

        public void Reset()
        {
            // Dispose first guarantees the flag is set, so Expose always clears. For example,
            // after three AddKill(Wolf) calls, Reset makes KillCount(Wolf) return 0 and leaves the
            // object unflagged.
            Dispose();
            Expose();
        }
    }
}
