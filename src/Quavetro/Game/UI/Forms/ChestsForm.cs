/*
 * Displays one chest's storage out of a group of chests, with tabs for switching between the
 * group's chests and a bags view for the current actor. Setting Chest, Actor or ChestGroup only
 * marks the state dirty; OnUpdateState then pushes the actor's tag handler, the chest's storage
 * and the tab states into the child views. SelectChest closes the previous chest, opens the new
 * one, syncs the selected tab and raises OnSelectChest. OnExpose and OnDispose attach and detach
 * per-cell description and transfer-cancel handlers, and Show opens the form through the
 * FormManager and assigns the actor.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Engine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;

using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Chests;
using Quavetro.Game.Packs;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Hero;

namespace Quavetro.Game.UI.Forms
{
    public class ChestsForm : StateForm
    {
        /// <summary>
        /// Receives the form, the newly selected chest and the chest selected before it; either
        /// chest may be null.
        /// </summary>
        public delegate void ChestSelectEvent(ChestsForm form, Chest theChest, Chest thePrevChest);

        public const string PrefabName = "Chests";

        // ===========================================>>
        #region Properties

        private Chest mChest;
        public Chest Chest
        {
            get { return mChest; }
            set
            {
                if (mChest != value)
                {
                    mChest = value;
                    // Keeps the group in step with the chest; a null chest also clears the group,
                    // so SelectChest(ushort) finds nothing until a chest is set again.
                    ChestGroup = (mChest != null) ? mChest.Group : null;

                    InvalidateState();
                }
            }
        }

        private Actor mActor;
        public Actor Actor
        {
            get { return mActor; }
            set
            {
                if (!object.ReferenceEquals(mActor, value))
                {
                    mActor = value;
                    InvalidateState();
                }
            }
        }

        public ushort ChestId
        {
            // ushort.MaxValue means no chest; OnChestSelected passes this value to FindTabByData
            // when nothing is selected.
            get { return (mChest != null) ? mChest.Id : ushort.MaxValue; }
        }

        private Group mChestGroup;
        public Group ChestGroup
        {
            get { return mChestGroup; }
            set
            {
                if (mChestGroup != value)
                {
                    mChestGroup = value;
                    InvalidateState();
                }
            }
        }

        public Storages.Storage Storage
        {
            get { return (mChest != null) ? mChest.Storage : null; }
        }

        #endregion
        // ===========================================<<

        // ===========================================>>
        #region UI Visual Items

        [SerializeField, FieldName("Storage Component")]
        private StorageView mStorageComponent = null;

        [SerializeField, FieldName("Bags View"), UnityEngine.Serialization.FormerlySerializedAs("mSackPanel")]
        private BagsView mBagsView = null;

        [SerializeField, FieldName("Navigation")]
        private TabContainer mTabs = null;

        #endregion
        // ===========================================<<

        // ===========================================>>
        #region Event Handlers

        private ChestSelectEvent mOnSelectChest = null;
        public event ChestSelectEvent OnSelectChest
        {
            add
            {
                // Removing before adding means subscribing the same handler twice still leaves a
                // single subscription, so it runs once per selection.
                mOnSelectChest -= value;
                mOnSelectChest += value;
            }

            remove { mOnSelectChest -= value; }
        }
        #endregion

        // ============================================>>
        #region Overridables

        protected override void OnExpose()
        {
            base.OnExpose();

            // Every cell gets the price-aware description and hands cancelled drags to the actor;
            // OnDispose undoes both, so the two must stay paired or handlers pile up across expose
            // cycles.
            mStorageComponent.Foreach(theCell =>
            {
                theCell.SetDescriptionHandler(GetCellDescription);

                var aCellTransfer = theCell.GetComponent<CellTransfer>();
                if (aCellTransfer != null)
                    aCellTransfer.CancelEvent += OnTransferCancel;
            });

            if (mBagsView != null)
                mBagsView.Expose();
        }

        protected override void OnDispose()
        {
            mStorageComponent.Foreach(theCell =>
            {
                theCell.TagHandler = null;
                theCell.SetDescriptionHandler(null);

                var aCellTransfer = theCell.GetComponent<CellTransfer>();
                if (aCellTransfer != null)
                    aCellTransfer.CancelEvent -= OnTransferCancel;
            });

            if (mBagsView != null)
                mBagsView.Dispose();

            // The fields are cleared directly, not through the setters, so no InvalidateState is
            // triggered here.
            mChest = null;

            mChestGroup = null;
            mOnSelectChest = null;
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();

            if (mStorageComponent != null)
            {
                mStorageComponent.Foreach(theCell =>
                {
                    // Each cell evaluates tags through the current actor; with no actor the
                    // handler is cleared.
                    theCell.TagHandler = (mActor != null) ? mActor.EvalTag : (Engine.Common.TagProccessor.TagHandler)null;
                });

                mStorageComponent.Storage = (mChest != null) ? mChest.Storage : null;
            }

            if (mBagsView != null)
                mBagsView.Actor = mActor;

            if (mChestGroup != null && mTabs != null)
            {
                // The tab bar is shown only in a workshop location, when a chest is selected and
                // its Id is not 8.
                mTabs.gameObject.SetActive(Locations.IsWorkshop(mChestGroup.Location) && (mChest != null) && (mChest.Id != 8));
                
                var aTabCount = mTabs.TabCount;
                for (int i = 0; i < aTabCount; i++)
                {
                    var aTab = mTabs.GetTab(i);
                    if (aTab != null)
                    {
                        // Tabs map to chests in reverse order: with 3 tabs, tab 0 shows chest 2,
                        // tab 1 chest 1 and tab 2 chest 0.
                        var aChest = mChestGroup.GetChest((ushort)((aTabCount-i) - 1));
                        // A tab is clickable only for an existing, created chest; its Data holds
                        // the chest Id, or -1 when the group has no chest at that index, and
                        // TabSelected reads it back.
                        aTab.Interactable = (aChest != null) && (aChest.Created);
                        aTab.Data = (aChest != null) ? aChest.Id : -1;
                        // Reference equality marks exactly the tab whose chest is the current one.
                        aTab.Selected = object.ReferenceEquals(mChest, aChest);
                    }
                }
            }
        }
        #endregion
        // ============================================<<

        // ============================================>>
        #region Chest Selector Methods

        private string GetCellDescription(CellView theCell)
        {
            // Empty cells get no description.
            if (theCell == null || theCell.Pack == null)
                return string.Empty;

            Pack aPack = theCell.Pack;

            // With an actor the actor's buy cost is shown, otherwise the item's base Cost.
            int aCost = (mActor != null) ? mActor.GetBuyItemCost(aPack.Item) : aPack.Item.Cost;

            var aResult = (string)aPack.GetItemDescription();
            // Appends a cost line: for a cost of 120 it adds a newline, the {COST_COUNT_1} token,
            // a colored 120 and a coins sprite tag.
            aResult += "\n{COST_COUNT_1}: <#FECA42>" + aCost + "</color> <sprite name=\"coins\">";

            return aResult;
        }

        public void SelectChest(ushort theChestId)
        {
            // Resolves the Id within the current group; with no group this selects null, which
            // closes the current chest and leaves none selected.
            SelectChest(mChestGroup != null ? mChestGroup.GetChest(theChestId) : null);
        }
        
        public void SelectChest(Chest theChest)
        {
            // Reselecting the current chest does nothing: no Closed change, tab update or event.
            if (mChest == theChest)
                return;

            if (mChest != null)
            {
                // The previous chest is closed before the setter replaces it and the new one is
                // opened after, so only the newly selected chest ends up open.
                mChest.Closed = true;
            }

            var aPrevChest = mChest;
            
            // Goes through the setter so the group follows the chest and the state is invalidated.
            Chest = theChest;
            if (mChest != null)
            {
                mChest.Closed = false;
            }

            OnChestSelected(aPrevChest);
        }

        protected void OnChestSelected(Chest thePrevChest)
        {
            // Syncs the tab bar with a selection made in code; listeners are notified only after
            // the tab is updated.
            if (mTabs != null)
                mTabs.SelectTab(mTabs.FindTabByData(this.ChestId));

            if (mOnSelectChest != null)
                mOnSelectChest(this, this.Chest, thePrevChest);
        }

        public void TabSelected()
        {
            Tab aTab = (mTabs != null)
                ? mTabs.SelectedTab : null;

            // Converts the selected tab's Data back to a chest Id; tabs without a chest are not
            // interactable.
            if (aTab != null)
                SelectChest((ushort)aTab.Data);
        }
        #endregion
        // ============================================<<

        // ===========================================>>
        #region Transfer handlers

        private void OnTransferCancel(CellTransfer theTransfer, Pack thePack)
        {
            // A drag cancelled from a storage cell hands its pack to the actor's AddOrDropPack;
            // with no actor the pack is not passed on here.
            if (mActor != null)
                mActor.AddOrDropPack(thePack);
        }
        #endregion
        // ===========================================<<

        public static ChestsForm Show(string theFormName, Actor theActor, Form.EventHandler theBeforeActivate, Form.EventHandler theAfterDeactivate)
        {
            // Returns null when no FormManager is registered in the container.
            var aFormManager = DContainer.Resolve<FormManager>();
            if (aFormManager == null)
                return null;

            ChestsForm aForm = aFormManager.Activate<ChestsForm>(theFormName, PrefabName, theBeforeActivate, theAfterDeactivate);
            // Assigning the actor invalidates the state, so cells, bags view and tabs refresh for
            // it.
            if (aForm != null)
                aForm.Actor = theActor;

            return aForm;
        }
    }
}
