/*
 * Editor page that lists the game balance recipes and draws each one through the shared GERecipe
 * helpers. When a localization service resolves, list labels also show localized item names.
 */
using Engine;

using Quavetro.Game.Settings;

using Engine.Localization;
using Quavetro.Game.GameEditor;

namespace Quavetro.Game.Utils
{
    public class GERecipes : GESortedList<string, ItemRecipe>
    {
        protected readonly ILocalization mLocalization;

        /// <summary>
        /// Starts at -1. This single index is passed by reference to the ingredient list of every
        /// recipe this page draws.
        /// </summary>
        protected int mIngredientIndex = -1;

        public GERecipes(string name) : base(name)
        {
            mList = Kernel.GameBalance.Recipes;
            mTitle = "Recipes";
            // GetItemName copes with mLocalization being null, so the page works without a
            // registered localization.
            DContainer.TryResolve<ILocalization>(out mLocalization);
        } //GERecipes

        protected override string GetItemName(ItemRecipe theRecipe)
        {
            if (mLocalization == null)
            {
                return base.GetItemName(theRecipe);
            } //if

            // For example, this yields "name 'localized item name'".
            return base.GetItemName(theRecipe) + " '" + mLocalization.Get(Quavetro.Game.Settings.Item.GetItemNameId(theRecipe.Id)) + "'";
        } //GetItemName

        public override void DrawItem(ItemRecipe theRecipe, int theIndex)
        {
            GameEditor.GERecipe.DrawRecipe(this, theRecipe, theIndex, ref mIngredientIndex, mLocalization);
        } //DrawItem
    } //GERecipes
} //namespace Quavetro.Game.Utils
