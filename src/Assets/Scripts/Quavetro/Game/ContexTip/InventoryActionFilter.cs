/*
 * Decides which inventory context actions are offered for the current selection. Each public
 * method is a filter that checks the shop, chest or hero mode, the selected cell's item or pack,
 * and what the player is carrying. It sets mIsEnabled to true only when every condition passes. No
 * method here sets it back to false, so an early return simply leaves the action off. The buy and
 * sort checks also read the player from GameSession.
 */
using System;
using UnityEngine;
using Engine.UI.Forms;
using Engine.Components;
using Engine.UI;
using Assets.Scripts.Quavetro.Game.ContexTip;
using Quavetro.Game.Storages;
using Quavetro.Game.UI;
using Quavetro.Game.Inventories;
using Quavetro.Game.Packs;
using Quavetro.Game.Utils;
using Quavetro.Game.Settings;
using Quavetro.Game.Players;
using static Quavetro.Game.Kernel;
using Quavetro.Game.UI.Forms;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class InventoryActionFilter : InventoryContextBase
    {
        /// <summary>
        /// Enables as soon as any item is selected, whatever the mode or the carried pack.
        /// </summary>
        public void FilterAnyItem()
        {
            //show actions for any selected item
            Item item = SelectedInventoryItem();
            if (item == null)
                return;

            mIsEnabled = true;
        } 
    
        /// <summary>
        /// Taking requires a non-shop view, an item under the cursor and nothing already carried.
        /// </summary>
        public void ItemTakeAll()
        {
            if (ShopMode())
                return;

            Item item = SelectedInventoryItem();
            if (item == null)
                return;

            //if we already carry something - cant pick up
            Pack carried = CarriedItem();
            if (carried != null)
                return;

            mIsEnabled = true;
        } 

        public void ItemTakeHalf()
        {
            if (ShopMode())
                return;

            Pack pack = SelectedInventoryItemPack();
            // A one-item pack never enables take-half; at least two items are needed.
            if (pack == null || pack.ItemCount < 2)
                return;

            //if we already carry something - cant pick up
            Pack carried = CarriedItem();
            if (carried != null)
                return;

            mIsEnabled = true;
        }
        
        public void ItemPutAll()
        {
            if (ShopMode())
                return;

            //if try to put to already filled
            Item item = SelectedInventoryItem();
            if (item != null)
                return;

            //do actual carried item test
            Pack carried = CarriedItem();
            if (carried == null)
                return;
            
            mIsEnabled = true;
        }  
   
        public void ItemPutOne()
        {
            if (ShopMode())
                return;
            //if try to put to already filled
            Item item = SelectedInventoryItem();
            if (item != null)
                return;
            
            //check if pack is valid (can not be empty)
            Pack carried = CarriedItem();
            // A carried pack of just one item never enables put-one; it must hold two or more.
            if (carried == null || carried.ItemCount < 2)
                return;

            mIsEnabled = true;
        }   
        
        /// <summary>
        /// Swap needs both a selected item and a carried pack, the combination that the take and
        /// put filters each exclude.
        /// </summary>
        public void ItemSwap()
        {
            if (ShopMode())
                return;

            //do we select a cell?
            Item item = SelectedInventoryItem();
            if (item == null)
                return;

            //do actual carried item test
            Pack carried = CarriedItem();
            if (carried == null)
                return;

            mIsEnabled = true;
        }

        /// <summary>
        /// Uses the same conditions as ItemTakeAll: outside the shop, an item selected, and hands
        /// empty.
        /// </summary>
        public void ItemDrop()
        {
            //shop doesnt have
            if (ShopMode())
                return;

            Item item = SelectedInventoryItem();
            if (item == null)
                return;

            Pack carried = CarriedItem();
            if (carried != null)
                return;

            mIsEnabled = true;
        }
        /// <summary>
        /// Offered only in chest mode, and only for a selected pack that holds items.
        /// </summary>
        public void FilterMoveFullStack()
        {
            if (!ChestMode())
                return;

            Pack pack = SelectedInventoryItemPack();
            if (pack == null || pack.IsEmpty)
                return;

            mIsEnabled = true;
        }
        public void FilterEat()
        {
            if (!HeroMode())
                return;

            Item item = SelectedInventoryItem();
            if (item == null)
                return;

            // Both the Food and Eat item types count as edible.
            if (item.Type == ItemType.Food || item.Type == ItemType.Eat)
                mIsEnabled = true;
        }

        public void FilterDrink()
        {
            if (!HeroMode())
                return;

            Item item = SelectedInventoryItem();
            if (item == null)
                return;

            if (item.Type == ItemType.Potion)
                mIsEnabled = true;
        }

        public void FilterEquip()
        {
            if (!HeroMode())
                return;

            Item item = SelectedInventoryItem();
            if (item == null)
                return;

            // This one item id is enabled directly, ahead of the type check below.
            if (item.Id == "ID_525")
            {
                mIsEnabled = true;
                return;
            }
            
            // Equip accepts every listed type, including consumables and the four types that
            // FilterActivate also accepts.
            if (
                item.Type == ItemType.Armor ||
                item.Type == ItemType.Weapon ||
                item.Type == ItemType.Ammunition ||
                item.Type == ItemType.Food ||
                item.Type == ItemType.Potion ||
                item.Type == ItemType.Eat ||
                item.Type == ItemType.Trap ||
                item.Type == ItemType.Lamp ||
                item.Type == ItemType.Scroll ||
                item.Type == ItemType.Pet
                )
                mIsEnabled = true;
        }

        public void FilterActivate()
        {
            if (!HeroMode())
                return;

            Item item = SelectedInventoryItem();
            if (item == null)
                return;

            if (item.Id == "ID_525")
            {
                mIsEnabled = true;
                return;
            }

            if (item.Type == ItemType.Trap || item.Type == ItemType.Lamp || 
                item.Type == ItemType.Scroll || item.Type == ItemType.Pet)
                mIsEnabled = true;
        }

        public void FilterBuyOnAll()
        {
        }

        public void FilterBuyOne()
        {
            if (!ShopMode())
                return;

            Item item = SelectedInventoryItem();
            if (item == null)
                return;

            Player player = GameSession.Actors.Player;
            int cost = player.GetBuyItemCost(item);
            // Money equal to the cost is enough. With 50 money and a cost of 50 the action is
            // enabled; with 49 it is not.
            if (player.Money < cost)
                return;

            mIsEnabled = true;
        }

        public void FilterSellOne()
        {
            if (!ShopMode())
                return;

            Pack pack = SelectedInventoryItemPack();
            if (pack == null || pack.ItemCount <= 0)
                return;

            mIsEnabled = true;
        }

        public void FilterSellAll()
        {
            if (!ShopMode())
                return;

            Pack pack = SelectedInventoryItemPack();
            // Sell-all needs at least two items, so a single-item pack offers only sell-one.
            if (pack == null || pack.ItemCount <= 1)
                return;

            mIsEnabled = true;
        }
        public void FilterInventoryTab()
        {
            // Looks for the hero form on this same GameObject; the action is shown only while its
            // sheet index is 3.
            HeroForm form = GetComponent<HeroForm>();
            if (form == null)
                return;

            if (form.SheetIndex != 3)
                return;

            mIsEnabled = true;
        }

        public void FilterSort()
        {
            CellView cell = SelectedInventoryCell();
            if (cell == null || cell.Cell == null || cell.Cell.Storage == null)
                return;

            // Shop storages never offer sorting, matching the guard in
            // InventoryActions.SortByIndex.
            if (GameSession.Actors.Player.IsShopStorage(cell.Cell.Storage.Id))
                return;

            mIsEnabled = true;
        }
    }
}
