/*
 * Item settings for Pet entries, with PetSettings.txt as their file name. The parent GameBalance
 * is assigned through IChild. It is exposed as Parent and, through the explicit interface, as the
 * game balance.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Utils;
using Engine.Common;

namespace Quavetro.Game.Settings
{
    public class PetSettings: BaseItemSettings<Pet>, IChild, IGameBalanceHolder
    {
        private GameBalance mParent;

        public PetSettings()
        {
            FileName = "PetSettings.txt";
        }

        /// IChild
        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as GameBalance; }
        }

        GameBalance IGameBalanceHolder.GameBalance
        {
            get { return mParent; }
        }

        public GameBalance Parent
        {
            get { return mParent; }
        }
    }
}
