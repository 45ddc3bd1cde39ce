/*
 * A Unity component that passes its visibility messages on to subscribers as two events.
 */
using UnityEngine;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;

namespace Quavetro.Game.Buildings
{
    public class RoomTrigger : MonoBehaviour
    {
        private SimpleAction mBecameVisibleEvent;
        private SimpleAction mBecameInvisibleEvent;

        public RoomTrigger () :
            base ()
        {
        }

        public event SimpleAction BecameVisibleEvent
        {
            add
            {
                // Removing before adding keeps a handler from stacking, so subscribing it twice
                // still invokes it once per message.
                mBecameVisibleEvent -= value;
                mBecameVisibleEvent += value;
            }
            remove
            {
                // Removing a handler that was never added leaves the list unchanged.
                mBecameVisibleEvent -= value;
            }
        }

        public event SimpleAction BecameInvisibleEvent
        {
            add
            {
                mBecameInvisibleEvent -= value;
                mBecameInvisibleEvent += value;
            }
            remove
            {
                mBecameInvisibleEvent -= value;
            }
        }

        public void OnBecameVisible()
        {
            // The field is null when nothing has subscribed, so the message is ignored.
            if (mBecameVisibleEvent != null)
            {
                mBecameVisibleEvent.Invoke();
            }
        }

        public void OnBecameInvisible()
        {
            if (mBecameInvisibleEvent != null)
            {
                mBecameInvisibleEvent.Invoke();
            }
        }
    }
}
