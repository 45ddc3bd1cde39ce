/*
 * Edits the creatures in Kernel.GameBalance as a sorted list keyed by string id. The constructor
 * optionally resolves localization, binds mList and caches the animation names. Load fills the
 * prefab and AI type dropdowns. DrawItem edits a creature's plain fields, its levels, its loot
 * grouped by level, and its animation sounds and effects. Drawing the loot also migrates entries
 * in the old format: any entry with Level -1 causes the whole loot list to be rebuilt as one copy
 * per level.
 */
using System;


using System.Linq;

using Quavetro.Game.Actors;

using Quavetro.Game.Items;

using Quavetro.Game.Settings;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;

using Engine.Storage.Collections;

using UnityEngine;
using List = System.Collections.Generic.List<int>;
using Quavetro.Game.GameEditor;

namespace Quavetro.Game.Utils
{
    public class GECreatures : GESortedList<string, Creature>
    {
        /// <summary>
        /// Can stay null if the container cannot resolve it. GetItemName then falls back to the
        /// base name.
        /// </summary>
        protected readonly ILocalization mLocalization;
        private string[] mFaunaPrefabs;
        /// <summary>
        /// Both arrays are filled only in Load. Each dropdown uses the same array for its labels
        /// and its values.
        /// </summary>
        private string[] mCreatureAiTypes;

        private string[] mAnimations;
        /// <summary>
        /// These selection indices are fields of the editor, so all creatures share them instead of
        /// each creature keeping its own.
        /// </summary>
        private int mLootIndex = -1;
        private int mSoundIndex = -1;
        private int mEffectIndex = -1;
        private int mLevelIndex = -1;
        private int mLootLevelIndex = -1;
        private int mLevelModificatorIndex = -1;

        public GECreatures(string name) : base(name)
        {
            Engine.DContainer.TryResolve(out mLocalization);
            mList = Kernel.GameBalance.Creatures;
            mAnimations = Kernel.GameBalance.CreatureAnimations.ToArray();
            mTitle = "Creatures";
        }

        protected override string GetItemName(Creature theCreature)
        {
            if (mLocalization == null)
                return base.GetItemName(theCreature);
            // Produces a label such as the base name followed by "  [Wolf]  'Grey wolf'",
            // combining the prefab name with the localized NameId.
            return base.GetItemName(theCreature) + "  [" + theCreature.PrefabName + "]  '" +
                   mLocalization.Get(theCreature.NameId) + "'";
        }

        public override void DrawItem(Creature theCreature, int theIndex)
        {
            ((IOwnerId<string>)theCreature).Id = Field("ID", theCreature.Id);
            theCreature.CreatureType = FieldEnum("Type", theCreature.CreatureType);
            theCreature.AiType = DropDownList("Ai Type", theCreature.AiType, mCreatureAiTypes, mCreatureAiTypes);
            theCreature.PrefabName = DropDownList("Prefab name", theCreature.PrefabName, mFaunaPrefabs, mFaunaPrefabs);
            theCreature.NameId = Field("Name Id", theCreature.NameId);
            theCreature.Boss = Field("Is Boss", theCreature.Boss);
            theCreature.Npc = Field("Is Npc", theCreature.Npc);
            theCreature.DroughtResistant = Field("Drought Resistant", theCreature.DroughtResistant);
            theCreature.ExpType = FieldEnum("Experience type", theCreature.ExpType);
            theCreature.Exp = DrawRange("exp", theCreature.Exp);
            theCreature.Gold = DrawRange("gold", theCreature.Gold);

            theCreature.Behaviour = FieldEnum("Type agressive", theCreature.Behaviour);
            theCreature.VisibleRange = Field("Range of visibility (px/100)", theCreature.VisibleRange);
            theCreature.AttackDistance = Field("Attack distance(px/100)", theCreature.AttackDistance);
            theCreature.PursuitDuration = Field("Pursuit Duration (sec)", theCreature.PursuitDuration);
            theCreature.WalkSpeed = Field("Walk Speed (px)", theCreature.WalkSpeed);
            theCreature.RunSpeed = Field("Run Speed (px)", theCreature.RunSpeed);

            // Min and Max are edited as separate fields, and nothing here keeps Min at or below
            // Max.
            theCreature.BlowSeriesDuration.Min = Field("Min blow series", theCreature.BlowSeriesDuration.Min);
            theCreature.BlowSeriesDuration.Max = Field("Max blow series", theCreature.BlowSeriesDuration.Max);
            theCreature.BlowPauseDuration = Field("Blow pause duration", theCreature.BlowPauseDuration);

            theCreature.HpRegenerationDeleay = Field("Health regeneration deleay (s)", theCreature.HpRegenerationDeleay);
            theCreature.HpRegenerationSpeed = Field("Health regeneration speed (hp/s)", theCreature.HpRegenerationSpeed);
            
            // Suffixing each foldout key with theIndex keeps the open or closed state separate for
            // each creature.
            GameEditor.GEEntity.DrawEntity(this, theCreature, "Characteristics", "Char" + theIndex);
            bool show;
            Foldout("Levels", "Lvls" + theIndex, out show);
            if (show) DrawIList<CreatureLevel, byte>(theCreature.Levels, ref mLevelIndex, DrawLevel, GetLevelName, "Lvls" + theIndex);
            Foldout("Loots", "Lts" + theIndex, out show);
            if (show)
            {
                // Loot levels run from 0 to Levels.Count inclusive, so a creature with 3 levels
                // gets the range [0,1,2,3] and four loot groups.
                var range = Enumerable.Range(0, theCreature.Levels.Count + 1).ToList();
                // Level -1 marks loot in the old format. If even one entry has it, the whole list
                // is migrated.
                if (theCreature.LootItems.Any(x => x.Level == -1))
                {
                    Debug.Log("Old list of loot - migrating");
                    // The copy is taken before Clear because the original entries are removed from
                    // LootItems.
                    var oldList = theCreature.LootItems.ToList(); //Copy
                    theCreature.LootItems.Clear();
                    // The cleared list is saved first, and the rebuilt list is saved again after
                    // the loop.
                    Save();
                    var newList = new System.Collections.Generic.List<ItemChanceLevel>();
                    foreach (var oldItem in oldList)
                    {
                        // Each old entry is duplicated once per level. For example, 2 old entries
                        // with a range of 4 produce 8 entries with levels 0 to 3.
                        for (int i = 0; i < range.Count; i++)
                        {
                            var newItem = new ItemChanceLevel(oldItem) {Level = i};
                            theCreature.LootItems.Add(newItem);
                            Debug.Log("Migrate -> " + newItem);
                        }
                    }
                    Save();
                }
                // The outer list iterates over level numbers, and y is the level of each group.
                // Every group draws a freshly filtered copy of LootItems.
                DrawIList<int, int>(range, ref mLootLevelIndex,
                    (x, y) =>
                    {
                        // The filtered list is a separate list, so the add and remove callbacks
                        // must write back to theCreature.LootItems themselves.
                        DrawLoot(theCreature.LootItems.Where(l => l.Level == y).ToList(), y,
                            (index, i) =>
                            {
                                Debug.Log("add -> " + i);
                                // A new item is stamped with its group's level before it joins the
                                // full list, so it is filtered into this group on the next draw.
                                i.Level = y;
                                theCreature.LootItems.Add(i);
                            },
                            (index, i) =>
                            {
                                Debug.Log("changed -> " + i);
                                // The change callback only logs and returns true.
                                return true;
                            },
                            i =>
                            {
                                // The index i refers to a position in the level-filtered list, so
                                // the list is filtered again to find the actual entry before
                                // removing it from the full list.
                                var removeLevel = theCreature.LootItems.Where(l => l.Level == y).ToList()[i];
                                Debug.Log("remove -> " + removeLevel);
                                theCreature.LootItems.Remove(removeLevel);
                            });
                    },
                    GetLootLevelName, "Lts" + theIndex);
            }

            GEAnimationSound.DrawAnimationSounds(this, theCreature.AnimationSounds, "Sounds", "Snd" + theIndex,
                ref mSoundIndex, mAnimations, mLocalization);
            GEAnimationEffect.DrawAnimationEffects(this, theCreature.AnimationEffects, "Effects", "Eff" + theIndex,
                ref mEffectIndex, mAnimations, mLocalization);
        }

        /// <summary>
        /// The first argument is ignored. Level 2 is shown as "Level=2".
        /// </summary>
        private string GetLootLevelName(int index1, int index)
        {
            return "Level=" + index;
        }

        private void DrawLoot(System.Collections.Generic.IList<ItemChanceLevel> loot, int theIndex, Action<int, ItemChanceLevel> addAction, Func<int, ItemChanceLevel, bool> onChanged, Action<int> rmAction)
        {
            // Wraps the callbacks so that each receives this group's level as theIndex. mLootIndex
            // is shared by every level group.
            GameEditor.GEItemChance.DrawItemChanceList(this, loot, "Loot", "Loot" + theIndex, ref mLootIndex, mLocalization,
                "Li", x => addAction(theIndex, x), x => onChanged(theIndex,x),
                rmAction);
        }

        private string GetLevelName(CreatureLevel theLevel, int theIndex)
        {
            // Levels are shown 1-based, so index 0 is labeled "Level=1".
            return "Level=" + (theIndex + 1);
        }

        private void DrawLevel(CreatureLevel theLevel, int theIndex)
        {
            theLevel.EffectId = GameEditor.GEEffect.FieldEffect(this, "RPG Effect", theLevel.EffectId);
            GameEditor.GERpgCharacteristics.DrawCharacteristcis(this, theLevel, ref mLevelModificatorIndex, "Modificators", "LvlMd" + theIndex);
        }

        private void DrawStatisticInfo()
        {
            bool show = ShowFoldout("Show Statistics Info");
            if (show)
            {
                GEIndent(() =>
                {
                    IndentLevel++;
                    string text = "Info : count Pawns - " + mList.Count + "\n";
                    for (int i = 0; i < mList.Count; i++)
                    {
                        text += mList[i].Id + ", ";
                    }
                    GUILayout.Label(text);
                    IndentLevel--;
                });
            }
        }

        private void LoadAiTypes()
        {
            // Gathers by reflection the types derived from CreatureAI.
            var types = GetDerivedTypeList(typeof(Game.Fauna.CreatureAI));
            // One extra slot is reserved so that "NULL" sits at index 0 ahead of the real AI
            // types.
            mCreatureAiTypes = new string[types.Length+1];
            mCreatureAiTypes[0] = "NULL";
            for (int i = 0; i < types.Length; i++)
            {
                // Keeps only the last segment of the full type name, so "A.B.WolfAI" becomes
                // "WolfAI".
                var s = types[i].FullName.Split('.');
                mCreatureAiTypes[i+1] = s[s.Length - 1];
            }
        }

        public override void Load()
        {
            base.Load();
            // Only prefab paths tagged "[E]" are offered, sorted alphabetically for the dropdown.
            mFaunaPrefabs = Kernel.PrefabPaths.GetByTag("[E]").OrderBy(s => s).ToArray();
            LoadAiTypes();
        }
    }
}
