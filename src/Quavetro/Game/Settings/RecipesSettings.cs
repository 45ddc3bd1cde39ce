/*
 * A sorted, string-keyed collection of ItemRecipe entries. Its GameBalance, set through IChild, is
 * what each recipe uses to find its item.
 */
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage.Collections;

namespace Quavetro.Game.Settings
{
    public class RecipesSettings: SortedListSettings<string, ItemRecipe>, IChild
    {
        private GameBalance mGameBalance;

        public RecipesSettings()
        {
            FileName = "RescipesSettings.txt";
        }

        /// IChild
        object IChild.Parent
        {
            get { return mGameBalance; }
            set { mGameBalance = value as GameBalance; }
        }

        public GameBalance GameBalance
        {
            get { return mGameBalance; }
        }



        public override ItemRecipe Get(string theItemId)
        {
            // Null, empty and the NULL invalid id all return null without reaching the base
            // lookup.
            if (string.IsNullOrEmpty(theItemId))
                return null;

            if (theItemId == "NULL")
                return null;

            return base.Get(theItemId);
        }

        public override string GetUniqueItemId()
        {
            // New ids have no padding; for example, 5 gives ID_5.
            return GetUniqueItemId<ItemRecipe>(this, "ID_{0}");
        }

        public override string GetInvalidItemId()
        {
            return ItemRecipe.InvalidId;
        }
    }
}
