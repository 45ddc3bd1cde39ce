/*
 * A list of item packs that are taken from and returned to the shared ItemPackPool. Fill clears
 * the list, shuffles the candidate chances, filters and rolls each one, and appends copies of the
 * winners. Resize, AddLast and RemoveLast grow or shrink the list through the pool, and Multilply
 * scales the counts in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Collections;
using Engine.Storage.Collections;

namespace Quavetro.Game.Items
{
    public class ItemSet : Engine.Storage.Collections.List<ItemPack>
    {
        public ItemSet()
            : base(true)
        { }

        protected override void DisposeItem(ItemPack thePack)
        {
            base.DisposeItem(thePack);
            // Packs handed to DisposeItem go back to the shared pool after the base disposal.
            ItemPackPool.Singleton.Free(thePack);
        }

        public void Resize(int theCount)
        {
            if (theCount == this.Count)
            {
                return;
            }

            // At most one of these loops does work: growing appends pooled packs, and shrinking
            // removes from the end, so going from 5 to 3 removes indices 4 then 3.
            for (int i=this.Count; i<theCount; ++i)
            {
                this.Add(ItemPackPool.Singleton.Allocate());
            }

            for (int i = this.Count - 1; i >= theCount; --i)
            {
                this.RemoveAt(i);
            }
        }

        public ItemPack AddLast()
        {
            ItemPack aNewItem = ItemPackPool.Singleton.Allocate();
            Add(aNewItem);
            return aNewItem;
        }

        public bool RemoveLast()
        {
            if (this.Count == 0)
            {
                return false;
            }
            int lastItemIndex = this.Count - 1;
            ItemPack theLastItem = mItems[lastItemIndex];
            RemoveAt(lastItemIndex);           
            ItemPackPool.Singleton.Free(theLastItem);

            return true;
        }

        public void Multilply(float theValue)
        {
            for (int i = this.Count - 1; i >= 0; --i)
            {
                // The cast truncates toward zero, so count 3 times 0.5 becomes 1, and any factor
                // below 1 can turn a count of 1 into 0.
                mItems[i].ItemCount = (int)(mItems[i].ItemCount * theValue); 
            }
        }

        public void Fill(IEnumerable<ItemChance> theEnumerable, Func<ItemChance, bool> fnBeforeFilter = null, Func<ItemChance, bool> fnAfterFilter = null)
        {
            // A null source returns before Clear, so the existing contents are kept.
            if (theEnumerable == null)
            {
                return;
            }

            Clear();
            // One temporary pack receives every roll and is freed at the end; each winner is
            // copied into a fresh pooled pack, which is why the temporary can be reused.
            ItemPack tempItemPack = ItemPackPool.Singleton.Allocate();

            // Sorting by freshly generated GUIDs shuffles the candidates, so which ones win a
            // stateful filter such as the rarity filter varies from one fill to the next.
            IEnumerable<ItemChance> random =
                from t in theEnumerable
                select new { Index = Guid.NewGuid(), Value = t } into p
                orderby p.Index
                select p.Value;

            foreach (ItemChance chance in random)
            {
                // Пропускаем
                if (fnBeforeFilter != null)
                {
                    if (!fnBeforeFilter(chance))
                    {
                        continue;
                    }
                }

                // The before filter runs without rolling, while the after filter sees only chances
                // whose roll succeeded, so a rarity filter used afterwards is claimed only by an
                // item that actually dropped.
                if (chance.TryGetItem(tempItemPack))
                {
                    // Проверяем, соответствует ли элемент заданным типам
                    if (fnAfterFilter != null)
                    {
                        if (!fnAfterFilter(chance))
                        {
                            continue;
                        }
                    }

                    AddLast().Copy(tempItemPack);
                }
            }

            ItemPackPool.Singleton.Free(tempItemPack);
        }
    }
}
