/*
 * Accepts a dropped pack only when CanDrop is set and its item id matches an entry of the editable
 * id list, using case-sensitive string equality.
 */
using System.Collections.Generic;
using Quavetro.Game.Packs;
using UnityEngine;

namespace Quavetro.Game.UI
{
    [RequireComponent(typeof(CellView))]
    [RequireComponent(typeof(CellTransfer))]
    public class CellFilterId : CellFilter
    {
		[SerializeField] private List<string> mItemIds = new List<string> ();

        public List<string> ItemIds { get { return mItemIds; } }

        public override bool DropFilter(CellTransfer theTransfer, Pack thePack)
        {
            if (!mCanDrop || thePack == null)
            {
                return false;
            }
            return mItemIds.Contains(thePack.ItemId);
        }

        /// <summary>
        /// Replaces the list contents in place, so the list returned by ItemIds shows the new ids.
        /// </summary>
        public void SetItemIds(string[] theItemIds)
        {
            mItemIds.Clear();
            mItemIds.AddRange(theItemIds);
        }
    }
}
