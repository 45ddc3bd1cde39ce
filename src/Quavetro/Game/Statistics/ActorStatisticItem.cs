/*
 * Holds one statistic value keyed by a StatId and saves and loads it as a data block. The explicit
 * IOwnerId<int> Id exposes the same id as a plain int, casting both ways.
 */
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Statistics
{
    public class ActorStatisticItem : DataBlock, IOwnerId<int>
    {
        protected int mValue;
        protected ActorStatistic.StatId mId = ActorStatistic.StatId.Unknown;

        int IOwnerId<int>.Id { get { return (int)mId; } set { mId = (ActorStatistic.StatId)value; } }

        public ActorStatistic.StatId Id { get { return mId; } }

        public int Value { get { return mValue; } set { mValue = value; } }

        public override void ReadData(BlockReader reader)
        {
            // The id is read before the value, the same order WriteData writes them.
            reader.TryReadEnum(out mId);
            reader.TryRead(out mValue);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
            writer.Write(mValue);
        }
    }
}
