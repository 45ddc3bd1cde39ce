/*
 * A sorted editor for Kernel.GameBalance.Skills keyed by string id. Each skill shows its id, type,
 * cost and name id, then a foldout list of its characteristics drawn through the shared
 * characteristic extension.
 */
using UnityEngine;
using Engine;
using Engine.Common;

using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Quavetro.Game.GameEditor;

namespace Quavetro.Game.Utils
{
    public class GESkills : GESortedList<string, Skill>
    {
        protected readonly Engine.Localization.ILocalization mLocalization;

        /// <summary>
        /// This selected characteristic index is shared by every skill this editor draws; -1 means
        /// none is selected.
        /// </summary>
        private int mCharacteristicIndex = -1;

        public GESkills(string name) : base(name)
        {
            // Localization is optional, and when it cannot be resolved the field stays null.
            DContainer.TryResolve<Engine.Localization.ILocalization>(out mLocalization);
            mList = Kernel.GameBalance.Skills;
            mTitle = "Skills";
        } //GESkills

        protected override string GetItemName(Skill theItem)
        {
            // The skill's Name is appended in quotes only when localization was resolved;
            // otherwise the list shows the id alone.
            if (mLocalization == null)
                return base.GetItemName(theItem);
            else
                return base.GetItemName(theItem) + " '" + theItem.Name + "'";
        } //GetItemName

        public override void DrawItem(Skill theItem, int theIndex)
        {
            ((IOwnerId<string>)theItem).Id = Field<string>("ID", theItem.Id);
            theItem.Type = FieldEnum<SkillType>("Type", theItem.Type);
            theItem.Cost = Field<int>("Cost", theItem.Cost);
            theItem.NameId = Field<string>("NameId", theItem.NameId);
            // The foldout key is "MD" plus the skill's index, for example "MD3", so each skill's
            // characteristic list folds on its own.
            this.DrawCharacteristcis(theItem.Charecateristics, ref mCharacteristicIndex, "Characteristics", "MD" + theIndex);
        }
    } //GESkills
} //namespace Quavetro.Game.Utils
