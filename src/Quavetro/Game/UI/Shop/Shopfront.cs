/*
 * Shop storage view whose cells show buy prices and charge or credit the player on transfers.
 * OnExpose attaches a description handler, a tag handler, take and drop events and a take limit to
 * each cell. OnDispose removes the same handlers before calling the base. Taking from the shop
 * subtracts the buy cost times the count, and dropping into it adds the sell cost times the count.
 * Both record achievement ID_6028 with the amount.
 */
using Quavetro.Game.Packs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Engine;
using TMPro;
using UnityEngine;

namespace Quavetro.Game.UI.Shop
{
    public class Shopfront : StorageView
    {
        /// <summary>
        /// Resolved once, in the constructor.
        /// </summary>
        private readonly IGameSession mGameSession;

        public Shopfront()
        {
            DContainer.TryResolve(out mGameSession);
        }

        protected override void OnExpose()
        {
            // The base runs first, then the shop handlers are attached to each cell.
            base.OnExpose();

            foreach (var aCell in mCells)
            {
                if (aCell == null)
                {
                    continue;
                }

                aCell.SetDescriptionHandler(GetCellDescription);
                aCell.TagHandler = mGameSession.Actors.Player.EvalTag;

                var aTransfer = aCell.GetComponent<CellTransfer>();
                if (aTransfer != null)
                {
                    aTransfer.TakeEvent += OnTransferTake;
                    aTransfer.DropEvent += OnTrasnferDrop;
                    aTransfer.SetTakeLimitHandler(OnTakeLimit);
                }
            }
        }

        protected override void OnDispose()
        {
            foreach (var aCell in mCells)
            {
                if (aCell == null)
                {
                    continue;
                }

                aCell.SetDescriptionHandler(null);
                aCell.TagHandler = null;

                var aTransfer = aCell.GetComponent<CellTransfer>();
                if (aTransfer != null)
                {
                    // Removing the same method groups that OnExpose added stops a later expose
                    // from subscribing the handlers twice.
                    aTransfer.TakeEvent -= OnTransferTake;
                    aTransfer.DropEvent -= OnTrasnferDrop;
                    aTransfer.SetTakeLimitHandler(null);
                }
            }

            // The base is disposed last, the reverse of the order in OnExpose.
            base.OnDispose();
        }

        private string GetCellDescription(CellView theCell)
        {
            if (theCell == null || theCell.Pack == null)
            {
                return string.Empty;
            }

            var pack = theCell.Pack;
            var cost = mGameSession.Actors.Player.GetBuyItemCost(pack.Item);
            var aDescription = pack.GetItemDescription();

            // For a cost of 25, this appends a new line with "{COST_COUNT_1}: 25" in colour
            // #FECA42, followed by a coins sprite, using TextMeshPro rich text.
            aDescription += "\n{COST_COUNT_1}: <#FECA42>" + cost + "</color> <sprite name=\"coins\">";
            return aDescription;
        }

        private void OnTransferTake(CellTransfer theTransfer, Item thePack, int theCount)
        {
            var aPlayer = mGameSession.Actors.Player;
            if (thePack == null || aPlayer == null)
            {
                return;
            }

            // For example, a buy cost of 10 and a count of 3 takes 30 from Money. This handler
            // does not check the balance; OnTakeLimit does that.
            var cost = mGameSession.Actors.Player.GetBuyItemCost(thePack) * theCount;
            mGameSession.Actors.Player.Money -= cost;
            mGameSession.Statistics.AddAchievment(aPlayer, AchievmentType.ID_6028, cost);
        }

        private void OnTrasnferDrop(CellTransfer theTransfer, Item theItem, int theCount)
        {
            var aPlayer = mGameSession.Actors.Player;
            if (theItem == null)
            {
                return;
            }

            // For example, a sell cost of 4 and a count of 2 adds 8. Selling feeds the same
            // achievement type as buying.
            var cost = mGameSession.Actors.Player.GetSellItemCost(theItem) * theCount;
            mGameSession.Actors.Player.Money += cost;
            mGameSession.Statistics.AddAchievment(aPlayer, AchievmentType.ID_6028, cost);
        }

        private int OnTakeLimit(CellTransfer thetransfer, int thecount)
        {
            if (thetransfer == null || thetransfer.Cell == null || thetransfer.Cell.Item == null)
            {
                return 0;
            }

            var aPack = thetransfer.Cell.Pack;
            var aPlayer = mGameSession.Actors.Player;
            var cost = aPlayer.GetBuyItemCost(aPack.Item);

            // The requested count is ignored: the limit is 1 if the player can pay one unit's buy
            // cost, otherwise 0. For example, Money 9 and a cost of 10 gives 0.
            if (aPlayer.Money < cost)
            {
                return 0;
            }

            return 1;
        }
    }
}
