/*
 * Editor page for the game balance traps. Each trap gets an id, a probability percentage and a
 * nested list of creatures that can be added, selected, removed and edited. Creature selection is
 * kept in one editor-wide index, so the same position is highlighted and removable in every trap
 * whose list is long enough.
 */
using UnityEngine;
using Engine;
using Engine.Common;

using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    /// <summary>
    /// - name
    /// </summary>
    public class GETraps : GEBaseItems<Trap>
    {
        public const string Name = "Traps";

        public GETraps() : base("Traps")
        {
            mList = Kernel.GameBalance.Traps;
			mTitle = Name;
        } //GETraps

        public override void DrawItem(Trap theTrap, int theIndex)
        {
            ItemImageField(theTrap.Id);

            ((IOwnerId<string>)theTrap).Id = Field<string>("Trap Id", theTrap.Id);
            // The value is stored as entered, with no 0-100 clamp applied here.
            theTrap.Probability = Field<int>("Probability %", theTrap.Probability);

            // The trap itself is passed as its own creature list.
            DrawCreatures(theTrap, theIndex);
        } //DrawItem

        protected int mCreatureIndex = -1;

        private void DrawCreatures(System.Collections.Generic.IList<TrapCreature> theCreatures, int theTrapIndex)
        {
            GEBeginIndent();
            if (GUILayout.Button("Add Creature", GEMain.buttonsSkin.button))
            {
                theCreatures.Add(new TrapCreature());
            } //if
            // Remove appears only when the selected index is valid for this list, and the removal
            // happens before the loop below in the same pass. The index is not reset afterward, so
            // the creature that moves into that position becomes selected.
            if (mCreatureIndex >= 0 && mCreatureIndex < theCreatures.Count && GUILayout.Button(string.Format("Remove '{0}'", theCreatures[mCreatureIndex].ItemId), GEMain.buttonsSkin.button))
            {
                theCreatures.RemoveAt(mCreatureIndex);
            } //if
            GEEndIndent();

            for (int i = 0; i < theCreatures.Count; ++i)
            {
                TrapCreature aCreature = theCreatures[i];
                // Null entries are skipped, but i still advances. This keeps foldout keys tied to
                // list positions, such as "2_0" for trap 2, creature 0.
                if (aCreature == null) continue;
                ++IndentLevel;
                bool aFoldout;
                Color aColor = GUI.color;
                bool isSelected = mCreatureIndex == i;
                GUI.color = isSelected ? Color.yellow : aColor;
                if (Foldout("Creature : " + (mLocalization != null ? mLocalization.Get(Item.GetItemNameId(aCreature.ItemId)) : aCreature.ItemId), theTrapIndex + "_" + i, out aFoldout))
                    mCreatureIndex = i;
                // Restoring the saved color keeps the yellow tint from carrying over into later
                // controls.
                GUI.color = aColor;

                if (aFoldout)
                {
                    ++IndentLevel;
                    DrawCreature(aCreature, i);
                    --IndentLevel;
                } //if
                --IndentLevel;
            } //for
        } //DrawCreatures

        public void DrawCreature(TrapCreature theCreature, int theIndex)
        {
            ItemImageField(theCreature.ItemId);
            theCreature.ItemId = Field<string>("Item Id", theCreature.ItemId);
            theCreature.CreatureId = Field<string>("Pawn Id", theCreature.CreatureId);
        } //DrawCreature
    } //GETraps
} //Quavetro.Game.Utils
