/*
 * Base cell filter whose drop and swap checks just return inspector flags and ignore the transfer
 * and pack arguments. Subclasses override DropFilter with item-specific rules.
 */
using UnityEngine;
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;

namespace Quavetro.Game.UI
{
    [RequireComponent(typeof(CellView))]
    [RequireComponent(typeof(CellTransfer))]
    public class CellFilter : MonoBehaviour
	{
		[SerializeField] [Engine.Attributes.FieldName("CanSwap")] protected bool mCanSwap = true;
        [SerializeField] [Engine.Attributes.FieldName("CanDrop")] protected bool mCanDrop = true;

        public bool CanSwap { get { return mCanSwap; } set { mCanSwap = value; } }
        public bool CanDrop { get { return mCanDrop; } set { mCanDrop = value; } }

        public virtual bool DropFilter(CellTransfer theTransfer, Pack thePack)
        {
            return mCanDrop;
        }

        /// <summary>
        /// CellFilterSack, CellFilterCastleWeapon, CellFilterCategory, CellFilterId and
        /// CellFilterType override only DropFilter, so for them swapping depends on mCanSwap alone.
        /// </summary>
        public virtual bool SwapFilter(CellTransfer theTransfer, Pack thePack)
        {
            return mCanSwap;
        }
    }
}
