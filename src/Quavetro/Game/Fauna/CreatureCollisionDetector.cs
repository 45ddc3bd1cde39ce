/*
 * Forwards the 2D physics collision and trigger callbacks that Unity sends to this object on to
 * the Ai of the CreatureBehaviour passed to Initialize. Before Initialize runs, or after OnDestroy
 * clears the reference, every callback is ignored.
 */
using UnityEngine;


namespace Quavetro.Game.Fauna
{
    public class CreatureCollisionDetector : MonoBehaviour
    {
        private CreatureBehaviour mBehaviour = null;

        private void OnDestroy()
        {
            mBehaviour = null;
        }

        void OnCollisionEnter2D(Collision2D theCollision)
        {
            // Nothing is forwarded when no behaviour is set or it currently has no Ai; the other
            // three callbacks use the same guard.
            if( mBehaviour != null && mBehaviour.Ai != null) {
                mBehaviour.Ai.OnBoundCollisionEnter(theCollision);
            }
        }

        void OnCollisionExit2D(Collision2D theCollision)
        {
            if (mBehaviour != null && mBehaviour.Ai != null)
            {
                mBehaviour.Ai.OnBoundCollisionLeave(theCollision);
            }
        }

        public void OnTriggerEnter2D(Collider2D theCollider)
        {
            if (mBehaviour != null && mBehaviour.Ai != null)
            {
                mBehaviour.Ai.OnBoundTriggerEnter(theCollider);
            }
        }

        public void OnTriggerExit2D(Collider2D theCollider)
        {
            if (mBehaviour != null && mBehaviour.Ai != null)
            {
                mBehaviour.Ai.OnBoundTriggerLeave(theCollider);
            }
        }

        public void Initialize(CreatureBehaviour theBehaviour) {
            mBehaviour = theBehaviour;
        }
    }
}
