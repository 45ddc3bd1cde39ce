/*
 * Carries out inventory context actions once they are chosen. Most act on the selected cell
 * through the game session's player; the characteristics actions act on a child view instead.
 * Equip, use and move-stack do nothing in shop mode. Moving a full stack works only while the
 * context tips' form is a chest form.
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
using Quavetro.Game.UI.Hero;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class InventoryActions : InventoryContextBase
    {
        public void ShowCharacteristics()
        {
            // Searches this object and its children; if no view is found, show and hide do
            // nothing.
            CharacteristicsView view = GetComponentInChildren<CharacteristicsView>();
            if (view != null)
                view.ShowCharacteristics(true);
        }
        public void HideCharacteristics()
        {
            CharacteristicsView view = GetComponentInChildren<CharacteristicsView>();
            if (view != null)
                view.ShowCharacteristics(false);
        }

        public void ItemEquip()
        {
            if (ShopMode())
                return;

            CellView cellView = SelectedInventoryCell();
            if (cellView != null)
                GameSession.Actors.Player.EquipCell(cellView.Cell);
        }

        public void ItemUse()
        {
            if (ShopMode())
                return;

            CellView cellView = SelectedInventoryCell();
            if (cellView != null)
                GameSession.Actors.Player.UseCell(cellView.Cell);
        }

        public void ItemTakeOff()
        {
            CellView cellView = SelectedInventoryCell();
            if (cellView != null)
                GameSession.Actors.Player.TakeOffEquipment(cellView.Cell);
        }

        public void SortByIndex()
        {
            CellView cellView = SelectedInventoryCell();
            // Shop storages are left unsorted.
            if (cellView != null && !GameSession.Actors.Player.IsShopStorage(cellView.Cell.Storage.Id))
                cellView.Cell.Storage.SortByIndex();
        }

        public void MoveFullStack()
        {
            if (ShopMode())
                return;

            CellView cellView = SelectedInventoryCell();
            if (cellView == null || cellView.IsEmpty)
                return;

            Pack pack = cellView.Pack;
            if (pack == null)
                return;

            //check current form - supports only chests
            ChestsForm form = global::Quavetro.Game.Kernel.ContextTips.Form as ChestsForm;
            if (form == null)
                return;

            Storage storage = form.Storage;
            if (storage == null)
                return;

            //move pack between cells
            int packCount = pack.ItemCount;
            int added = storage.AddPack(pack);
            if (added == packCount)
                cellView.RemovePack();
        }
    }
}
