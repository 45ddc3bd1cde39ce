/*
 * An editor panel for the troop records in the game balance. The constructor binds the edited list
 * to the balance troops, keeps the creature settings and resolves localization if it can. Load
 * fills two parallel arrays of creature ids and labels, and DrawCreatureIds hands them to its
 * drop-downs. DrawItem writes each edited field straight back into the Troop. GetItemName builds a
 * one-line summary, and DrawTop puts a foldable statistics block above the base header.
 */
using Quavetro.Game.Settings;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class GETroops : GESortedList<string, Troop>
    {
        /// <summary>
        /// Every use of this is null-checked, so without localization the panel falls back to bare
        /// ids and base names.
        /// </summary>
        protected readonly Engine.Localization.ILocalization mLocalization;
        
        private CreatureSettings mCreatures;
        
        /// <summary>
        /// This array and mCreatureNames are parallel: index i holds a creature id and its label.
        /// Both start empty so the drop-downs work before Load has run.
        /// </summary>
        private string[] mCreatureIds = new string[0];
        
        private string[] mCreatureNames = new string[0];


        public GETroops(string name)
            : base(name)
        {
            Engine.DContainer.TryResolve(out mLocalization);
            mList = Kernel.GameBalance.Troops;
            mTitle = "Troops";
            mCreatures = Kernel.GameBalance.Creatures;
        }

        /// <summary>
        /// With no localization this returns only the base name. Otherwise it appends up to two
        /// quoted creature names, skipping ids that Get does not resolve, then the count, activity
        /// period, the three ranges, the shuffle flag and the target type.
        /// </summary>
        protected override string GetItemName(Troop theTroop)
        {
            if (mLocalization == null)
                return base.GetItemName(theTroop);
            System.Text.StringBuilder aBuilder = new System.Text.StringBuilder();
            aBuilder.Append(base.GetItemName(theTroop));
            // This caps the names at two. A troop with five entries gives aCount 2, one entry
            // gives 1, and an empty troop skips the loop but still gets "Count:0".
            var aCount = System.Math.Min(theTroop.Count, 2);
            for (int i = 0; i < aCount; i++)
            {
                var aCreature = mCreatures.Get(theTroop[i]);
                if(aCreature == null)
                    continue;

                // Each name is wrapped as " 'X' ", so two names come out as " 'A'  'B' " with a
                // double space between them.
                aBuilder.Append(" '");
                aBuilder.Append(mLocalization.Get(aCreature.NameId));
                aBuilder.Append("' ");
            }

            aBuilder.Append("Count:");
            aBuilder.Append(theTroop.Count);
            aBuilder.Append(", ");

            aBuilder.Append(theTroop.ActivityPeriod);
            aBuilder.Append(", ");

            aBuilder.Append("ResTime:");
            aBuilder.Append(theTroop.RespawnTime.Min);
            aBuilder.Append("-");
            aBuilder.Append(theTroop.RespawnTime.Max);
            aBuilder.Append(", ");

            aBuilder.Append("LifeTime:");
            aBuilder.Append(theTroop.LifeTime.Min);
            aBuilder.Append("-");
            aBuilder.Append(theTroop.LifeTime.Max);
            aBuilder.Append(", ");

            aBuilder.Append("TimeLevel:");
            aBuilder.Append(theTroop.TimeLevel.Min);
            aBuilder.Append("-");
            aBuilder.Append(theTroop.TimeLevel.Max);
            aBuilder.Append(", ");

            aBuilder.Append("Shuffle:");
            aBuilder.Append(theTroop.Shuffle);
            aBuilder.Append(", ");

            aBuilder.Append(theTroop.TargetType);

            return aBuilder.ToString();
        }

        public override void DrawTop()
        {
            DrawStatisticInfo();
            base.DrawTop();

        }

        /// <summary>
        /// The label is rebuilt on every draw while the foldout is open. It lists every troop id
        /// followed by ", ", so the last id also keeps a trailing separator.
        /// </summary>
        private void DrawStatisticInfo()
        {
            bool aFoldout = ShowFoldout("Show Statistics Info");
            if (aFoldout)
            {
                GEBeginIndent();
                // IndentLevel and GEBeginIndent/GEEndIndent are undone in reverse order, so the
                // layout after the block matches the layout before it.
                IndentLevel++;

                string aInfo = "Info : count Troops - " + mList.Count + "\n";
                for (int i = 0; i < mList.Count; i++)
                {
                    aInfo += mList[i].Id + ", ";
                }

                GUILayout.Label(aInfo);

                IndentLevel--;
                GEEndIndent();
            }
        }

        /// <summary>
        /// Each label is the id alone, or the id plus the quoted localized name. This list is only
        /// rebuilt here, so creatures added after Load get no entry until Load runs again.
        /// </summary>
        private void InitializeCreatureList()
        {
            System.Collections.Generic.List<string> aIds = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> aNames = new System.Collections.Generic.List<string>();

            for (int i = 0; i < mCreatures.Count; i++)
            {
                aIds.Add(mCreatures[i].Id);
                aNames.Add(mLocalization == null ? mCreatures[i].Id : mCreatures[i].Id + " '" + mLocalization.Get(mCreatures[i].NameId) + "'");
            }

            mCreatureIds = aIds.ToArray();
            mCreatureNames = aNames.ToArray();
        }

        public override void DrawItem(Troop theTroop, int theIndex)
        {
            ((Engine.Common.IOwnerId<string>)theTroop).Id = Field<string>
                        ("Troop name(ID):", theTroop.Id);

            theTroop.CreatureCount = Field<int>("Count creature in troop", theTroop.CreatureCount);

            theTroop.IsDungeon                  = Field<bool>("Is dungeon troop?", theTroop.IsDungeon);
            theTroop.Immortal                   = Field<bool>("Immortal", theTroop.Immortal);
            theTroop.PointLevel                 = Field("Point Level", theTroop.PointLevel);

            theTroop.PlayerLevel.Min            = Field("Player level min", theTroop.PlayerLevel.Min);
            theTroop.PlayerLevel.Max            = Field("Player level max", theTroop.PlayerLevel.Max);
            theTroop.RespawnTime.Min          = Field("Respawn time min (game hours)", theTroop.RespawnTime.Min);
            theTroop.RespawnTime.Max          = Field("Respawn time max (game hours)", theTroop.RespawnTime.Max);
            theTroop.TargetType                 = FieldEnum<TargetType>("Target Type", theTroop.TargetType);

            theTroop.Shuffle                    = Field("Shuffle creatures", theTroop.Shuffle);
            theTroop.ActivityPeriod             = FieldEnum("Activity Time", theTroop.ActivityPeriod);

            theTroop.LifeTime.Min = Field("Life Time min (hours)", theTroop.LifeTime.Min);
            theTroop.LifeTime.Max = Field("Life Time max (hours)", theTroop.LifeTime.Max);

            theTroop.TimeLevel.Min = Field("Time Difficulty Level Min", theTroop.TimeLevel.Min);
            theTroop.TimeLevel.Max = Field("Time Difficulty Level Max", theTroop.TimeLevel.Max);

            bool aFoldout = false;

            // The foldout key includes the item index, so each troop's creature section opens and
            // closes on its own.
            Foldout("Cratures", "Creature" + theIndex, out aFoldout);
            if (aFoldout)
            {
                DrawCreatureIds(theTroop.Creatures, theIndex);
            }
        }

        /// <summary>
        /// Edits the troop's id list in place. Each row shows a 1-based number, plus the localized
        /// name and prefab when the creature resolves and localization exists. The row's value is
        /// chosen from mCreatureIds with mCreatureNames as its labels.
        /// </summary>
        public void DrawCreatureIds(System.Collections.Generic.List<string> theCreatureIds, int theTroopIndex)
        {
            IndentLevel++;
            for (int i = 0; i < theCreatureIds.Count; i++)
            {
                GEBeginIndent();

                string aName = (i + 1) + ". ";
                var aCreature = mCreatures.Get(theCreatureIds[i]);
                if (aCreature != null && mLocalization != null)
                    aName += "'" + mLocalization.Get(aCreature.NameId) + "'  (" + aCreature.PrefabName + ")";
                theCreatureIds[i] = DropDownList(aName, theCreatureIds[i], mCreatureIds, mCreatureNames, false);

                if (GUILayout.Button("Delete", GEMain.buttonsSkin.button, GUILayout.Width(100)))
                {
                    // After RemoveAt the next entry moves into slot i, and stepping i back keeps
                    // it from being skipped. The loop reads Count again on each pass.
                    theCreatureIds.RemoveAt(i);
                    i--;
                }
                GEEndIndent();
            }

            GEBeginIndent();
            if (GUILayout.Button("Add Creature", GEMain.buttonsSkin.button))
                theCreatureIds.Add("newEnemy");
            GEEndIndent();
            IndentLevel--;
        }

        public override void Load()
        {
            // The base load runs first so the creature arrays are built after it.
            base.Load();
            InitializeCreatureList();
        }
    }
}
