/*
 * Editor page for the game balance's armor sets. Each entry shows its ID, NameId and
 * characteristics, and is titled with the base label followed by the set's quoted Name.
 */
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GEArmorSets : GESortedList<string, ArmorSet>
    {
        public const string Name = "ArmorSets";

        /// <summary>
        /// A single selection index shared by every set's characteristics list and passed by ref;
        /// it starts at -1.
        /// </summary>
        private int mModificatorIndex = -1;

        public GEArmorSets() : base(GEArmorSets.Name)
        {
            mList = Kernel.GameBalance.ArmorSets;
            mTitle = GEArmorSets.Name;
        }

        protected override string GetItemName(ArmorSet theArmorSet)
        {
            return base.GetItemName(theArmorSet) + " '" + theArmorSet.Name + "'";
        }

        public override void DrawItem(ArmorSet theArmorSet, int theIndex)
        {
            ((Engine.Common.IOwnerId<string>)theArmorSet).Id = Field("ID", theArmorSet.Id);
            theArmorSet.NameId = Field("NameId", theArmorSet.NameId);

            GameEditor.GERpgCharacteristics.DrawCharacteristcis(this, theArmorSet.Charactersitics,
                ref mModificatorIndex,
                "Characteristics", "ArMd" + theIndex);
        }
    }
}
