/*
 * Decides how a carried Pack may enter a shop cell: drop, append or swap, but never take. Filter
 * clears all four flags and then sets them from the cell's state and the optional mFilter.
 */
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine.Carrier;
using TMPro;
using UnityEngine;

namespace Quavetro.Game.UI
{
    [RequireComponent(typeof(CellView))]
    public class ShopCellTransfer : CellTransfer
    {
        protected override bool Filter(CarrierEventData theEventData)
        {
            var aPack = theEventData.Item as Pack;
            if (mCell == null || aPack == null)
            {
                // Anything that is not a Pack, or a missing cell, is rejected.
                return false;
            }

            theEventData.Swap = false;
            theEventData.Drop = false;
            theEventData.Append = false;
            theEventData.Take = false;

            // A non-empty cell without a Pack logs a warning. It still returns true, with every
            // flag left false.
            if (!mCell.IsEmpty && mCell.Pack == null)
            {
                Debug.LogWarningFormat("Invalid item {0} in the cell '{1}'", mCell.PackId, mCell.Id);
            }
            else if (mCell.IsEmpty || mCell.ItemId == aPack.ItemId)
            {
                // Append is set only when the cell already holds the same ItemId; an empty cell
                // gets a plain drop. With no mFilter, the drop is allowed.
                theEventData.Append = !mCell.IsEmpty && mCell.ItemId == aPack.ItemId;
                theEventData.Drop = mFilter == null || mFilter.DropFilter(this, aPack);
            }
            else
            {
                // For a different item, a swap happens only if mFilter allows it, and the drop is
                // then checked separately.
                var canSwap = mFilter == null || mFilter.SwapFilter(this, aPack);
                if (canSwap)
                {
                    theEventData.Swap = true;
                    theEventData.Drop = mFilter == null || mFilter.DropFilter(this, aPack);
                }
            }

            return true;
        }
    }
}
