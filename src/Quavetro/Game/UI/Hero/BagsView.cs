/*
 * Hosts several bag views behind tabs and shows only the one at the current bag index. The state
 * update maps each view's position to a storage type, gives the view the actor and that storage,
 * and sets whether it is active. Tab clicks, explicit calls and the carrier manager's take event
 * all pass through SelectBag, which sets the index and selects the matching tab. Expose and
 * Dispose are forwarded to the child views and the tabs, and they subscribe or unsubscribe the
 * take event.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using Quavetro.Game.Packs;
using Quavetro.Game.Storages;
using Quavetro.Game.UI.Components;
using Engine;
using Engine.Attributes;
using Engine.Carrier;
using Engine.Components;
using UnityEngine;
using UnityEngine.Serialization;

namespace Quavetro.Game.UI.Hero {
  public class BagsView : StateComponent {
    public BagsView() {
    }

    /// <summary>
    /// FormerlySerializedAs keeps data that was saved under the field's earlier name.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("mBagPanels")]
    BagView[] mBagViews;

    [FieldName("Navigation")]
    [SerializeField]
    TabContainer mTabs;

    int mBagIndex;

    public int BagIndex {
      get {
        return mBagIndex;
      }
      set {
        if (mBagIndex == value) {
          return;
        }
        mBagIndex = value;
        // Only marks the state as invalid; panel visibility changes on the next state update,
        // which reads mBagIndex.
        mInvalidState = true;
      }
    }

    Actor mActor;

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

    protected Manager mCarrierManager;

    protected virtual void Start() {
      if (mTabs != null) {
        mTabs.SelectTab(0);
      }
    }

    protected override void OnExpose() {
      base.OnExpose();
      // The carrier manager is optional; if it cannot be resolved, no take event is subscribed.
      DContainer.TryResolve<Manager>(out mCarrierManager);
      if (mCarrierManager != null) {
        mCarrierManager.TakeEvent += OnCarrierTake;
      }
      if (mBagViews != null) {
        for (int i = 0; i < mBagViews.Length; ++i) {
          BagView aBagPanel = mBagViews[i];
          if (aBagPanel != null) {
            aBagPanel.Expose();
          }
        }
      }
      if (mTabs != null) {
        mTabs.Expose();
      }
    }

    protected override void OnDispose() {
      base.OnDispose();
      mActor = null;
      if (mCarrierManager != null) {
        mCarrierManager.TakeEvent -= OnCarrierTake;
        mCarrierManager = null;
      }
      if (mBagViews != null) {
        for (int i = 0; i < mBagViews.Length; ++i) {
          BagView aBagPanel = mBagViews[i];
          if (aBagPanel != null) {
            aBagPanel.Dispose();
          }
        }
      }
      if (mTabs != null) {
        mTabs.Dispose();
      }
    }

    protected override void OnUpdateState() {
      if (mBagViews != null) {
        for (int i = 0; i < mBagViews.Length; ++i) {
          Storage aStorage = null;
          // Position i maps to the storage type whose value is 5 + i, so i = 0 gives 5, i = 1
          // gives 6, and so on.
          Inventory.StorageType aStorageType = (Inventory.StorageType)(5 + i);
          // When the mapped value equals Count, the panel shows the team's quest storage instead
          // of an inventory storage.
          if (aStorageType == Inventory.StorageType.Count) {
            aStorage = mActor != null && mActor.Team != null ? mActor.Team.QuestStorage : null;
          } else {
            aStorage = mActor != null && mActor.Inventory != null ? mActor.Inventory.GetStorage(aStorageType) : null;
          }
          BagView aBagPanel = mBagViews[i];
          if (aBagPanel != null) {
            aBagPanel.Actor = mActor;
            aBagPanel.Storage = aStorage;
            // Only the panel at mBagIndex is active, and SetActive is called only when the state
            // actually changes.
            bool aVisibility = i == mBagIndex;
            if (aVisibility != aBagPanel.gameObject.activeSelf) {
              aBagPanel.gameObject.SetActive(aVisibility);
            }
          }
        }
      }
    }

    public void SelectBag(int theBagIndex) {
      // The index is set first and the tab is selected afterward, which keeps the tab bar and the
      // shown panel in step.
      BagIndex = theBagIndex;
      if (mTabs != null) {
        mTabs.SelectTab(theBagIndex);
      }
    }

    public void TabSelected() {
      // Reads the tab bar's choice back, and falls back to the first bag when there is no tab
      // container.
      SelectBag(mTabs != null ? mTabs.SelectedIndex : 0);
    }

    void OnCarrierTake(Manager theManager) {
      Pack aPack = theManager.Item as Pack;
      // Switches to the bag that accepts the type of the pack that was just taken.
      int aBagIndex = Inventory.GetBagIndexForItem(aPack.Type);
      SelectBag(aBagIndex);
    }
  }
}
