/*
 * An editor panel for the workshop records in the game balance. Each workshop is drawn as a
 * foldout holding its list of Recipe levels, and each level is edited through the shared recipe
 * drawer.
 */
using Quavetro.Game.Settings;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class GEWorkshops : GESortedList<string, Workshop>
    {
        protected readonly Engine.Localization.ILocalization mLocalization;

        /// <summary>
        /// Both indices start at -1 and are passed by ref, so every workshop drawn shares one value
        /// of each.
        /// </summary>
        protected int mLevelIndex = -1;
        protected int mIngredientsIndex = -1;

        public GEWorkshops(string name) : base(name)
        {
            mList = Kernel.GameBalance.Workshops;
            mTitle = "Workshops";
            Engine.DContainer.TryResolve(out mLocalization);
        }

        protected override string GetItemName(Workshop theItem)
        {
            return string.Format("{0} LevelCount={1}", theItem.Name, theItem.Count);
        }

        public override void DrawItem(Workshop theWorkshop, int theIndex)
        {
            var aFoldout = ShowFoldout(theWorkshop.Name);
            if (aFoldout)
            {
                DrawIList<Recipe, byte>(theWorkshop, ref mLevelIndex, DrawLevel, GetLevelName, "WL" + theIndex);
            }
        }

        /// <summary>
        /// Labels are 1-based, so index 0 shows as "Level 1".
        /// </summary>
        private string GetLevelName(Recipe theRecipe, int theIndex)
        {
            return string.Format("Level {0}", theIndex + 1);
        }

        private void DrawLevel(Recipe theRecipe, int theIndex)
        {
            GameEditor.GERecipe.DrawRecipe(this, theRecipe, 0, ref mIngredientsIndex, mLocalization);
        }
    }
}
