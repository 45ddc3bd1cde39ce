/*
 * Item settings for Potion entries, with PotionSettings.txt as their file name. The GameBalance
 * assigned through IChild is kept and exposed as Parent.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class PotionSettings: BaseItemSettings<Potion>, IChild
    {
        private GameBalance mParent;

        public PotionSettings()
        {
            FileName = "PotionSettings.txt";
        }

        /// IChild
        object IChild.Parent
        {
            get { return mParent; }
            // A value that is not a GameBalance leaves the parent null.
            set { mParent = value as GameBalance; }
        }

        public GameBalance Parent
        {
            get { return mParent; }
        }
    }
}
