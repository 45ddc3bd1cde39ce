/*
 * Holds one learned skill as just its id string, which is what gets read and written. The game
 * balance entry it stands for is resolved on demand.
 */
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Actors
{
    public class ActorSkill : DataBlock, IOwnerId<string>, IChild
    {
        string mId = string.Empty;
        ActorSkills mParent;
        Skill mData;

        object IChild.Parent { get { return mParent; } set { mParent = value as ActorSkills; } }
        string IOwnerId<string>.Id { get { return mId; } set { mId = value; } }

        public string Id
        {
            get { return mId; }
        }

        public Skill Data
        {
            get { return UpdateSigil(); }
        }

        public ActorSkills Parent
        {
            get { return mParent; }
        }

        public override void ReadData(BlockReader reader)
        {
            mId = reader.ReadString();
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
        }

        public void Dispose()
        {
            mData = null;
        }

        /// <summary>
        /// Returns the held Skill only if it is set and still has the same id. Otherwise it looks
        /// the id up in Kernel.GameBalance.Skills and returns the result without storing it, or
        /// null when no balance is loaded.
        /// </summary>
        public Skill UpdateSigil()
        {
            if (mData != null && mData.Id == mId)
                return mData;
            var gameBalance = Kernel.GameBalance;
            return gameBalance != null ? gameBalance.Skills.Get(mId) : null;
        }
    }
}
