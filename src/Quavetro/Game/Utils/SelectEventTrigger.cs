/*
 * Turns select and highlight flags into UnityEvents one frame later: SetSelect and SetHighlight
 * store the wanted state and mark it dirty, and the next Update fires one event for each dirty
 * pair. Several calls in one frame fire only the last state; for example, SetSelect(true) then
 * SetSelect(false) fires only the deselect event.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Quavetro.Game.Utils
{
    internal class SelectEventTrigger : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent mSelect;

        [SerializeField]
        private UnityEvent mDeselect;

        [SerializeField]
        private UnityEvent mHighlightOn;

        [SerializeField]
        private UnityEvent mHighlightOff;

        private bool mIsSelected;
        private bool mIsHighlighted;

        private bool mInvalidStateSelect = true;
        private bool mInvalidStateHighlight = true;

        private void Update()
        {
            UpdateState();
        }

        /// <summary>
        /// Enabling replays the current state on the next Update; both flags start dirty, so the
        /// first frame fires deselect and highlight-off unless a state was set to true before then.
        /// </summary>
        private void OnEnable()
        {
            mInvalidStateSelect = true;
            mInvalidStateHighlight = true;
        }

        private void OnDisable()
        {
            // Resets without firing events, so after re-enabling, deselect and highlight-off fire
            // unless the state is set again.
            mIsSelected = false;
            mIsHighlighted = false;
        }

        public void SetSelect(bool selectState = true)
        {
            mIsSelected = selectState;
            mInvalidStateSelect = true;
        }

        public void SetHighlight(bool highlightState = true)
        {
            mIsHighlighted = highlightState;
            mInvalidStateHighlight = true;
        }

        private void UpdateState()
        {
            if (mInvalidStateSelect)
            {
                mInvalidStateSelect = false;
                if (mIsSelected)
                {
                    mSelect.Invoke();
                }
                else
                {
                    mDeselect.Invoke();
                }
            }
            if (mInvalidStateHighlight)
            {
                mInvalidStateHighlight = false;
                if (mIsHighlighted)
                {
                    mHighlightOn.Invoke();
                }
                else
                {
                    mHighlightOff.Invoke();
                }
            }
        }
    }
}
