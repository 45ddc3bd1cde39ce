/*
 * Displays one storage slot by mirroring a child CellView's item id and count, showing them as a
 * count/capacity label plus the item name, and notifying subscribers after each refresh. Changes
 * arrive either from the CellView's ChangeEvent or from the public setters, which only raise dirty
 * flags. UpdateState runs every frame from Update and also directly from the ItemCount setter; it
 * rewrites the labels once per change and then fires ChangeEvent. ExecuteInEditMode makes the same
 * per-frame refresh run in the editor.
 */
using Engine.Components.Extenstions;
using Engine.UI;
using UnityEngine;


namespace Quavetro.Game.UI.Minibuilding
{
    [ExecuteInEditMode]
    public class SlotComponent : MonoBehaviour
    {
        //! Делегат события изменения слота
        public delegate void EventHandler(SlotComponent theCell);

        //! Событие на изменения слота
        public event EventHandler ChangeEvent
        {
            add
            {
                // Removing before adding keeps each handler registered at most once, so
                // subscribing the same handler twice still yields a single call per change.
                mChangeEvent -= value;
                mChangeEvent += value;
            }
            remove
            {
                mChangeEvent -= value;
            }
        }

        /// <summary>
        /// Starts as the text NULL, so assigning any other id, null included, raises the id flag.
        /// </summary>
        private string mItemId = "NULL";


        //! Кол-во предметов в слоте
        private int mItemCount = 0;


        //! Вместимость слота
        int mItemCapacity = 0;

        //! Компонент иконки
        private CellView mCell = null;

        //! Компонент количества предметов в слоте
        private TextLabel mQuantityLabel = null;

        //! Компонент описания слота
        private TextLabel mDescriptionLabel = null;

        //! Invalidate data flag
        private bool mInvalidItemId = false;

        //! Invalidate count flag
        private bool mInvalidItemCount = false;


        //! Делегат события изменения слота
        private EventHandler mChangeEvent = null;



        public string ItemId
        {
            get { return mItemId; }
            set
            {
                if (mItemId != value)
                {
                    mItemId = value;
                    // Unlike ItemCount, this only flags the change; the labels refresh on the next
                    // Update or ItemCount assignment.
                    mInvalidItemId = true;
                }
            }
        }

        public int ItemCount
        {
            get { return mItemCount; }
            set
            {
                if (mItemCount != value)
                {
                    mItemCount = value;
                    mInvalidItemCount = true;
                }

                // Refreshes at once when either flag is set, even if the count itself is
                // unchanged, so a pending id or capacity change is flushed here too.
                if (mInvalidItemCount || mInvalidItemId)
                {
                    UpdateState();
                }
            }
        }
        public int ItemCapacity
        {
            get
            {
                return mItemCapacity;
            }
            set
            {
                if (mItemCapacity != value)
                {
                    mItemCapacity = value;
                    // A capacity change flags the count, since the quantity label shows both
                    // numbers.
                    mInvalidItemCount = true;
                }
            }
        }

        public string Description
        {
            get
            {
                return mDescriptionLabel != null ? mDescriptionLabel.Text : string.Empty;
            }
            set
            {
                if (mDescriptionLabel != null)
                {
                    // Writes the label directly; the next refresh with a raised flag replaces this
                    // text with the cell's item name.
                    mDescriptionLabel.Text = value;
                }
            }
        }
        public string DescriptionId
        {
            get
            {
                return mDescriptionLabel != null ? mDescriptionLabel.TextId : string.Empty;
            }
            set
            {
                if (mDescriptionLabel != null)
                {
                    mDescriptionLabel.TextId = value;
                }
            }
        }


        public string QuantityText
        {
            get
            {
                return mQuantityLabel != null ? mQuantityLabel.Text : string.Empty;
            }
            set
            {
                if (mQuantityLabel != null)
                {
                    mQuantityLabel.Text = value;
                }
            }
        }


        public CellView Cell
        {
            get { return mCell; }
        }
        #region COMPONENT messages


        // Инициализация промежуточного представления поля
        private void Awake()
        {
            // The CellView is taken from the children and subscribed to once, so cell changes flow
            // into ItemId and ItemCount; the labels are looked up by the child names Quantity and
            // Description.
            mCell = GetComponentInChildren<CellView>();
            if (mCell != null)
            {
                mCell.ChangeEvent+=OnCellChanged;
            }

             mQuantityLabel = gameObject.FindRecursive<TextLabel>("Quantity");


            mDescriptionLabel = gameObject.FindRecursive<TextLabel>("Description");
        }

        private void Update()
        {
            UpdateState();
        }

        private void OnDestroy()
        {
            if (mCell != null)
            {
                // Unsubscribing from the cell and dropping the handlers stops the cell from
                // calling back into a destroyed slot.
                mCell.ChangeEvent-=OnCellChanged;
                mCell = null;
            }

            mQuantityLabel = null;
                mDescriptionLabel = null;

            mChangeEvent = null;
        }
        #endregion

        private void OnCellChanged(CellView theCell)
        {
            // The id is set first, so the immediate UpdateState in the ItemCount setter sees both
            // changes in one refresh.
            ItemId = theCell.PackId;
            ItemCount = theCell.ItemCount;

        }

        public void UpdateState()
        {
            // Nothing runs, including the child updates and the change event, until a setter has
            // raised a flag.
            bool aIsInvalid = mInvalidItemCount || mInvalidItemId;
            if (!aIsInvalid)
                return;

            // Обновляем все состояния
            if (mInvalidItemCount || mInvalidItemId)
            {
                // Flags are cleared first; both labels are rewritten whichever flag was set.
                mInvalidItemId = false;
                mInvalidItemCount = false;

                if (mQuantityLabel != null)
                {
                    // For 3 items in a slot of capacity 10 the label reads 3/10.
                    mQuantityLabel.Text = string.Format("{0}/{1}", ItemCount, mItemCapacity);
                }

                if (mDescriptionLabel != null)
                {
                    mDescriptionLabel.Text = mCell != null? mCell.GetItemName():string.Empty;
                }

            }


            if (mCell != null)
            {
                // Child views get their own UpdateState in this same pass, after the texts are
                // set.
                mCell.UpdateState();
            }

            if (mQuantityLabel != null)
            {
                mQuantityLabel.UpdateState();
            }

            if (mDescriptionLabel != null)
            {
                mDescriptionLabel.UpdateState();
            }

            // Вызов обработчика события изменения
            if (mChangeEvent != null)
            {
                // Subscribers are told only after a real change has been shown, and this slot is
                // passed to them.
                mChangeEvent(this);
            }

        }
    }
}
