/*
 * Item settings for Sigil entries, with SigilSettings.txt as their file name. The GameBalance
 * assigned through IChild is kept and exposed as both GameBalance and Parent.
 */
using Quavetro.Game.Utils;
using Engine.Common;

namespace Quavetro.Game.Settings
{
    public class SigilSettings: BaseItemSettings<Sigil>, IChild, IGameBalanceHolder
    {
        private GameBalance mParent;



        public SigilSettings()
        {
            FileName = "SigilSettings.txt";
        }

        /// IChild
        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as GameBalance; }
        }

        public GameBalance GameBalance
        {
            get { return mParent; }
        }

        public GameBalance Parent
        {
            get { return mParent; }
        }
    }
}
