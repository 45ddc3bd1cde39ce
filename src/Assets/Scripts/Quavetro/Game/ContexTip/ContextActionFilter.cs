/*
 * Flag component that ContextComponentBase.IsAllowed clears, then lets filter-event listeners set,
 * then reads back.
 */
using UnityEngine;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class ContextActionFilter : MonoBehaviour
    {
        protected bool mIsEnabled = true;

        public bool IsEnabled
        {
            get { return mIsEnabled; }
            set { mIsEnabled = value; }
        }
    }
}
