/*
 * Helpers for context-tip filters on inventory screens. They read the object and form that
 * Kernel.ContextTips currently points at and turn them into the selected cell, its item or pack,
 * the carried pack, and which form is open. Each helper returns null or false when nothing fits
 * rather than throwing, so a subclass only has to test the returned value.
 */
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
    public class InventoryContextBase : ContextActionFilter
    {
        protected CellView SelectedInventoryCell()
        {
            GameObject obj = global::Quavetro.Game.Kernel.ContextTips.ContextObject;
            if (obj == null)
                return null;

            // GetComponent gives null when the context object has no CellView, and that null
            // passes through to both item helpers.
            CellView cell = obj.GetComponent<CellView>();
            return cell;
        }

        protected Item SelectedInventoryItem()
        {
            CellView cell = SelectedInventoryCell();
            if (cell == null)
                return null;

            return cell.Item;
        }

        protected Pack SelectedInventoryItemPack()
        {
            //if we can pickup, get pack
            CellView cell = SelectedInventoryCell();
            // An empty cell yields null here, whereas SelectedInventoryItem returns cell.Item
            // without testing IsEmpty.
            if (cell == null || cell.IsEmpty)
                return null;

            return cell.Pack;
        }

        protected Pack CarriedItem()
        {
            // The as cast yields null both when nothing is carried and when the carried item is
            // not a Pack.
            return CarrierManager.Item as Pack;
        }

        protected bool HeroMode()
        {
            // The mode is decided by the type of the current form, so a form deriving from
            // HeroForm also counts as hero mode.
            HeroForm heroForm = global::Quavetro.Game.Kernel.ContextTips.Form as HeroForm;
            return heroForm != null;
        }

        protected bool ChestMode()
        {
            ChestsForm chestForm = global::Quavetro.Game.Kernel.ContextTips.Form as ChestsForm;
            return chestForm != null;
        }

        protected bool ShopMode()
        {
            ShopNewForm shopNewForm = global::Quavetro.Game.Kernel.ContextTips.Form as ShopNewForm;
            return shopNewForm != null;
        }
    }
}
