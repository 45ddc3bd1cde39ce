/*
 * Editor page for armors in the game balance. The constructor binds the armor list and the armor
 * sets, then builds the set choices once. DrawItem uses those choices for each armor's Armor Set
 * drop-down, alongside its image, ID, type and characteristics.
 */
using Quavetro.Game.Settings;
using System;

namespace Quavetro.Game.Utils
{
    public class GEArmors : GEBaseItems<Armor>
    {
        public const string Name = "Armors";

        private ArmorSetSettings mArmorSets;
        private string[] mArmorSetIds = new string[0];
        private string[] mArmorSetNames = new string[0];
        private int mModificatorIndex = -1;

        public GEArmors() : base(GEArmors.Name)
        {
            mTitle = GEArmors.Name;
            mList = Kernel.GameBalance.Armors;
            mArmorSets = Kernel.GameBalance.ArmorSets;

            UpdateArmorSets();
        }

        protected override string GetItemName(Armor theItem)
        {
            string result = base.GetItemName(theItem);
            // Labels use rich-text color tags: the type in yellow, and the set name in magenta
            // when the armor has a set.
            result += " <color=#FFFF00>" + theItem.Type + "</color>";
            if(theItem.ArmorSet != null) {
                result += " ArmorSet='<color=#FF00FF>" + theItem.ArmorSet.Name + "</color>'";
            }

            return result;
        }

        public override void DrawItem(Armor theArmor, int theIndex)
        {
            ItemImageField(theArmor.Id);
            ((Engine.Common.IOwnerId<string>)theArmor).Id = Field("ID", theArmor.Id);
            theArmor.Type = (ArmorType)FieldEnum("Type", theArmor.Type);
            theArmor.ArmorSetId = DropDownList("Armor Set", theArmor.ArmorSetId, mArmorSetIds, mArmorSetNames);

            GameEditor.GERpgCharacteristics.DrawCharacteristcis(this, theArmor.Charactersitics,
                ref mModificatorIndex,
                "Characteristics", "MD" + theIndex);
        }

        private void UpdateArmorSets()
        {
            // Index 0 holds a "NULL"/"None" entry so an armor can have no set. For example, sets A
            // 'Alpha' and B 'Beta' give ids NULL, A, B and names None, A 'Alpha', B 'Beta'.
            mArmorSetNames = new string[mArmorSets.Count+1];
            mArmorSetIds = new string[mArmorSets.Count+1];
            mArmorSetIds[0] = "NULL";
            mArmorSetNames[0] = "None";
            for(int i = 0; i < mArmorSets.Count; i += 1) {
                ArmorSet lItem = mArmorSets[i];
                mArmorSetIds[i+1] = lItem.Id;
                mArmorSetNames[i+1] = lItem.Id + " '" + lItem.Name + "'";
            }
        }
    }
}
