/*
 * A sorted editor for Kernel.GameBalance.Stones. Each stone shows its id, respawn time, prefab
 * name, maximum HP, an experience range and a list of loot entries. The loot Add and Remove
 * buttons and a foldout per loot share one selected index, mLootIndex, across all stones. Clicking
 * a loot header selects it, tints it yellow and makes it the target of Remove, and GEItemChance
 * draws its fields.
 */
using System;

using UnityEngine;
using Engine;
using Engine.Common;
using Quavetro.Game.Items;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GEStones : GESortedList<string, StoneData>
    {
        /// <summary>
        /// A value of -1 means no loot is selected. Because the index is shared, it can point past
        /// the end of another stone's loot list.
        /// </summary>
        protected int mLootIndex = -1;

        public GEStones(string name) : base(name)
        {
            mList = Kernel.GameBalance.Stones;
            mTitle = "Stones";
        } //GEStones

        /// <summary>
        ///  GetItemName.
        /// </summary>
        protected override string GetItemName(StoneData theItem)
        {
            return string.Format("{0}", theItem.Id);
        } //GetItemName

        /// <summary>
        ///  DrawItem.
        /// </summary>
        public override void DrawItem(StoneData theStone, int theIndex)
        {
            ((IOwnerId<string>)theStone).Id = Field<string>("Stone Id", theStone.Id);
            theStone.RespawnTime = Field<int>("Respawn time", theStone.RespawnTime);
            theStone.PrefabName = Field<string>("Prefab Name", theStone.PrefabName);
            theStone.HpMax = Field<int>("Hp Max", theStone.HpMax);
            theStone.Exp = DrawRange("Exp", theStone.Exp);
            DrawStoneLoots(theStone, theIndex);
        } //DrawItem

        private void DrawStoneLoots(StoneData theStone, int theIndex)
        {
            GEBeginIndent();
            if (GUILayout.Button("Add", GEMain.buttonsSkin.button))
            {
                ItemChance aLoot = new ItemChance();
                theStone.Loots.Add(aLoot);
                // The new loot becomes selected, so the next Remove targets it.
                mLootIndex = theStone.Loots.IndexOf(aLoot);
            } //if
            // The Remove button appears only when the index is in range for this stone. After a
            // removal the index is not reset, so it points at the next entry, or out of range if
            // the last one was removed.
            if (mLootIndex >= 0 && mLootIndex < theStone.Loots.Count && GUILayout.Button(string.Format("Remove '{0}'", mLootIndex), GEMain.buttonsSkin.button))
            {
                theStone.Loots.RemoveAt(mLootIndex);
            } //if
            GEEndIndent();
            
            //Draw loots.
            for (int i = 0; i < theStone.Loots.Count; ++i)
            {
                ItemChance aLoot =  theStone.Loots[i];
                ++IndentLevel;
                bool anImpactFoldout;
                // The current GUI color is saved and restored so that only the selected header is
                // tinted.
                Color aColor = GUI.color;
                bool isSelected = mLootIndex == i;
                GUI.color = isSelected ? Color.yellow : aColor;
                // The foldout key joins the stone index and the loot index, for example "2 0", so
                // each loot folds separately per stone.
                if (Foldout(GetLootName(aLoot, theIndex), theIndex + " " + i, out anImpactFoldout))
                    mLootIndex = i;
                GUI.color = aColor;

                if (anImpactFoldout)
                {
                    ++IndentLevel;
                    DrawLoot(aLoot, i);
                    --IndentLevel;
                } //if
                --IndentLevel;
            } //for
        } //DrawStoneLoots

        public string GetLootName(ItemChance theLoot, int theIndex)
        {
            // theIndex is the stone's index, not the loot's, so every loot of stone 2 reads "2
            // <itemId> <chance>".
            return string.Format("{0} {1} {2}", theIndex, theLoot.ItemId, theLoot.Chance);
        } //GetLootName

        private void DrawLoot(ItemChance theLoot, int anIndex)
        {
            GameEditor.GEItemChance.DrawItemChance(this, theLoot);
        } //DrawLoot
    } //GEStones
} //Quavetro.Game.Utils
