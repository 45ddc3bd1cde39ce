/*
 * Context-tip actions that move item packs between a chest's storage and the player's bags, either
 * the selected pack or every pack in one direction. A source cell is cleared only when the
 * receiving side reports it took the pack's full item count; otherwise the pack stays in its cell.
 */
using UnityEngine;
using Quavetro.Game.UI;
using Quavetro.Game;
using Quavetro.Game.Players;
using Quavetro.Game.Packs;
using Engine.Common;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Forms;
using Engine.Carrier;
using Quavetro.Game.UI.Hero;
using Quavetro.Game.Storages;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class ChestActions : InventoryContextBase
    {
        public ChestActions()
        {
        }

        public void MoveFullStack()
        {
            var pack = SelectedInventoryItemPack();
            if (pack == null)
                return;

            var player = Kernel.GameSession.Actors.Player;
            if (player == null || player.Inventory == null)
                return;

            // The count is read before AddPackToBags so the check below compares against the pack
            // as it was; with 10 items and 7 moved, the cell keeps its pack.
            var packCount = pack.ItemCount;
            var moved = player.Inventory.AddPackToBags(pack);
            var cell = SelectedInventoryCell();
            if (cell != null && packCount == moved)
                cell.RemovePack();
        }

        public void TakeFullStack()
        {
            var item = SelectedInventoryItem();
            if (item == null)
                return;

            // Hands the whole selected stack to the carrier manager rather than moving it straight
            // into a storage.
            Kernel.CarrierManager.Take(Manager.Portion.All);
        }


        public void PutAll()
        {
            var form = Kernel.ContextTips.Form as ChestsForm;
            if (form == null)
                return;

            var view = form.GetComponentInChildren<BagsView>();
            if (view == null || view.BagIndex == 5)
                return;

            var chestStorage = form.Storage;
            if (chestStorage == null)
                return;

            // Walks every cell view under the bags view and offers each non-empty pack to the
            // chest.
            var cells = view.GetComponentsInChildren<CellView>();
            foreach (var cell in cells)
            {
                if (!cell.IsEmpty)
                {
                    var packCount = cell.Pack.ItemCount;
                    var added = chestStorage.AddPack(cell.Pack);
                    if (added >= packCount)
                        cell.RemovePack();
                }
            }
        }

        public void TakeAll()
        {
            var form = Kernel.ContextTips.Form as ChestsForm;
            if (form == null)
                return;

            var chestStorage = form.Storage;
            if (chestStorage == null)
                return;

            Player player = Kernel.GameSession.Actors.Player;
            if (player == null)
                return;

            // Enumerates the chest storage's cells and offers each non-empty pack to the player's
            // bags.
            foreach (Cell cell in chestStorage)
            {
                if (cell != null && !cell.IsEmpty && cell.Pack != null)
                {
                    int packCount = cell.Pack.ItemCount;
                    int added = player.Inventory.AddPackToBags(cell.Pack);
                    if (added >= packCount)
                        cell.RemovePack();
                }
            }
        }
    }
}
