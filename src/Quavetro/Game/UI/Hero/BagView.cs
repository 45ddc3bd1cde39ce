/*
 * Wires one bag's cells in the same way as the armor view, but its Storage is assigned from
 * outside. Setting Actor only invalidates the view, and the update gives each cell a tag handler
 * bound to that actor. A cancelled drag returns the pack to the actor.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Packs;
using Quavetro.Game.Storages;
using Engine.Common;

namespace Quavetro.Game.UI.Hero {
  public class BagView : StorageView {
    public BagView() {
    }

    private Actor mActor;

    public Actor Actor {
      get {
        return mActor;
      }
      set {
        if (mActor != value) {
          mActor = value;
          InvalidateState();
        }
      }
    }

    protected override void OnExpose() {
      base.OnExpose();
      Foreach(delegate (CellView theCell) {
        theCell.SetDescriptionHandler(GetCellDescription);
        CellTransfer aTransfer = theCell.GetComponent<CellTransfer>();
        if (aTransfer != null) {
          aTransfer.CancelEvent += OnTransferCancel;
        }
      });
    }

    protected override void OnDispose() {
      // Unsubscribes from each cell's cancel event, mirroring the subscriptions made in OnExpose.
      Foreach(delegate (CellView theCell) {
        theCell.TagHandler = null;
        theCell.SetDescriptionHandler(null);
        CellTransfer aTransfer = theCell.GetComponent<CellTransfer>();
        if (aTransfer != null) {
          aTransfer.CancelEvent -= OnTransferCancel;
        }
      });
      base.OnDispose();
    }

    protected override void OnUpdateState() {
      // BagsView assigns Storage to this view, so after the base update only the tag handlers are
      // refreshed.
      base.OnUpdateState();
      Foreach(delegate (CellView theCell) {
        // Each refresh creates a new delegate for every cell; with no actor the handler is
        // cleared.
        theCell.TagHandler = mActor != null ? new Engine.Common.TagProccessor.TagHandler(mActor.EvalTag) : null;
      });
    }

    void OnTransferCancel(CellTransfer theTransfer, Pack thePack) {
      if (mActor != null) {
        mActor.AddOrDropPack(thePack);
      }
    }

    string GetCellDescription(CellView theCell) {
      if (theCell == null || theCell.Pack == null) {
        return string.Empty;
      }
      // The price is the actor's sell cost when there is an actor, otherwise the item's own Cost.
      int aCost = mActor != null ? mActor.GetSellItemCost(theCell.Item) : theCell.Item.Cost;
      string aValue = theCell.Pack.GetItemDescription();
      aValue += "\n{COST_COUNT_1}: <#FECA42>" + aCost + "</color> <sprite name=\"coins\">";
      return aValue;
    }
  }
}
