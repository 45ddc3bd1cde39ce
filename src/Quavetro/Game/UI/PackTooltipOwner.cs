/*
 * Shows and hides a shared pack tooltip when its cell is hovered or selected, but only while the
 * cell holds a non-empty pack. Awake finds the tooltip in a parent, or through a parent
 * PackTooltipRef, and subscribes to the cell's change event. OnDestroy removes that subscription.
 * If the cell changes while this owner holds the tooltip, the tooltip is told to refresh.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Engine.Attributes;
using Quavetro.Game.Packs;

namespace Quavetro.Game.UI
{
    [RequireComponent(typeof(CellView))]
    public class PackTooltipOwner : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [FieldName("Pack Tooltip")]
        [SerializeField]
        private PackTooltip mTooltip;

        [SerializeField]
        [FieldName("Cell View")]
        private CellView mCellView;

        [SerializeField]
        [FieldName("Show buy cost")]
        private bool mShowBuyCost;

        public bool ShowBuyCost
        {
            get { return mShowBuyCost; }
        }

        public Pack Pack
        {
            get{ return mCellView != null ? mCellView.Pack : null;}
        }

        public bool IsValidData
        {
            // Null or empty packs count as invalid, so such cells neither show nor hide the
            // tooltip.
            get{var aPack = Pack;return aPack != null && !aPack.IsEmpty;}
        }

        private void Awake()
        {
            if(mTooltip == null)
            {
                mTooltip = GetComponentInParent<PackTooltip>();
            }
            // Used when no PackTooltip sits among the parents, such as a tooltip placed elsewhere
            // in the hierarchy.
            if(mTooltip == null)
            {
                var aRef = GetComponentInParent<PackTooltipRef>();
                mTooltip = aRef != null ? aRef.Tooltip : null;
            }
            if(mCellView == null)
            {
                mCellView = GetComponent<CellView>();
            }
            if(mCellView != null)
            {
                mCellView.ChangeEvent += OnCellViewChanged;
            }
        }

        private void OnDestroy()
        {
            mTooltip = null;
            // Unsubscribing stops the cell from calling back into a destroyed component.
            if (mCellView != null)
            {
                mCellView.ChangeEvent -= OnCellViewChanged;
                mCellView = null;
            }
        }

        private void OnCellViewChanged(CellView theCell)
        {
            // Only the current owner refreshes, so changes to other cells that share the tooltip
            // leave it alone.
            if(mTooltip != null && object.ReferenceEquals(mTooltip.Owner, this))
            {
                mTooltip.InvalidateState();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (mTooltip != null && IsValidData)
            {
                mTooltip.Show(this);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (mTooltip != null && IsValidData)
            {
                mTooltip.Hide();
            }
        }

        /// <summary>
        /// Mirrors the pointer handlers, so selection through navigation shows the tooltip as
        /// hovering does.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            if (mTooltip != null && IsValidData)
            {
                mTooltip.Show(this);
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (mTooltip != null && IsValidData)
            {
                mTooltip.Hide();
            }
        }
    }

    /// <summary>
    /// A parent holds the tooltip reference here for owners whose parents lack a PackTooltip.
    /// </summary>
    public class PackTooltipRef : MonoBehaviour
    {
        [SerializeField]
        [FieldName("Pack Tooltip")]
        private PackTooltip mTooltip;

        public PackTooltip Tooltip{get{return mTooltip;}}
    }
}
