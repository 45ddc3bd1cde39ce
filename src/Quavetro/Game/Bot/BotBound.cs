/*
 * Passes the bound collider's 2D trigger enter and exit events to the bot's AI. Events that arrive
 * before Initialize, or when the bot has no AI, are dropped.
 */
using UnityEngine;

namespace Quavetro.Game.Bot
{
    public class BotBound : MonoBehaviour
    {
        private BotBehaviour mBehaviour = null;

        public void OnTriggerEnter2D(Collider2D theCollision)
        {
            if (mBehaviour != null && mBehaviour.Ai != null) mBehaviour.Ai.OnBoundTriggerEnter(theCollision);
        }

        public void OnTriggerExit2D(Collider2D theCollision)
        {
            if (mBehaviour != null && mBehaviour.Ai != null) mBehaviour.Ai.OnBoundTriggerExit(theCollision);
        }

        public void Initialize(BotBehaviour theBehaviour)
        {
            mBehaviour = theBehaviour;
        }
    }
}
