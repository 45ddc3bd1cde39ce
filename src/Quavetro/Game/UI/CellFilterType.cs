/*
 * Accepts a dropped pack when its item type appears in the inspector-set type list. The game
 * balance is resolved once at construction.
 */
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine;
using Engine.Attributes;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.UI
{
    [RequireComponent(typeof(CellView))]
    [RequireComponent(typeof(CellTransfer))]
    public class CellFilterType : CellFilter
    {
		[SerializeField] private List<ItemType> mItemTypes = new List<ItemType> ();
        private GameBalance mGameBalance;

        public CellFilterType()
        {
            DContainer.TryResolve(out mGameBalance);
        }

        public override bool DropFilter(CellTransfer theTransfer, Pack thePack)
        {
            // This returns true before CanDrop is read, so a missing balance or a null pack
            // accepts the drop even when CanDrop is false.
            if (mGameBalance == null || thePack == null)
            {
                return true;
            }
            if (!mCanDrop)
            {
                return false;
            }
            return mItemTypes.Contains(thePack.Type);
        }
    }
}
