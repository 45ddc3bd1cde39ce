/*
 * Passes the renderer's visibility callbacks to the owning BotBehaviour. Callbacks that arrive
 * before Initialize links the behaviour are ignored.
 */
using UnityEngine;

namespace Quavetro.Game.Bot
{
    /// <summary>
    /// Bot visibility handler.
    /// </summary>
    public class BotHandler : MonoBehaviour
    {
        private BotBehaviour mBehaviour = null;

        void OnBecameVisible()
        {
            if (mBehaviour != null) mBehaviour.OnBotBecameVisible();
        }

        void OnBecameInvisible()
        {
            if (mBehaviour != null) mBehaviour.OnBotBecameInvisible();
        }

        public void Initialize(BotBehaviour theBehaviour)
        {
            mBehaviour = theBehaviour;
        }
    }
}
