/*
 * Keeps a stack of reusable reference objects in an array. Free pushes an item and then calls
 * FreeItem, which disposes any IDisposable. Allocate pops the most recently freed item and calls
 * Expose on an IResettable, or builds a new one through AllocateItem when the stack is empty. The
 * array only grows, by half plus two. Dispose disposes every stored item and drops the array.
 */
using System;

namespace Engine.Collections
{
    //================================================================================
    // Требование организовать стек для временного хранения объектов.
    public class Pool<TItem> : IDisposable where TItem : class, new()
    {
        protected TItem[] mItems;
        protected int mCount;

        //-------------------------------------------------
        public Pool()
        {
        }

        public Pool(int theCapacity)
        {
            SetCapacity(theCapacity);
        }

        public int Capacity { get { return mItems != null ? mItems.Length : 0; } set { SetCapacity(value); } }

        public int Count { get { return mCount; } }

        //-------------------------------------------------
        public virtual TItem Allocate()
        {
            TItem aRetItem = null;

            if (this.mCount > 0)
            {
                // Items come back in last-in, first-out order. The emptied slot is nulled so the
                // pool no longer references a handed-out item.
                aRetItem = this.mItems[--this.mCount];
                this.mItems[this.mCount] = null;

                Common.IResettable aResettable = aRetItem as Common.IResettable;
                if (aResettable != null) aResettable.Expose();
            }
            else
            {
                aRetItem = this.AllocateItem();
            }

            return aRetItem;
        }

        public virtual void Free(TItem theItem)
        {
            if (theItem == null) return;

            // Growth example: a count of 0 gives capacity 2, 2 gives 5, and 5 gives 9.
            if (this.mItems == null || this.mItems.Length <= mCount)
            {
                this.SetCapacity(mCount + (mCount >> 1) + 2);
            }
            
            this.mItems[mCount++] = theItem;

            // FreeItem runs after the item is stored, so a pooled IDisposable is disposed while it
            // sits in the pool. Expose on Allocate is the matching hook for reuse.
            this.FreeItem(theItem);
        }

        // -------------------------------------------------
        public virtual TItem AllocateItem()
        {
            return new TItem();
        }

        public virtual void FreeItem(TItem theItem)
        {
            IDisposable aItem = theItem as IDisposable;
            if (aItem != null) aItem.Dispose();
        }

        //-------------------------------------------------
        public void SetCapacity(int theCapacity)
        {
            // Never shrinks, and negative values are ignored, so existing entries are never cut
            // off.
            if (this.mItems != null && this.mItems.Length >= theCapacity || theCapacity < 0)
            {
                return;
            }
            
            Array.Resize(ref this.mItems, theCapacity);
        }

        // -------------------------------------------------
        public void Dispose()
        {
            if (mItems != null)
            {
                for (int i = 0, n = mItems.Length; i < n; i++)
                {
                    IDisposable aItem = mItems[i] as IDisposable;
                    if (aItem != null) aItem.Dispose();

                    mItems[i] = null;
                }

                mItems = null;
            }
            
            mCount = 0;
        }

        // -------------------------------------------------
        private bool Contains(TItem theItem)
        {
            for (int i = 0, n = mItems.Length; i < n; i++)
            {
                if (Object.ReferenceEquals(theItem, mItems[i])) return true;
            }

            return false;
        }
    }
    //================================================================================
}
