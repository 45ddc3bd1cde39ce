/*
 * Tab-strip selection built on Unity toggles. Each Tab finds its Toggle and the nearest parent
 * TabContainer when exposed, and reports back only when its toggle turns on. TabContainer keeps
 * the selected index (-1 for none), copies the chosen tab's description id to its label, raises
 * its selection event and invalidates itself, so OnUpdateState turns on only the selected toggle.
 * SelectTab, and the left and right buttons built on it, change the selection by switching
 * toggles, so a selection made in code also reaches TabSelected through the toggle callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Engine.Attributes;
using Engine.Components;
using Engine.UI;
using Engine.Localization;
using Quavetro.Game.Packs;
using Quavetro.Game.Actors;
namespace Quavetro.Game.UI.Components
{
    [RequireComponent(typeof(Toggle))]
    public class Tab : ResettableComponent
    {
        [FieldName("Description Id")]
        [SerializeField]
        protected string mDescriptionId = string.Empty;

        /// <summary>
        /// Free integer tag for callers; FindTabByData searches the tabs by it.
        /// </summary>
        [SerializeField]
        [FieldName("Data")]
        protected int mData;
        protected Toggle mToggle;
        protected TabContainer mTabContainer;

        public bool Selected
        {
            get { return mToggle != null && mToggle.isOn; }
            set
            {
                // Writes only on a change; turning the toggle on this way fires its value-changed
                // callback and thus ToggleChanged.
                if (mToggle != null && mToggle.isOn != value)
                {
                    mToggle.isOn = value;
                }
            }
        }

        public bool Interactable
        {
            get { return mToggle != null && mToggle.interactable; }
            set
            {
                if (mToggle != null && mToggle.interactable != value)
                {
                    mToggle.interactable = value;
                }
            }
        }

        public string DescriptionId
        {
            get { return mDescriptionId; }
            set { mDescriptionId = value; }
        }

        public int Data
        {
            get { return mData; }
            set { mData = value; }
        }

        protected override void OnExpose()
        {
            // The null checks make the lookups and the listener registration happen once per
            // expose cycle; OnDispose clears both, so the next expose resolves them again.
            if (mTabContainer == null)
            {
                mTabContainer = GetComponentInParent<TabContainer>();
            }
            if (mToggle == null)
            {
                mToggle = GetComponent<Toggle>();
                if (mToggle != null)
                {
                    mToggle.onValueChanged.AddListener(ToggleChanged);
                }
            }
        }

        protected override void OnDispose()
        {
            mTabContainer = null;
            if (mToggle != null)
            {
                mToggle.onValueChanged.RemoveListener(ToggleChanged);
                mToggle = null;
            }
        }

        private void ToggleChanged(bool theValue)
        {
            // Turning off is ignored, so only the newly selected tab reports, not the one being
            // deselected.
            if (mTabContainer != null && mToggle != null && mToggle.isOn)
            {
                mTabContainer.TabSelected(this);
            }
        }
    }

    public class TabContainer : StateComponent
    {
        [Serializable]
        public class Event : UnityEvent
        { }

        public Tab SelectedTab
        {
            get { return GetTab(mSelectedIndex); }
        }

        public Event ChangeSelectionEvent
        {
            get { return mChangeSelectionEvent; }
        }

        public int TabCount
        {
            get
            {
                return mTabs != null ? mTabs.Count : 0;
            }
        }

        public int SelectedIndex
        {
            get { return mSelectedIndex; }
        }

        [SerializeField]
        protected List<Tab> mTabs;

        [SerializeField]
        [FieldName("Left Button")]
        protected Button mLeftButton;

        [SerializeField]
        [FieldName("Right Button")]
        protected Button mRightButton;

        [SerializeField]
        [FieldName("Description Label")]
        protected TextLabel mDescriptionLabel;

        [SerializeField]
        [EventName("Change Selection Event")]
        protected Event mChangeSelectionEvent = new Event();

        /// <summary>
        /// -1 means no tab is selected; SelectedTab then returns null.
        /// </summary>
        protected int mSelectedIndex = -1;

        protected override void OnExpose()
        {
            base.OnExpose();

            if (mLeftButton != null)
            {
                mLeftButton.onClick.AddListener(SelectLeft);
            }

            if (mRightButton != null)
            {
                mRightButton.onClick.AddListener(SelectRight);
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            if (mLeftButton != null)
            {
                mLeftButton.onClick.RemoveListener(SelectLeft);
            }

            if (mRightButton != null)
            {
                mRightButton.onClick.RemoveListener(SelectRight);
            }
        }

        protected override void OnUpdateState()
        {
            var aTabs = mTabs;
            if (aTabs != null && aTabs.Count > 0)
            {
                var aTabCount = aTabs.Count;
                for (int i = 0; i < aTabCount; i++)
                {
                    var aTab = GetTab(i);
                    if (aTab != null)
                    {
                        // Only the tab at mSelectedIndex is switched on and the rest are switched
                        // off; with index -1 all are off.
                        aTab.Selected = i == mSelectedIndex;
                    }
                }
            }
            UpdateButtonState();
        }

        public bool SelectTab(int theTabIndex)
        {
            // Reselecting the current index is refused and returns false, as is an out-of-range
            // index or a tab whose toggle is not interactable.
            if (theTabIndex == mSelectedIndex)
            {
                return false;
            }

            var aToTab = GetTab(theTabIndex);
            if (aToTab == null || !aToTab.Interactable)
            {
                return false;
            }

            var aFromTab = SelectedTab;
            if (aFromTab != null)
            {
                aFromTab.Selected = false;
            }
            // IndexOf returns the first occurrence, so if the same tab sits in the list twice the
            // stored index may differ from theTabIndex.
            mSelectedIndex = IndexOf(aToTab);
            aFromTab = SelectedTab;
            if (aFromTab != null)
            {
                // Switching the new toggle on triggers the tab's callback, which calls TabSelected
                // to update the label and raise the event.
                aFromTab.Selected = true;
            }

            return true;
        }

        public Tab GetTab(int theIndex)
        {
            if (mTabs == null || theIndex < 0 || theIndex >= mTabs.Count)
            {
                return null;
            }
            return mTabs[theIndex];
        }

        public int IndexOf(Tab theTab)
        {
            if (mTabs == null)
            {
                return -1;
            }
            return mTabs.IndexOf(theTab);
        }

        public int FindTabByData(int theData)
        {
            int aTabCount = TabCount;
            for (int i = 0; i < aTabCount; i++)
            {
                var aTab = GetTab(i);
                if (aTab != null && aTab.Data == theData)
                {
                    return i;
                }
            }
            return -1;
        }

        public void TabSelected(Tab theTab)
        {
            // Takes the index from IndexOf; a tab not in the list gives -1.
            mSelectedIndex = IndexOf(theTab);
            if (mDescriptionLabel != null)
            {
                mDescriptionLabel.TextId = theTab.DescriptionId;
            }
            if (mChangeSelectionEvent != null)
            {
                mChangeSelectionEvent.Invoke();
            }

            // The toggles themselves are brought in line by the next state update rather than
            // here.
            InvalidateState();
        }

        public void UpdateButtonState()
        {
            if (mLeftButton != null)
            {
                // The buttons follow the index alone, not whether a neighbour is interactable.
                // Example: with 3 tabs, index 0 enables only Right, index 2 enables only Left, and
                // index -1 enables Right.
                mLeftButton.interactable = mTabs != null &&
                                            mTabs.Count > 0 && mSelectedIndex > 0;
            }

            if (mRightButton != null)
            {
                mRightButton.interactable = mTabs != null &&
                                            mTabs.Count > 0 && mSelectedIndex < mTabs.Count - 1;
            }
        }

        public void SelectLeft()
        {
            // Steps left past tabs that refuse selection until one is selected or the index goes
            // below 0. Example: with 3 selected and tab 2 disabled, it tries 2 and then selects 1;
            // at index 0 it tries -1 and stops.
            for(var aIndex = mSelectedIndex - 1; !SelectTab(aIndex) && aIndex >= 0; --aIndex)
            { }
        }

        public void SelectRight()
        {
            int aTabCount = TabCount;
            // Mirrors SelectLeft and stops once the index reaches TabCount, an out-of-range index
            // that SelectTab rejects.
            for (int aIndex = mSelectedIndex + 1; !SelectTab(aIndex) && aIndex < aTabCount; ++aIndex)
            { }
        }
    }
}
