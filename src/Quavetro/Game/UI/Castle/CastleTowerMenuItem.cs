/*
 * Fills a castle menu item with a description chosen by the left tower's material and with an
 * ammunition readout. Capacity is the summed stack sizes of the two ammunition items named by the
 * tower's level data. The count is the number of items held in the castle's two ammunition cells.
 */
using Quavetro.Game.Settings;
using Engine.Attributes;
using Engine.UI;
using UnityEngine;

namespace Quavetro.Game.UI.Castle
{
    public class CastleTowerMenuItem : CastleMenuItem
    {
        [FieldName("Amount Label")] [SerializeField] private TextLabel mAmountLabel;
        [SerializeField] private string[] mDescriptionIds;

        protected override void OnUpdateState()
        {
            base.OnUpdateState();
            // Both texts stay empty when there is no castle, which blanks the labels.
            string aDescriptionId = string.Empty;
            string aAmountText = string.Empty;
            if (mCastle != null)
            {
                var aMaterial = (int)mCastle.LeftTower.Material;
                if (mDescriptionIds != null && (0 <= aMaterial && aMaterial < mDescriptionIds.Length))
                {
                    aDescriptionId = mDescriptionIds[aMaterial];
                }
                // An ammunition item missing from the balance adds nothing. For example, stack
                // sizes 20 and 30 give a capacity of 50.
                var aCapacity = 0;
                var aData = mCastle.LeftTower.LevelData;
                var aBalance = mCastle.GameBalance;
                if (aData != null && aBalance != null)
                {
                    var aItem = aBalance.Items.Get(aData.WeaponAmmmoId1);
                    if (aItem != null)
                    {
                        aCapacity += aItem.StackSize;
                    }
                    aItem = aBalance.Items.Get(aData.WeaponAmmmoId2);
                    if (aItem != null)
                    {
                        aCapacity += aItem.StackSize;
                    }
                }
                // A null ammunition cell counts as 0, so cells holding 12 and 5 against a capacity
                // of 50 show "17/50".
                var aCount = 0;
                aCount += mCastle.AmmunitionCell1 != null ? mCastle.AmmunitionCell1.ItemCount : 0;
                aCount += mCastle.AmmunitionCell2 != null ? mCastle.AmmunitionCell2.ItemCount : 0;
                aAmountText = string.Format("{0}/{1}", aCount, aCapacity);
            }
            if (mDescriptionLabel != null)
            {
                mDescriptionLabel.TextId = aDescriptionId;
            }
            if (mAmountLabel != null)
            {
                mAmountLabel.Text = aAmountText;
            }
        }
    }
}
