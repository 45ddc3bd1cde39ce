/*
 * Editor panel for the plants in the game balance, held in a sorted list with string keys.
 * DrawItem edits a plant's own fields and characteristics. Under a Levels foldout, DrawPlantLevels
 * lists the plant's growth levels with Add and Remove buttons, and DrawPlantLevel edits one
 * level's prefabs, times, experience range, modifiers and loot lists. The selected level, loot and
 * modifier indexes are single fields shared by every plant drawn. Foldout keys join the plant and
 * level indexes so each section gets its own key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine;
using Engine.Common;
using Engine.Graphics;
using Engine.Localization;
using Quavetro.Game.Settings;
using Quavetro.Game.Items;
using Quavetro.Game.Utils;

namespace Quavetro.Game.GameEditor
{
    public class GEPlants : GESortedList<string, Plant>
    {
        protected ILocalization mLocalization;
        /// <summary>
        /// Index of the selected level, or -1 for none. It is not tied to one plant, so it is
        /// checked against the bounds of whichever level list is being drawn.
        /// </summary>
        protected int mPlantLevelIndex = -1;
        /// <summary>
        /// Passed by ref to both the normal and the wizen loot lists of every level.
        /// </summary>
        protected int mLootIndex = -1;
        protected int mLevelModificatorIndex = -1;

        protected SpriteContainer mSpriteContainer = new SpriteContainer();

        public GEPlants(string name) : base(name)
        {
            mTitle = "Plants";
            mList = Kernel.GameBalance.Plants;
            // Fills mLocalization from the container; it is only passed on to the loot list
            // drawers.
            DContainer.TryResolve(out mLocalization);
        }

        protected override string GetItemName(Plant thePlant)
        {
            // When the plant has levels, the first level's normal prefab name is appended in green
            // rich text after the id, type and activity period.
            if (thePlant.Levels.Count > 0)
            {
                return string.Format("{0} {1} {2} <color=#0FFF0F>{3}</color>", thePlant.Id, thePlant.PlantType, thePlant.ActivityPeriod, thePlant.Levels[0].NormalPrefabName);
            }
            return string.Format("{0} {1} {2}", thePlant.Id, thePlant.PlantType, thePlant.ActivityPeriod);
        }

        public override void DrawItem(Plant thePlant, int theIndex)
        {
            ((IOwnerId<string>)thePlant).Id = Field("Plant Id", thePlant.Id);
            thePlant.RespawnTime = Field("Respawn time (Hours)", thePlant.RespawnTime);
            thePlant.PlantType = FieldEnum("Type", thePlant.PlantType);
            thePlant.ActivityPeriod = FieldEnum("Activity Period", thePlant.ActivityPeriod);
            thePlant.DroughtResistant = Field("Drought Resistant", thePlant.DroughtResistant);
            thePlant.DesertPlant = Field("Desert plant is appearing at drought", thePlant.DesertPlant);

            // Appending theIndex gives each plant its own characteristics foldout key, e.g.
            // "PlantChar3" for plant 3.
            GEEntity.DrawEntity(this, thePlant, "Characteristics", "PlantChar" + theIndex);

            bool isShow = false;
            Foldout("Levels", "PlantLvl" + theIndex, out isShow);
            if (isShow)
            {
                DrawPlantLevels(thePlant.Levels, theIndex);
            }
        }

        private void DrawPlantLevels(IList<PlantLevel> thePlantLevels, int theIndex)
        {
            GEBeginIndent();
            // Add appends a new level and selects it, so the Remove button below targets the level
            // just added.
            if (GUILayout.Button("Add", GEMain.buttonsSkin.button))
            {
                PlantLevel theLevel = new PlantLevel();
                thePlantLevels.Add(theLevel);
                mPlantLevelIndex = thePlantLevels.IndexOf(theLevel);
            }
            // Remove only appears while the shared index falls inside this plant's list.
            if (mPlantLevelIndex >= 0 && mPlantLevelIndex < thePlantLevels.Count)
            {
                string thePlantLevelName = string.Format("Remove '{0}'", mPlantLevelIndex);
                if (GUILayout.Button(thePlantLevelName, GEMain.buttonsSkin.button))
                {
                    // The index is left as it is. If the last level is removed, for example index
                    // 2 of 3, the index falls out of range and Remove disappears. Otherwise the
                    // index now points to the level that moved into that slot.
                    thePlantLevels.RemoveAt(mPlantLevelIndex);
                }
            }
            GEEndIndent();

            for (int i = 0; i < thePlantLevels.Count; ++i)
            {
                PlantLevel thePlantLevel = thePlantLevels[i];

                ++IndentLevel;

                bool show = false;
                // The selected level is tinted yellow, and the old colour is restored right after
                // its foldout so later controls are not tinted.
                Color oldColor = UnityEngine.GUI.color;
                bool isActive = mPlantLevelIndex == i;
                UnityEngine.GUI.color = isActive ? Color.yellow : oldColor;

                // The key joins plant and level, e.g. "3 1". A true result from Foldout makes this
                // level the selected one.
                if (Foldout(GetPlantLevelName(thePlantLevel, i), theIndex + " " + i, out show))
                {
                    mPlantLevelIndex = i;
                }
                UnityEngine.GUI.color = oldColor;

                if (show)
                {
                    ++IndentLevel;
                    DrawPlantLevel(thePlantLevel, i, theIndex);
                    --IndentLevel;
                }

                --IndentLevel;
            }
        }

        public string GetPlantLevelName(PlantLevel thePlantLevel, int theIndex)
        {
            // Shown as index, normal prefab name and HpMax, e.g. "0 name 50".
            return string.Format("{0} {1} {2}", theIndex, thePlantLevel.NormalPrefabName, thePlantLevel.GetIntValue(CharacteristicType.HpMax));
        }

        private void DrawPlantLevel(PlantLevel plantLevel, int theIndex, int thePlantIndex)
        {
            // Preview texture for the normal prefab, drawn above the level's fields.
            Texture2D theNormalTexture = mSpriteContainer.GetTexture(plantLevel.NormalPrefabName);
            DrawTextureField(theNormalTexture);

            plantLevel.NormalPrefabName = Field("Normal Prefab Name", plantLevel.NormalPrefabName);
            plantLevel.WizenPrefabName = Field("Wizen Prefab Name", plantLevel.WizenPrefabName);
            
            plantLevel.Duration = Field("Grow Time (Hours)", plantLevel.Duration);
            plantLevel.Exp.Min = Field("Min Exp.", plantLevel.Exp.Min);
            plantLevel.Exp.Max = Field("Max Exp.", plantLevel.Exp.Max);

            GERpgCharacteristics.DrawCharacteristcis(this, plantLevel, ref mLevelModificatorIndex, "Modificators", "PLM" + theIndex);
            // The key strings concatenate left to right, e.g. "NL" + 1 + 12 gives "NL112". Both
            // loot lists share mLootIndex.
            GEItemChance.DrawItemChanceList(this, plantLevel.NormalLoots, "Normal Loots", "NL" + theIndex+thePlantIndex, ref mLootIndex, mLocalization, "NLI" + theIndex + thePlantIndex);
            GEItemChance.DrawItemChanceList(this, plantLevel.WizenLoots, "Wizen Loots", "WL" + theIndex + thePlantIndex, ref mLootIndex, mLocalization, "WLI" + theIndex + thePlantIndex);
        }

        public string GetLootName(ItemChance theLoot, int theIndex)
        {
            return string.Format("{0} {1} {2}", theIndex, theLoot.ItemId, theLoot.Chance);
        }

        private void DrawLoot(ItemChance theItemChance, int theIndex)
        {
            // Draws one loot entry through the shared GEItemChance drawer.
            GEItemChance.DrawItemChance(this, theItemChance);
        }
    }
}
