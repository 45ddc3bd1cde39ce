/*
 * A sorted, string-keyed collection of Skill entries, with SkillSettings.txt as the file name. The
 * GameBalance set through IChild is what each skill reaches through its parent for localization.
 */
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage.Collections;

namespace Quavetro.Game.Settings
{
    public class SkillSettings: SortedListSettings<string, Skill>, IChild, IGameBalanceHolder
    {
        private GameBalance mParent;



        public SkillSettings()
        {
            FileName = "SkillSettings.txt";
        }

        /// IChild
        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as GameBalance; }
        }

        public GameBalance Parent
        {
            get { return mParent; }
        }



        public override string GetUniqueItemId()
        {
            // New ids have no padding; for example, 4 gives SKILL_4.
            return GetUniqueItemId<Skill>(this, "SKILL_{0}");
        }

        public override string GetInvalidItemId()
        {
            return Skill.InvalidId;
        }

        public GameBalance GameBalance
        {
            get { return mParent; }
        }
    }
}
