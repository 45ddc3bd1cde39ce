/*
 * Item catalogue loaded from the file named Items.txt and attached to a GameBalance through
 * IChild. Lookups by id go through an override that treats empty ids and the "NULL" marker as no
 * item before deferring to the base lookup.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class ItemSettings: BaseItemSettings<Item>, IChild
    {
        private GameBalance mGameBalance;

        public const float BuyRatio = 1.25f;
        public const float SellRatio = .5f;

        public ItemSettings()
        {
            FileName = "Items.txt";
        }

        #region IChild impementation

        object IChild.Parent
        {
            get { return mGameBalance; }
            // A parent that is not a GameBalance is stored as null.
            set { mGameBalance = value as GameBalance; }
        }

        #endregion

        public GameBalance GameBalance
        {
            get { return mGameBalance; }
        }



        public override Item Get(string theItemId)
        {
            if (string.IsNullOrEmpty(theItemId))
                return null;

            if (theItemId == "NULL")
                return null;

            return base.Get(theItemId);
        }

        /// <summary>
        /// Linear scan of mItems that compares Id with ==, so the match is ordinal and
        /// case-sensitive.
        /// </summary>
        public bool ContainsSlow(string theId)
        {
            foreach (var item in mItems)
            {
                if (item.Id == theId)
                    return true;
            }

            return false;
        }
    }
}
