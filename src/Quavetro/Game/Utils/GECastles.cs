/*
 * List editor for the castle entries in the game balance's castle list. Each castle shows its
 * entity characteristics and defence threshold, then a foldout of parts. Each part shows its type,
 * characteristics and a foldout of levels. Each level shows material, cost, weapon and ammunition
 * ids, its own characteristics and a recipe foldout. Selection indices are fields rather than
 * locals, so they persist between draws and are shared by all castles and parts.
 */
using Quavetro.Game.GameEditor;
using Quavetro.Game.Settings;
using Engine;
using Engine.Localization;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class GECastles : GEList<Castle>
    {
        private int mIngredientIndex;
        private readonly ILocalization mLocalization;

        /// <summary>
        /// Starts at -1, while mIngredientIndex starts at 0.
        /// </summary>
        private int mCharacteristicIndex = -1;

        private int mPartIndex = -1;

        private int mPartLevelIndex = -1;

        private int mPartModificatorIndex = -1;

        public GECastles(string name) : base(name)
        {
            mList = Kernel.GameBalance.Castles;
            // Localization is optional and is only passed on to the recipe drawer.
            DContainer.TryResolve<ILocalization>(out mLocalization);
        }

        public override void DrawUI()
        {
            base.DrawUI();
        }

        protected override string GetItemName(Castle theItem)
        {
            // Castles are labelled by plain Id, without a localized name.
            return theItem.Id;
        }

        public override void DrawItem(Castle theCastle, int theIndex)
        {
            // The 'Char' plus index id keeps each castle's characteristics section separate.
            GEEntity.DrawEntity(this, theCastle, "Characteristics", "Char" + theIndex);
            theCastle.DefenceThresholdHpRatio = Field("Defence threshold hp ratio", theCastle.DefenceThresholdHpRatio);

            // draw castle parts

            var foldout = false;
            Foldout("Catle Parts", out foldout);

            if(foldout)
            {
                IndentLevel++;
                DrawIList<CastlePart, int>(theCastle.Parts, ref mPartIndex, DrawPart, GetPartName);
                IndentLevel--;
            }
        }

        private string GetPartName(CastlePart thePart, int theIndex)
        {
            return thePart.PartType.ToString();
        }
        
        private void DrawPart(CastlePart thePart, int theIndex)
        {
            thePart.PartType = FieldEnum("Type", thePart.PartType, true);
            GERpgCharacteristics.DrawCharacteristcis(this, thePart, ref mCharacteristicIndex, "Characteristics", "CPart" + theIndex);
            bool foldout;

            // When the Levels foldout call returns true, the part list's selection moves to this
            // part.
            if (Foldout("Levels","L" + theIndex, out foldout))
            {
                mPartIndex = theIndex;
            }

            if (foldout)
            {
                IndentLevel++;
                // Every part shares mPartLevelIndex, so the selected level row carries over
                // between parts.
                DrawIList<CastlePartLevel, int>(thePart.Levels, ref mPartLevelIndex, DrawPartLevel, GetPartLevelName);
                IndentLevel--;
            }
        }

        private string GetPartLevelName(CastlePartLevel thePartLevel, int theIndex)
        {
            // The label is the material name, a space, then the material level.
            return thePartLevel.Material.ToString() + " " + thePartLevel.MaterialLevel.ToString();
        }

        private void DrawPartLevel(CastlePartLevel thePartLevel, int theIndex)
        {
            thePartLevel.Material = FieldEnum("Material", thePartLevel.Material, true);
            thePartLevel.MaterialLevel = Field("Material Level", thePartLevel.MaterialLevel);
            thePartLevel.DescriptionId = Field("key description", thePartLevel.DescriptionId);
            thePartLevel.Cost = Field("Cost", thePartLevel.Cost);
            thePartLevel.WeaponId = Field("Weapon Id", thePartLevel.WeaponId);
            thePartLevel.WeaponAmmmoId1 = Field("Weapon Ammunition1 Id", thePartLevel.WeaponAmmmoId1);
            thePartLevel.WeaponAmmmoId2 = Field("Weapon Ammunition2 Id", thePartLevel.WeaponAmmmoId2);
            GERpgCharacteristics.DrawCharacteristcis(this, thePartLevel.Characteristics, ref mPartModificatorIndex, "Characteristics", "CPartMod" + theIndex);
            bool foldout;

            Foldout("Recipe", out foldout);

            if (foldout)
            {
                IndentLevel++;
                // The recipe is drawn with 0 as its second argument and the shared ingredient
                // index, passing along the optional localization.
                GERecipe.DrawRecipe(this, thePartLevel.Recipe, 0, ref mIngredientIndex, mLocalization);
                IndentLevel--;
            }


        }
    }
}
