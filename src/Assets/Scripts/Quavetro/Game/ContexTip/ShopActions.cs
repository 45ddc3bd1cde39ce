/*
 * Performs buying and selling on the selected shop cell through the game session's player. Each
 * method first requires a cell with a pack and a player with an inventory. It then uses the count
 * that the player's sell or buy call returns to update the cell: clearing it, trimming it, or
 * putting back a split-off item.
 */
using System.Collections.Generic;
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
    public class ShopActions : InventoryContextBase
    {
        public void SellAll()
        {
            CellView cellView = SelectedInventoryCell();
            if (cellView == null || cellView.Pack == null)
                return;

            Pack pack = cellView.Pack;
            Player player = GameSession.Actors.Player;
            if (player == null || player.Inventory == null)
                return;

            // With 5 items and 3 sold, the cell keeps a pack of 2; selling 5 or more clears it.
            int sold = player.SellPack(pack);
            if (sold >= pack.ItemCount)
                cellView.RemovePack();
            else
                cellView.Pack.Remove(sold);
        }

        public void SellOne()
        {
            CellView cellView = SelectedInventoryCell();
            if (cellView == null || cellView.Pack == null)
                return;

            Pack pack = cellView.Pack;
            Player player = GameSession.Actors.Player;
            if (player == null || player.Inventory == null)
                return;

            // Sub splits one item off into its own pack for selling; if none of it sells, that
            // item is added back to the cell.
            Pack subPack = pack.Sub(1);
            int sold = player.SellPack(subPack);
            if (sold == 0)
                cellView.AddPack(subPack);
        }

        public void BuyOnall()
        {
            CellView cellView = SelectedInventoryCell();
            if (cellView == null || cellView.Pack == null)
                return;

            Pack pack = cellView.Pack;
            Player player = GameSession.Actors.Player;
            if (player == null || player.Inventory == null)
                return;

            // Caps the purchase at what the player can buy. With 8 items on offer and enough for
            // only 3, three are bought and the cell keeps its pack.
            int howMuch = player.HowManyItemICanBuy(pack.ItemId, pack.ItemCount);
            if (howMuch >= 1)
            {
                //limit item count to maximum
                int itemCount = pack.ItemCount;
                int bought = player.BuySubPack(pack, howMuch);
                if (bought >= itemCount)
                    cellView.RemovePack();
            }
        }
        
        public void BuyOne()
        {
            CellView cellView = SelectedInventoryCell();
            if (cellView == null || cellView.Pack == null)
                return;

            Pack pack = cellView.Pack;
            Player player = GameSession.Actors.Player;
            if (player == null || player.Inventory == null)
                return;

            int howMuch = player.HowManyItemICanBuy(pack.ItemId, pack.ItemCount);
            if (howMuch >= 1)
            {
                //limit item count to maximum
                int itemCount = pack.ItemCount;
                int bought = player.BuySubPack(pack, 1);
                if (bought >= itemCount)
                    cellView.RemovePack();
            }
        }
    }
}
