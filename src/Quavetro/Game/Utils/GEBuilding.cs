/*
 * Edits the game balance building table in an editor window, one building at a time, through the
 * GESortedList base. DrawItem writes back the id, text ids and prefab prefix and hands
 * characteristics to GEEntity. It then draws the levels and products lists, each behind its own
 * foldout. Each level draws its modifiers and, behind a further foldout, its build recipe through
 * GERecipe. The four index fields are shared by every building and passed by ref to the list and
 * characteristic drawers.
 */
using Quavetro.Game.GameEditor;
using Quavetro.Game.Settings;
using Engine;
using Engine.Localization;
using System.Collections.Generic;

namespace Quavetro.Game.Utils
{
    public class GEBuilding : GESortedList<string, Building>
    {
        private BuildingSettings mBuildings;
        /// <summary>
        /// May stay null when TryResolve finds no ILocalization; it is passed on to GERecipe as is.
        /// </summary>
        private readonly ILocalization mLocalization;

        /// <summary>
        /// Starts at -1 and is the same field for every building's product list, since DrawIList
        /// receives it by ref.
        /// </summary>
        private int mProductIndex = -1;

        private int mLevelIndex = -1;

        private int mIngredientIndex = -1;

        private int mAttributeIndex = -1;

        public GEBuilding(string name) : base(name)
        {
            mBuildings = Kernel.GameBalance.Buildings;
            DContainer.TryResolve<ILocalization>(out mLocalization);
            // Points the base list at the shared balance data, so edits change
            // Kernel.GameBalance.Buildings directly.
            mList = mBuildings;
        }

        public override void DrawItem(Building theBuilding, int theIndex)
        {
            ((Engine.Common.IOwnerId<string>)theBuilding).Id = Field("Id", theBuilding.Id);
            theBuilding.NameId = Field("Name Id", theBuilding.NameId);
            theBuilding.DescriptionId = Field("Description Id", theBuilding.DescriptionId);
            theBuilding.PefabNamePrefix = Field("Prefab name prefix", theBuilding.PefabNamePrefix);
            GEEntity.DrawEntity(this, theBuilding, "Characteristics", "Char" + theIndex);

            DrawLevels(theBuilding.Levels, theIndex);
            DrawManufactureProduct(theBuilding.Products, theIndex);
        }

        private void DrawManufactureProduct(IList<BuildingProduct> theProducts, int theIndex)
        {
            bool foldout;

            // Suffixing the building index gives each building its own key, e.g. building 2 uses
            // "BProds2".
            Foldout("Products", "BProds" + theIndex, out foldout);

            if (!foldout)
                return;

            DrawIList<BuildingProduct, byte>(theProducts, ref mProductIndex, DrawProduct, GetProductTitle, "bprd" + theIndex);
        }

        private string GetProductTitle(BuildingProduct theProduct, int theIndex) => string.Format("Source='{0}' Product='{1}'", theProduct.SourceId, theProduct.ProductId);

        private void DrawProduct(BuildingProduct theProduct, int theIndex)
        {
            ItemImageField(theProduct.SourceId);
            theProduct.SourceId = Field("Source ID", theProduct.SourceId);

            ItemImageField(theProduct.ProductId);
            theProduct.ProductId = Field("Product ID", theProduct.ProductId);
        }

        private void DrawLevels(IList<BuildingLevel> theLevels, int theIndex)
        {
            bool foldout;

            Foldout("Levels", "BLvls" + theIndex, out foldout);

            if(!foldout)
                return;

            DrawIList<BuildingLevel, byte>(theLevels, ref mLevelIndex, DrawLevel, GetLevelTitle,"blvl" + theIndex);
        }

        /// <summary>
        /// Shows one-based numbers: the entry at index 0 is titled "Level: 1".
        /// </summary>
        private string GetLevelTitle(BuildingLevel buildingLevel, int i) => "Level: " + (i+1);

        private void DrawLevel(BuildingLevel theBuildingLevel, int theIndex)
        {
            var levelNumber = theIndex + 1;
            theBuildingLevel.KeyDescription = Field("Build Request Id", theBuildingLevel.KeyDescription);
            theBuildingLevel.ProductMax = Field("Product maximum", theBuildingLevel.ProductMax);
            theBuildingLevel.ManufactureDuration = Field("Manufacture duration", theBuildingLevel.ManufactureDuration);
            theBuildingLevel.ManufactureExperience = Field("Manufacture experience", theBuildingLevel.ManufactureExperience);
            GERpgCharacteristics.DrawCharacteristcis(this, theBuildingLevel, ref mAttributeIndex, "Modificators", "bmdfc" + theIndex );

            // The label is one-based like the title, e.g. index 1 gives "Build Recipe 2".
            var foldout = ShowFoldout("Build Recipe " + levelNumber);

            if(foldout)
            {
                // Indents only the recipe; the matching decrement keeps the fields drawn after it
                // at the outer level.
                IndentLevel++;
                GERecipe.DrawRecipe(this, theBuildingLevel.Recipe, theIndex, ref mIngredientIndex, mLocalization);
                IndentLevel--;
            }
        }
    }
}
