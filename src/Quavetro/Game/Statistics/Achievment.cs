/*
 * Tracks the progress counter of one achievement, saved as its type and its value.
 */
using Engine.Storage;

using Quavetro.Game.Settings;

namespace Quavetro.Game.Statistics
{
    public class Achievment : DataBlock
    {
        public Achievment() { }
        /// <summary>
        /// Starts a new counter at 0 for the given type.
        /// </summary>
        public Achievment(AchievmentType type) 
        {
            this.type = type;
            value = 0;
        }

        public AchievmentType type;
        public int value;

        private bool mDisposed = false;

        public override void ReadData(BlockReader reader)
        {
            type = reader.ReadEnum<AchievmentType>();
            value = reader.ReadInt();
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(type.ToString());
            writer.Write(value);
        }

        /// <summary>
        /// Clears the counter only if Dispose ran first; otherwise it does nothing. Reset calls the
        /// two in turn, so it always leaves value at 0.
        /// </summary>
        public void Expose()
        {
            if (!mDisposed)
                return;

            mDisposed = false;

            value = 0;
        }

        public void Dispose()
        {
            if (mDisposed)
                return;

            mDisposed = true;   
        }

        public void Reset()
        {
            Dispose();
            Expose();
        }
    }
}
