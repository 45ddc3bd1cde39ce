/*
 * Serializable data for a context tip: a Rewired action id, a negative-button flag, an optional
 * filter event and, in ContextTip, a text. IsAllowed decides availability by letting the filter
 * event's listeners re-enable ContextActionFilter targets.
 */
using System;
using UnityEngine;
using Rewired;
using Engine.Attributes;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    [Serializable]
    public class ContextComponentBase
    {
        [SerializeField, Rewired.ActionIdProperty(typeof(RewiredActions))]
        protected int mAction;

        [SerializeField]
        protected ContextActionEvent mFilterEvent;

        [FieldName("Negative button")]
        [SerializeField]
        protected bool mNegativeButton;

        public int Action
        {
            get { return mAction; }
        }

        public bool IsNegativeButton
        {
            get { return mNegativeButton; }
        }

        /// <summary>
        /// With no event or no persistent listeners the action is allowed. Otherwise every
        /// ContextActionFilter target is cleared first, so only the values set during this Invoke
        /// count; the result is true if any ends enabled. Example: targets A and B, a listener sets
        /// A.IsEnabled true, the result is true. If no target is a ContextActionFilter the result
        /// is false.
        /// </summary>
        public bool IsAllowed()
        {
            if (mFilterEvent != null)
            {
                // GetPersistentEventCount counts only listeners set in the inspector; listeners
                // added at runtime still run on Invoke but have no target checked here.
                var count = mFilterEvent.GetPersistentEventCount();
                if (count == 0)
                    return true;

                for (int index = 0; index < count; ++index)
                {
                    var item = mFilterEvent.GetPersistentTarget(index) as ContextActionFilter;
                    if (item != null)
                        item.IsEnabled = false;
                }

                mFilterEvent.Invoke();

                for (int index = 0; index < count; ++index)
                {
                    var item = mFilterEvent.GetPersistentTarget(index) as ContextActionFilter;
                    if (item != null && item.IsEnabled)
                        return true;
                }

                return false;
            }

            return true;
        }
    }

    [Serializable]
    public class ContextTip : ContextComponentBase
    {
        [SerializeField]
        private string mText = string.Empty;

        public string Text
        {
            get { return mText; }
        }
    }
}
