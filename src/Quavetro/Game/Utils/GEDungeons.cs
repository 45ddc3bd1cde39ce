/*
 * Provides the editor panel for dungeon balance data, a ushort-keyed list whose rows are the
 * dungeons in Kernel.GameBalance.Dungeons. DrawUI shows the block settings and earthquake period
 * that all dungeons share, then the base list, which calls DrawItem for each dungeon. DrawItem
 * branches on dungeon type into ore distribution or chest loot, then shows crack chances and cave
 * ids. Ores and their loot go through DrawIList with delegates back into this class, and their
 * selection indices live in fields so they carry over between redraws.
 */
using UnityEngine;
using Engine;
using Quavetro.Game.Base;
using Quavetro.Game.Dungeons;
using Quavetro.Game.GameEditor;
using Quavetro.Game.Items;
using Quavetro.Game.Settings;
using System.Collections.Generic;
using Engine.Localization;

namespace Quavetro.Game.Utils
{
    public class GEDungeons : GESortedList<ushort, Quavetro.Game.Settings.Dungeon> // : GEList<Game.Settings.Dungeon>
    {
        /// <summary>
        /// Localization is optional: if TryResolve finds none, mLocalization stays null and
        /// GetItemName falls back to the base label. mList is set to the same DungeonSettings
        /// object that Load and Save persist, so edits made through the list end up in the saved
        /// data.
        /// </summary>
        public GEDungeons(string name)
            : base(name)
        {
                Engine.DContainer.TryResolve<ILocalization>(out mLocalization);

            mDungeonSettings = Kernel.GameBalance.Dungeons;
            mList = mDungeonSettings;
            mTitle = "Dungeons";
        }

        /// <summary>
        /// With localization the label becomes the base label, then the location in brackets, then
        /// the localized land name in single quotes.
        /// </summary>
        protected override string GetItemName(Quavetro.Game.Settings.Dungeon theDungeon)
        {
            if (mLocalization == null) {
                return base.GetItemName(theDungeon);
            }
            return base.GetItemName(theDungeon) + "  [" + theDungeon.Location + "]  '" + mLocalization.Get(Base.Lands.GetTextId(theDungeon.Land)) + "'";
        }

        /// <summary>
        /// Block settings apply to every dungeon, so they sit in a foldout above the per-dungeon
        /// list. The indent is raised only while that foldout is open and restored before the
        /// earthquake field.
        /// </summary>
        public override void DrawUI()
        {
            if (ShowFoldout("Block settings"))
            {
                IndentLevel++;
                DrawBlockSettings();
                IndentLevel--;
            }
            GUILayout.Space(25);
            mDungeonSettings.EarthQuakePeriod = (int)Field("Earthquake Period", mDungeonSettings.EarthQuakePeriod);
            base.DrawUI();
        }

        /// <summary>
        /// theIndex is used only to build the ore foldout keys, so each dungeon has its own open
        /// state. The diggable variable is reused just to hold each foldout's open state.
        /// </summary>
        public override void DrawItem(Quavetro.Game.Settings.Dungeon theDungeon, int theIndex)
        {
            theDungeon.Type = (Quavetro.Game.Dungeons.Dungeon.Type)this.FieldEnum<Quavetro.Game.Dungeons.Dungeon.Type>("Type", theDungeon.Type, true);
            theDungeon.Width.Max = Field("max width", theDungeon.Width.Max);
            theDungeon.Width.Min = Field("min Width", theDungeon.Width.Min);
            theDungeon.Height.Max = Field("max Height", theDungeon.Height.Max);
            theDungeon.Height.Min = Field("min Height", theDungeon.Height.Min);
            theDungeon.countBurns = Field("countBurns", theDungeon.countBurns);
            theDungeon.lenghtBurn = Field("lenghtBurn", theDungeon.lenghtBurn);
            theDungeon.offsetX = Field("offsetX", theDungeon.offsetX);
            theDungeon.offsetY = Field("offsetY", theDungeon.offsetY);
            theDungeon.MinRockHp = Field("Min rock tile Hp", theDungeon.MinRockHp);
            theDungeon.MaxRockHp = Field("Max rock tile Hp", theDungeon.MaxRockHp);
            theDungeon.FloorDamageStart = Field("Level start damage (Hp)", theDungeon.FloorDamageStart);
            theDungeon.FloorDamageDelta = Field("Level speed damage (Hp/Floor)", theDungeon.FloorDamageDelta);
            theDungeon.UniqueCaveId = Field("Unique Cave Id", theDungeon.UniqueCaveId);

            theDungeon.ChestCount = Field("count chests", theDungeon.ChestCount);
            theDungeon.FireflyCount = Field("Firefly swarm count", theDungeon.FireflyCount);

            bool diggable = false;
            // Only Dig dungeons have dig experience and ore veins; every other type gets the chest
            // loot editor instead.
            if (theDungeon.Type == Quavetro.Game.Dungeons.Dungeon.Type.Dig)
            {
                theDungeon.digExp.Min = Field("min dig exp", theDungeon.digExp.Min);
                theDungeon.digExp.Max = Field("max dig exp", theDungeon.digExp.Max);
                theDungeon.expRatioDepth = Field("exp ratio depth", theDungeon.expRatioDepth);
                DrawOreDistribution(theDungeon.OreDistribution, theIndex);
            }
            else
            {  //это сундуки
                DrawChestsDistribution(theDungeon);
            }      


            diggable = ShowFoldout("Cracks Settings");
            if (diggable)
            {
                IndentLevel++;

                theDungeon.countCracks = Field("count Cracks", theDungeon.countCracks);


                // chancesFirst, chancesSecond and chancesThird are each read at indices 0 to 2, so
                // each array must hold at least three entries.
                theDungeon.chancesFirst[0] = Field("chancesFirst[0]", theDungeon.chancesFirst[0]);
                theDungeon.chancesFirst[1] = Field("chancesFirst[1]", theDungeon.chancesFirst[1]);
                theDungeon.chancesFirst[2] = Field("chancesFirst[2]", theDungeon.chancesFirst[2]);

                theDungeon.chancesSecond[0] = Field("chancesSecond[0]", theDungeon.chancesSecond[0]);
                theDungeon.chancesSecond[1] = Field("chancesSecond[1]", theDungeon.chancesSecond[1]);
                theDungeon.chancesSecond[2] = Field("chancesSecond[2]", theDungeon.chancesSecond[2]);

                theDungeon.chancesThird[0] = Field("chancesThird[0]", theDungeon.chancesThird[0]);
                theDungeon.chancesThird[1] = Field("chancesThird[1]", theDungeon.chancesThird[1]);
                theDungeon.chancesThird[2] = Field("chancesThird[2]", theDungeon.chancesThird[2]);

                IndentLevel--;
            }
            
            diggable = ShowFoldout("Caves");
            if (diggable)
            {
                IndentLevel++;
                DrawActiveIDField();
               
                GEBeginIndent();
                    // Add appends an empty cave id. Remove is in the else branch, so on a frame
                    // where Add is clicked the Remove button is not drawn.
                    if (GUILayout.Button("Add cave", GEMain.buttonsSkin.button))  AddElement(theDungeon.Caves.Caves, string.Empty);
                    else if (GUILayout.Button("Remove", GEMain.buttonsSkin.button))  RemoveElement(theDungeon.Caves.Caves);
            
                GEEndIndent();
                    // Each cave id is edited in place through the Caves indexer.
                    for (int i = 0; i < theDungeon.Caves.Count; i++)
                    {
                        theDungeon.Caves[i] = Field("Cave ID", theDungeon.Caves[i]);
                    }
                IndentLevel--;
            }
        }

        /// <summary>
        /// Foldout keys join a prefix with the dungeon index, e.g. dungeon 4 uses "OD4" and
        /// "ODVC4", so each dungeon keeps its own open state.
        /// </summary>
        private void DrawOreDistribution(OreDistribution theOreDistribution, int theIndex)
        {
            bool isDraw;
            Foldout("Ore distribution", "OD" + theIndex, out isDraw);
            if (isDraw) {
                IndentLevel++;
                Foldout("Vein chances", "ODVC" + theIndex, out isDraw);
                if (isDraw) {
                    DrawIList(theOreDistribution.VeinChances, "Chance", "Chs", 0, ref mVeinChanceIndex);
                }

                // Ores are listed with DrawOre drawing each body, GetOreName giving the label and
                // OreCopy duplicating entries. mOreIndex is passed by ref so the chosen entry
                // survives across frames.
                DrawIList<Ore, int>(theOreDistribution, ref mOreIndex, delegate (Ore theOre, int theOreDescriptionIndex) { DrawOre(theOre, theOreDescriptionIndex); }, delegate (Ore theOre, int theOreDescriptionIndex) { return GetOreName(theOre, theOreDescriptionIndex); }, null, null, delegate (Ore theDst, Ore theSrc) { OreCopy(theDst, theSrc); }, null, null, null, null);

                IndentLevel--;
            }
        }

        private void OreCopy(Ore theDst, Ore theSrc)
        {
            theDst.Copy(theSrc);
        }

        /// <summary>
        /// The label is only the ore type, so two ores of the same type show the same name.
        /// </summary>
        private string GetOreName(Ore theOre, int theIndex)
        {
            return theOre.OreType.ToString();
        }

        /// <summary>
        /// theIndex here is the ore's position in its list, so the attribute and loot keys, such as
        /// "OreAttr0" and "Loot0", depend on that position alone and not on which dungeon is shown.
        /// </summary>
        private void DrawOre(Ore theOre, int theIndex)
        {
            theOre.DepthRange = DrawRange("Depth Range", theOre.DepthRange);
            theOre.OreType = (OreType)FieldEnum<OreType>("Ore Type", theOre.OreType, true);
            theOre.Chance = Field("Chance (0..100)", theOre.Chance);
            theOre.Length = DrawRange("Length", theOre.Length);

            GEEntity.DrawEntity(this, theOre, "Attribute", "OreAttr" + theIndex);

            bool isDraw;
            Foldout("Loot", "Loot" + theIndex, out isDraw);
            if (isDraw) {
                IndentLevel++;
            	// Loot entries are drawn and named through GEItemChance. The selected entry is
            	// kept in mOreItemIndex.
            	DrawIList<ItemChance, int>(theOre.ItemChances, ref mOreItemIndex, delegate (ItemChance theItemChance, int theItemChanceIndex) { DrawOreItem(theItemChance, theItemChanceIndex); }, delegate (ItemChance theItemChance, int theItemChanceIndex) { return GetOreItemName(theItemChance, theItemChanceIndex); }, null, null, delegate (ItemChance theDst, ItemChance theSrc) { OreItemCopy(theDst, theSrc); }, null, null, null, null);
                IndentLevel--;
            }
        }

        private void OreItemCopy(ItemChance theDst, ItemChance theSrc)
        {
            theDst.Copy(theSrc);
        }

        private string GetOreItemName(ItemChance theItemChance, int theIndex)
        {
            return GEItemChance.GetItemChanceFolderName(theItemChance, mLocalization);
        }

        private void DrawOreItem(ItemChance theItemChance, int theIndex)
        {
            GEItemChance.DrawItemChance(this, theItemChance);
        }

        /// <summary>
        /// Edits the DungeonBlocks object that all dungeons share: a chance value labelled
        /// frequency, then the block list with add and remove controls.
        /// </summary>
        private void DrawBlockSettings()
        {
            DungeonBlocks blocks = mDungeonSettings.Blocks;
            blocks.chance = Field("frequency", blocks.chance);

            DrawActiveIDField();

            GUILayout.BeginHorizontal();
	            if (GUILayout.Button("Add block", GEMain.buttonsSkin.button))        AddElement(blocks.blocks, new DungeonBlock());
	            else if (GUILayout.Button("Remove", GEMain.buttonsSkin.button))      RemoveElement(blocks.blocks);
            GUILayout.EndHorizontal();

            IndentLevel++;
            for (int i = 0; i < blocks.blocks.Count; i++)
            {
                Game.Settings.DungeonBlock block = blocks.blocks[i];
                // Each block's foldout is labelled by its etalon number, so editing that number
                // also changes the label.
                bool isDraw = ShowFoldout(block.etalonNumber.ToString());
                if (isDraw)
                {
                    IndentLevel++;
                    block.etalonNumber = Field("etalon", block.etalonNumber);
                    block.firstClone = Field("firstClone", block.firstClone);
                    block.secondClone = Field("secondClone", block.secondClone);
                    IndentLevel--;
                }
            }
            IndentLevel--;
        }


        /// <summary>
        /// Always draws ten levels, reading Chests[0] through Chests[9], so Chests must hold at
        /// least ten entries. The foldout key is the location text followed by the level index,
        /// e.g. location text "7" and level 3 give "73".
        /// </summary>
        private void DrawChestsDistribution(Game.Settings.Dungeon data)
        {
            bool isDraw = ShowFoldout("Chests loot");
            if (isDraw)
            {
                IndentLevel++;
                for (int i = 0; i < 10; i++)
                {
                    string levelKey = data.Location.ToString() + i;
                    Foldout("Level " + data.Chests[i].Id, levelKey, out isDraw);
                    if (isDraw)
                    {
                        IndentLevel++;
                        DrawChestItems(data.Chests[i], i);
                        IndentLevel--;
                    }                    
                }
                IndentLevel--;
            }
            
        }

        /// <summary>
        /// Add appends a blank ItemChance. Remove deletes only the first entry whose ItemId equals
        /// the typed activeLootID, and changes nothing on an empty level or when no id matches.
        /// </summary>
        private void DrawChestItems(Game.Settings.DungeonLevel level, int theIndex)
        {
            GEBeginIndent();

			if (GUILayout.Button("Add", GEMain.buttonsSkin.button))
			{
				level.Add(new ItemChance());
			}

			// activeLootID is a single field, so the same text appears in the removal box of every
			// open level and every dungeon.
			activeLootID = Field("To Remove:", activeLootID);
			if (GUILayout.Button("Remove - " + activeLootID, GEMain.buttonsSkin.button) && level.Count > 0)
			{
				for (int i = 0; i < level.Count; i++)
				{
					if (level[i].ItemId == activeLootID)
					{
						level.Remove(level[i]);
						break;
					}
				}
			}

			GEEndIndent();

			for (int i = 0; i < level.Count; i++)
            {
                ItemChance itemChance = level[i];

                // Item keys join "IC", the level index and the item index, e.g. level 2 item 5
                // gives "IC25".
                GEItemChance.DrawItemChance(this, itemChance, "IC" + theIndex.ToString() + i, mLocalization);
			}
        }

        public override void Load()
        {
            mDungeonSettings.Load();
        }

        public override void Save()
        {
            mDungeonSettings.Save();
        }

        /// <summary>
        /// Set once in the constructor to Kernel.GameBalance.Dungeons, the same object assigned to
        /// mList.
        /// </summary>
        private Game.Settings.DungeonSettings mDungeonSettings;

        private readonly ILocalization mLocalization;
        
        string activeLootID = string.Empty;

        /// <summary>
        /// Selection index for the ore list, starting at -1. As a single field it is shared by
        /// every dungeon's ore list.
        /// </summary>
        private int mOreIndex = -1;

        /// <summary>
        /// Selection index for each ore's loot list, starting at -1 and shared across all ores.
        /// </summary>
        private int mOreItemIndex = -1;

        /// <summary>
        /// Selection index for the vein chance list, starting at -1 and shared across all dungeons.
        /// </summary>
        private int mVeinChanceIndex = -1;
    }
}
