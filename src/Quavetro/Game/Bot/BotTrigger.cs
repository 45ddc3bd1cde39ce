/*
 * Links a trigger to a bot behaviour, taking its health owner and exposing its animator's Spine
 * skeleton animation, or null when either is missing.
 */
using Quavetro.Entities;
using Spine.Unity;
using UnityEngine;

namespace Quavetro.Game.Bot
{
    public class BotTrigger : HpOwnerTrigger
    {
        BotBehaviour mBehaviour;

        public BotTrigger() {}

        public SkeletonAnimation SkeletonAnimation { get { return mBehaviour != null && mBehaviour.Animator != null ? mBehaviour.Animator.SkeletonAnimation : null; } }

        public void Initialize(BotBehaviour theBehaviour)
        {
            mBehaviour = theBehaviour;
            // A null behaviour leaves mHpOwner as it was.
            if (mBehaviour != null) {
                mHpOwner = mBehaviour.HealthOwner;
            }
        }	
    }
}
