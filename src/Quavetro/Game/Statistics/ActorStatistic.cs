/*
 * Keeps one actor's counters, keyed by StatId cast to int, plus per-potion use counts, and reads
 * and writes them as text. ActorStatistics sets FileVersion before Load runs. Below 3, the old
 * layout is parsed by hand: base data, then potions, then a count, then name and value line pairs.
 * Otherwise the base dictionary and the potion list load in turn. Save always writes the newer
 * layout. SetStat and AddStat create a missing entry on demand, while GetStat reports 0 for one.
 */
using System.IO;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;

namespace Quavetro.Game.Statistics
{
    public class ActorStatistic : Dictionary<int, ActorStatisticItem>, IOwnerId<int>, IChild
    {
        /// <summary>
        /// Old-layout files name these members as text parsed with Enum.Parse, so renaming a member
        /// makes old files lose that counter. The int values serve as the dictionary keys.
        /// </summary>
        public enum StatId
        {
            Unknown = -1,

            RaidCount = 0,          // Кол-во проведенных рейдов
            CreaturesKilled,        // Кол-во убитых тварей
            ItemsCrafted,           // Кол-во скрафченных предметов
            ResourcesCollected,     // Кол-во собраных ресурсов
            BossesKilled,           // Кол-во убитых боссов
            PlayersKilled,          // Кол-во убитых игроков

            PotionsBrewed,          // Кол-во сваренных зелий
            TunnelsDigged,

            FoodCooked,
            GoldCollected
        }

        public const int InvalidId = -1;

        private ActorStatistics mParent;
        private int mId = InvalidId;
        private ushort mActorId = ushort.MaxValue;
        private readonly StringIdList<ItemStatistic> mPotions = new StringIdList<ItemStatistic>(true);

        // For read old statistic files
        private uint mFileVersion;

        public ActorStatistic()
            : base(true)
        { }
        
        /// <summary>
        /// The id can only be set through this interface, as ActorStatistics.AddActorStat does
        /// right after creating an instance.
        /// </summary>
        int IOwnerId<int>.Id { get { return mId; } set { mId = value; } }

        object IChild.Parent { get { return mParent; } set { mParent = value as ActorStatistics; } }

        #region Attributes

        public int Id { get { return mId; } }

        public ActorStatistics Parent { get { return mParent; } }

        public ushort ActorId { get { return mActorId; } set { mActorId = value; } }

        public int PotionCount { get { return mPotions.Count; } }

        public uint FileVersion { get { return mFileVersion; } set { mFileVersion = value; } }

        #endregion

        #region Functions

        /// <summary>
        /// The id is read before the base data, mirroring WriteData, and the two orders must stay
        /// in step.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            reader.TryRead(out mId);
            base.ReadData(reader);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
            base.WriteData(writer);
        }

        public override void Load(StreamReader theReader)
        {
            // Versions 0 to 2 use the old layout. FileVersion is a uint that starts at 0, so an
            // instance loaded without a version set is read as old.
            if (mFileVersion < 3)
            {
                ReadData(theReader, ' ');
                mPotions.Load(theReader);

                // Load Items
                int.TryParse(theReader.ReadLine(), out mItemCount);

                for (int i = 0; i < mItemCount; ++i)
                {
                    var itemId = StatId.Unknown;

                    // A line that is not a StatId name, or a missing line, throws here. The catch
                    // then reads and drops the value line that follows, so later name and value
                    // pairs stay aligned.
                    try { itemId = (StatId)System.Enum.Parse(typeof(StatId), theReader.ReadLine()); }
                    catch {
                        theReader.ReadLine();
                        continue;
                    }

                    int itemCount;

                    if (int.TryParse(theReader.ReadLine(), out itemCount))
                        SetStat(itemId, itemCount);
                }
            }
            else
            {
                base.Load(theReader);
                mPotions.Load(theReader);
            }
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);
            mPotions.Save(theWriter);
        }

        protected override int GetUniqueItemId()
        {
            return GetUniqueItemId<ActorStatisticItem>(this);
        }

        protected override int GetInvalidItemId()
        {
            return InvalidId;
        }

        public override void Clear()
        {
            base.Clear();
            mPotions.Clear();
        }

        /// <summary>
        /// Looks up the potion by id and creates and registers an entry on first use. It then
        /// increments that entry's ItemCount, so each call counts one use.
        /// </summary>
        public void UsePostion(string thePotionId)
        {
            ItemStatistic stat = mPotions.Get(thePotionId);

            if (stat == null)
            {
                stat = new ItemStatistic();
                ((IOwnerId<string>)stat).Id = thePotionId;
                mPotions.Add(stat);
            }

            ++stat.ItemCount;
        }

        public int GetStat(StatId Id)
        {
            var stat = Get((int)Id);
            // A missing stat reads as 0 without creating an entry.
            return stat != null ? stat.Value : 0;
        }

        public void SetStat(StatId Id, int value)
        {
            var stat = Get((int)Id);

            if (stat == null)
            {
                stat = new ActorStatisticItem();
                ((IOwnerId<int>)stat).Id = (int)Id;
                Add(stat);
            }

            stat.Value = value;
        }

        /// <summary>
        /// Adds count to the existing value, creating the entry first if it is absent. For example,
        /// two calls with the default count raise the value by 2.
        /// </summary>
        public void AddStat(StatId Id, int count = 1)
        {
            var stat = Get((int)Id);

            if (stat == null)
            {
                stat = new ActorStatisticItem();
                ((IOwnerId<int>)stat).Id = (int)Id;
                Add(stat);
            }

            stat.Value += count;
        }
        #endregion
    }
}
