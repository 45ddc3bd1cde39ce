/*
 * Relays Unity's renderer visibility callbacks for this object to the CreatureBehaviour given to
 * Initialize; before Initialize or after OnDestroy they do nothing.
 */
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    public class CreatureHandler : MonoBehaviour
    {
        protected CreatureBehaviour mBehaviour;

        private void OnDestroy() {
            mBehaviour = null;
        }

        void OnBecameVisible()
        {
            if( mBehaviour != null) {
                mBehaviour.OnMobBecameVisible();
            }
        }

        void OnBecameInvisible()
        {
            if (mBehaviour != null) {
                mBehaviour.OnMobBecameInvisible();   
            }
        }

        /// <summary>
        /// A later call simply replaces the behaviour that receives the callbacks.
        /// </summary>
        public void Initialize(CreatureBehaviour theBehaviour) {
            mBehaviour = theBehaviour;
        }
    }
}
