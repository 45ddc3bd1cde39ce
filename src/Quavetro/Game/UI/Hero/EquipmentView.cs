/*
 * Shows an actor's equipment storage as storage cells. Setting a different Actor invalidates the
 * view's state. OnUpdateState then points the storage at that actor's equipment, or at none, and
 * gives each cell the actor's tag evaluator. OnExpose hooks description and transfer-cancel
 * handlers into every cell, and OnDispose unhooks them and drops the actor.
 */
using System;
using Engine.Common;
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using UnityEngine;

namespace Quavetro.Game.UI.Hero
{
    public class EquipmentView : StorageView
    {
        private Actor mActor;
        public Actor Actor
        {
            get { return this.mActor; }
            set
            {
                // Assigning the same actor again does not invalidate the view.
                if (this.mActor != value)
                {
                    this.mActor = value;
                    this.InvalidateState();
                }
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            this.Foreach(delegate(UI.CellView theCell)
            {
                theCell.SetDescriptionHandler(GetCellDescription);
                CellTransfer transfer = theCell.GetComponent<CellTransfer>();
                if (transfer != null)
                {
                    transfer.CancelEvent += OnTransferCancel;
                }
            });
        }

        protected override void OnDispose()
        {
            this.Foreach(delegate(UI.CellView theCell)
            {
                theCell.TagHandler = null;
                theCell.SetDescriptionHandler(null);
                CellTransfer transfer = theCell.GetComponent<CellTransfer>();
                if (transfer != null)
                {
                    transfer.CancelEvent -= OnTransferCancel;
                }
            });
            this.mActor = null;
            base.OnDispose();
        }

        protected override void OnUpdateState()
        {
            // Assigned before the base call, so the base update runs against this actor's
            // equipment storage, or null without an actor.
            this.Storage = this.mActor != null ? this.mActor.Inventory.GetStorage(Inventory.StorageType.Equipment) : null;
            base.OnUpdateState();
            this.Foreach(delegate(UI.CellView theCell)
            {
                // Without an actor, every cell gets a null tag handler.
                theCell.TagHandler = this.mActor != null ? mActor.EvalTag : (Engine.Common.TagProccessor.TagHandler)null;
            });
        }

        private void OnTransferCancel(CellTransfer theTransfer, Packs.Pack thePack)
        {
            if (this.mActor != null)
            {
                // A cancelled transfer gives the pack back to the actor, who adds or drops it.
                // With no actor the pack is left alone.
                this.mActor.AddOrDropPack(thePack);
            }
        }

        private string GetCellDescription(UI.CellView theCell)
        {
            if (theCell == null || theCell.Pack == null)
            {
                return String.Empty;
            }
            // Uses the actor's sell price when an actor is set, otherwise the item's own Cost. For
            // a cost of 120, a line "{COST_COUNT_1}: 120" in colour with a coin sprite is appended
            // to the item description.
            int cost = this.mActor != null ? this.mActor.GetSellItemCost(theCell.Item) : theCell.Item.Cost;
            string text = theCell.Pack.GetItemDescription();
            text += "\n{COST_COUNT_1}: <#FECA42>" + cost + "</color> <sprite name=\"coins\">";
            return text;
        }
    }
}
