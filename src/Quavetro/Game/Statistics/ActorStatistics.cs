/*
 * Holds every ActorStatistic, keyed by an int id, under a StatisticManager parent, and hands out
 * free ids when creating new entries. Before each item loads, the collection copies its
 * FileVersion into it. StatisticManager sets that FileVersion from the loaded file, so each item
 * can choose its text layout.
 */
using System.IO;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Statistics
{
    public class ActorStatistics : Engine.Storage.Collections.Dictionary<int, ActorStatistic>, IChild
    {
        private StatisticManager mParent;

        public uint FileVersion;

        public ActorStatistics()
            : base(false)
        { }

        object IChild.Parent { get { return mParent; } set { mParent = value as StatisticManager; } }
        
        public StatisticManager Parent { get { return mParent; } }

        /// <summary>
        /// Both return null until a StatisticManager parent has been assigned.
        /// </summary>
        public IGameSession GameSession { get { return mParent != null ? mParent.GameSession : null; } }
        public GameBalance GameBalance { get { return mParent != null ? mParent.GameBalance : null; } }

        /// <summary>
        /// Probes upward from Count, wrapping past int.MaxValue back to 0, and returns the first
        /// unused id. For example, with ids {0,1,3}, Count is 3, which is taken, so 4 is returned.
        /// If no probe finds a free id, InvalidId is returned.
        /// </summary>
        protected override int GetUniqueItemId()
        {
            for (int i=0; i<int.MaxValue; i++)
            {
                long freeId = Count + i;

                while (freeId >= int.MaxValue)
                    freeId -= int.MaxValue;

                if (!Contains((int)freeId))
                    return (int)freeId;
            }

            return ActorStatistic.InvalidId;
        }

        protected override int GetInvalidItemId()
        {
            return ActorStatistic.InvalidId;
        }

        protected override void BeforeLoadItem(ActorStatistic theItem)
        {
            theItem.FileVersion = FileVersion;
            base.BeforeLoadItem(theItem);
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);
        }

        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);
        }


        public void UpdateData()
        {
        }

        /// <summary>
        /// Passing InvalidId asks for a generated id. An explicit id that is already taken returns
        /// null instead of replacing the existing entry.
        /// </summary>
        public ActorStatistic AddActorStat(int theActorStatId = ActorStatistic.InvalidId)
        {
            if (theActorStatId == ActorStatistic.InvalidId)
                theActorStatId = GetUniqueItemId();
            else if (Contains(theActorStatId))
                return null;

            var item = new ActorStatistic();
            ((IOwnerId<int>)item).Id = theActorStatId;

            Add(item);
            return item;
        }
    }
}
