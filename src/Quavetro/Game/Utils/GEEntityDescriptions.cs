/*
 * Provides the editor panel for entity descriptions, a ushort-keyed list over
 * Kernel.GameBalance.EntityDescriptions. Each row has an id, a name id and a nested list of
 * characteristics, edited through DrawIList.
 */
using UnityEngine;
using Engine;
using Engine.Common;
using Quavetro.Game.Base;
using Quavetro.Game.Settings;
using Quavetro.Game.Rpgs;
using Quavetro.Game.GameEditor;
using Engine.Localization;

namespace Quavetro.Game.Utils
{
    public class GEEntityDescriptions : GESortedList<ushort, EntityDescription>
    {
        public GEEntityDescriptions(string name)
            : base(name)
        {
            Engine.DContainer.TryResolve<ILocalization>(out mLocalization);
            mList = Kernel.GameBalance.EntityDescriptions;
            mTitle = "Entities";
        }

        /// <summary>
        /// With localization the label adds " Type=" and the type, then the localized NameId in
        /// single quotes.
        /// </summary>
        protected override string GetItemName(Quavetro.Game.Settings.EntityDescription theEntityDescription)
        {
            if (mLocalization == null) {
                return base.GetItemName(theEntityDescription);
            }
            return base.GetItemName(theEntityDescription) + " Type=" + theEntityDescription.Type + "  '" + mLocalization.Get(theEntityDescription.NameId) + "'";
        }

        /// <summary>
        /// The ID is picked as a value of the description's Type enum and stored through the
        /// IOwnerId&lt;ushort&gt; interface, cast to ushort, so the id field is shown as that enum.
        /// The characteristics foldout key is "C" plus the index and the list key is "ea" plus the
        /// index, e.g. "C2" and "ea2".
        /// </summary>
        public override void DrawItem(Quavetro.Game.Settings.EntityDescription theEntityDescription, int theIndex)
        {
            ((IOwnerId<ushort>)theEntityDescription).Id = (ushort)FieldEnum("ID", theEntityDescription.Type, true);
            theEntityDescription.NameId = Field("Name Id", theEntityDescription.NameId);
            
            bool isDraw;
            Foldout("Characteristics", "C" + theIndex, out isDraw);
            if (isDraw) {
           		DrawIList<EntityCharacteristic, ushort>(theEntityDescription, ref mAttributeIndex, delegate (EntityCharacteristic theEntityCharacteristic, int theEntityCharacteristicIndex) { DrawAttribute(theEntityCharacteristic, theEntityCharacteristicIndex); }, delegate (EntityCharacteristic theEntityCharacteristic, int theEntityCharacteristicIndex) { return GetAttibuteName(theEntityCharacteristic, theEntityCharacteristicIndex); }, "ea" + theIndex, null, null, null, null, null, null);
            }
        }

        private string GetAttibuteName(EntityCharacteristic theEntityCharacteristic, int theEntityCharacteristicIndex)
        {
            return theEntityCharacteristic.Type.ToString();
        }

        /// <summary>
        /// Sets the characteristic's Id from the characteristic dropdown through
        /// IOwnerId&lt;ushort&gt;. The list label for the entry comes from its Type.
        /// </summary>
        private void DrawAttribute(EntityCharacteristic theEntityCharacteristic, int theEntityCharacteristicIndex)
        {
            ((IOwnerId<ushort>)theEntityCharacteristic).Id = GERpgCharacteristics.FieldCharacteristic(this, "Characteristic", theEntityCharacteristic.Id);
        }
        
        protected readonly ILocalization mLocalization;

        /// <summary>
        /// Selection index for the characteristics list, starting at -1 and shared by all
        /// descriptions.
        /// </summary>
        private int mAttributeIndex = -1;
    }
}
