/*
 * Provides the editor panel for fauna groups, one per location, each holding troop ids placed on
 * that scene. Load reads the list, then builds pairs of id and label arrays from the troop
 * settings, split by whether a troop is a dungeon troop. DrawItem picks a pair according to the
 * group's IsDungeon flag, and until Load runs those arrays are empty.
 */
using UnityEngine;
using Engine;
using Quavetro.Game.Base;
using Quavetro.Game.Settings;
using Quavetro.Game.GameEditor;
using System.Collections.Generic;

namespace Quavetro.Game.Utils 
{
    public class GEFauna : GEList<Quavetro.Game.Settings.FaunaGroup>
    {
        private Quavetro.Game.Settings.TroopSettings mTroops;
        private Quavetro.Game.Settings.FaunaSettings mFauna;
        /// <summary>
        /// The id and name arrays form index-aligned pairs, one for regular troops and one for
        /// dungeon troops, which the dropdown uses as values and labels.
        /// </summary>
        private string[] mTroopIds = new string[0];
        private string[] mTroopNames = new string[0];
        private string[] mDungeonTroopIds = new string[0];
        private string[] mDungeonTroopNames = new string[0];

        public GEFauna(string name) : base(name)
        {
			mFauna = Kernel.GameBalance.Fauna;
            mTroops = Kernel.GameBalance.Troops;
            mList = mFauna;
            mTitle = "Locations";
        }

        public override void DrawUI()
        {
            mFauna.FileVersion = Field("FileVersion", mFauna.FileVersion);
            base.DrawUI();
        }

        public override void DrawTop()
        {
            DrawStatisticInfo();
            base.DrawTop();
        }

        /// <summary>
        /// Builds one label from the group count and each scene name followed by ", ", e.g. two
        /// groups "A" and "B" give "Info : count Worlds - 2" and then a line "A, B, ".
        /// </summary>
        private void DrawStatisticInfo()
        {
            bool isDraw = ShowFoldout("Show Statistics Info");
            if (isDraw)
            {
                GEBeginIndent();
                IndentLevel++;
                string worldNames = "Info : count Worlds - " + mList.Count + "\n";
                for (int i = 0; i < mList.Count; i++)
                {
                    worldNames += mList[i].SceneName + ", ";
                }
                GUILayout.Label(worldNames);
                
                IndentLevel--;
                GEEndIndent();
            }
        }

        protected override string GetItemName(FaunaGroup theGroup)
        {
            return theGroup.Location.ToString();
        }

        public override void DrawItem(FaunaGroup theGroup, int theIndex)
        {
            theGroup.Location = FieldEnum("Locations(scene name)", theGroup.Location, true);
            theGroup.IsDungeon = Field("is dungeon scene", theGroup.IsDungeon);
            theGroup.IsAutoGrid = Field("is auto grid", theGroup.IsAutoGrid);
            theGroup.CountTroops = Field("Count troop on scene", theGroup.CountTroops);
			for (int i = 0; i < theGroup.Troops.Count; i++)
			{
				GUILayout.BeginHorizontal();
                    // The options follow IsDungeon, so toggling that flag switches which troops
                    // can be picked. Slot labels start at 1.
                    theGroup.Troops[i] = DropDownList((i + 1).ToString(), theGroup.Troops[i], theGroup.IsDungeon ? mDungeonTroopIds : mTroopIds, theGroup.IsDungeon ? mDungeonTroopNames : mTroopNames);
                    if (GUILayout.Button("Delete", GEMain.buttonsSkin.button, GUILayout.Width(100)))
					{
						theGroup.Troops.RemoveRange(i, 1);
					}
				GUILayout.EndHorizontal();
			}
			GEBeginIndent();
			// New slots get the literal placeholder id "troopName" until a troop is picked from
			// the dropdown.
			if(GUILayout.Button("Add enemy troop", GEMain.buttonsSkin.button))theGroup.Troops.Add("troopName");
			GEEndIndent();

        }

        /// <summary>
        /// The troop arrays are rebuilt after base.Load so that the dropdowns match the current
        /// troop settings.
        /// </summary>
        public override void Load()
        {
            base.Load();
            InitializeTroops();
        }

        private void InitializeTroops()
        {
            List<string> dungeonTroopIds = new List<string>();
            List<string> dungeonTroopNames = new List<string>();
            List<string> troopIds = new List<string>();
            List<string> troopNames = new List<string>();

            // Each branch adds to an id list and its name list together, keeping them aligned. A
            // label reads like "wolves(3 lvl)" for id wolves at point level 3.
            foreach (Troop troop in mTroops)
            {
                if (troop.IsDungeon)
                {
                    dungeonTroopIds.Add(troop.Id);
                    dungeonTroopNames.Add(troop.Id + "(" + troop.PointLevel + " lvl)");
                }
                else 
                {
                    troopIds.Add(troop.Id);
                    troopNames.Add(troop.Id + "(" + troop.PointLevel + " lvl)");
                }
            }

            mDungeonTroopIds = dungeonTroopIds.ToArray();
            mDungeonTroopNames = dungeonTroopNames.ToArray();
            mTroopIds = troopIds.ToArray();
            mTroopNames = troopNames.ToArray();
          
        }
    }
}
