/*
 * Links a bot actor to its child components and AI at setup, then handles hits, death and
 * resurrection. Initialize looks up an optional trigger, visibility handler, bound and AI, and
 * passes itself to each one. The other handlers read the fields it fills, so it has to run first.
 * Hits reach the base class and then the AI, but only while the bot is alive and has HP. Death and
 * resurrection both call UpdateComponentState, which switches the trigger, bound, HP owner and
 * physics layer to match Dead, and they also change the renderer's sorting layer.
 */
using UnityEngine;
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Bot
{
    public class BotBehaviour : ActorBehaviour
    {
        protected BotAi mAi = null;
        protected BotHandler mHandler = null;

        protected GameObject mBound = null;
        protected GameObject mTrigger = null;

        protected Actor mLastAttackedActor = null;

        /// <summary>
        /// Null when the actor is not a BotPlayer; VisibleRange then falls back to 10.
        /// </summary>
        public BotPlayer Bot { get { return mActor as BotPlayer; } }

        public BotHandler Handler { get { return mHandler; } }
        public BotAi Ai { get { return mAi; } }
        
        public GameObject Trigger { get { return mTrigger; } }
        public GameObject Bound { get { return mBound; } }

        public float VisibleRange { get { return Bot != null ? Bot.VisibleRange : 10f; } }
        public bool IsStunned { get { return mActor != null ? mActor.IsStunned : false; } }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            mAi = null;
            mHandler = null;
            mTrigger = null;
            mBound = null;
        }

        public override void Initialize(Actor theActor)
        {
            base.Initialize(theActor);

            // Each child piece is optional; a missing one leaves its field null, and later code
            // checks for that.
            BotTrigger trigger = GetComponentInChildren<BotTrigger>();
            if (trigger != null)
            {
                trigger.Initialize(this);
                mTrigger = trigger.gameObject;
            }

            mHandler = GetComponentInChildren<BotHandler>();
            if (mHandler != null)
            {
                mHandler.Initialize(this);
            }

            BotBound bound = GetComponentInChildren<BotBound>();
            if (bound != null)
            {
                bound.Initialize(this);
                mBound = bound.gameObject;
            }

            // The AI is searched on this object only, not on its children.
            mAi = GetComponent<BotAi>();
            if (mAi != null)
            {
                mAi.Initialize(this);
            }

            // An actor that is already dead at setup goes straight to the final death pose and has
            // its components turned off, without the rewards that OnDeath gives.
            if (Dead)
            {
                if (Animator != null)
                {
                    Animator.SetAnimation(ActorAnimator.AnimationId.deathEnd, false);
                    mSkeletonAnimation.GetComponent<Renderer>().sortingLayerName = "Dynamic_3";
                }

                UpdateComponentState();
            }

            if (GM.IsMultiplayer()) Kernel.Multiplayers.SetBotEventHandlers(Bot);
        }

        /// <summary>
        /// Processes hit/damage.
        /// </summary>
        public override bool OnGetHit(IHit theHit)
        {
            // Returns false and ignores the hit when there is no AI, the bot is dead or dying, its
            // HP is zero or below, or the hit is null; true means the hit was handled.
            if (mAi == null || Dead || mAi.Dying || mActor == null) return false;
            if (mActor.GetHp() <= 0 || theHit == null) return false;

            // The base class handles the hit before the AI reacts to it.
            base.OnGetHit(theHit);
            mAi.OnGetHit(theHit);

            return true;
        }

        /// <summary>
        /// Called when bot is died.
        /// </summary>
        public override void OnDeath()
        {
            // Component state and sorting layer change on every death, including a silent one.
            UpdateComponentState();
            mSkeletonAnimation.GetComponent<Renderer>().sortingLayerName = "Dynamic_3";
            // A silent death skips the death animation, the armor drop and all rewards to the
            // killer.
            if (this.Bot != null && !this.Bot.SilentDeath) {
                Animator.SetAnimation(ActorAnimator.AnimationId.deathEnd, false);
                DropArmor();

                // Credit goes only to a killer that is an Actor: it gains Warrior skill experience
                // equal to this bot's warrior experience. It also earns the achievement when
                // statistics exist and it owns this bot's land.
                var lWhoHit = mActor.LastWhoHit as Actor;
                if (lWhoHit != null) {
                    lWhoHit.Experience.AddSkillExperience(SkillType.Warrior, mActor.Experience.GetWarriorExperience());
                    if (GameSession.Statistics != null && lWhoHit.OwnsLand(mActor.Land)) {
                        GameSession.Statistics.AddAchievment(lWhoHit, Settings.AchievmentType.ID_6009);
                    }
                }
            }
        }

        /// <summary>
        /// Called when bot is resurrected.
        /// </summary>
        public override void OnResuscitate()
        {
            UpdateComponentState();

            if (mAi != null)
            {
                // This flag tells the AI that the bot has come back.
                mAi.Resurrected = true;
            }
            mSkeletonAnimation.GetComponent<Renderer>().sortingLayerName = "Dynamic_1";
        }

        /// <summary>
        /// Called when bot became visible.
        /// </summary>
        public void OnBotBecameVisible()
        {
        }

        /// <summary>
        /// Called when bot became invisible.
        /// </summary>
        public void OnBotBecameInvisible()
        {
        }

        /// <summary>
        /// Updates components state (enables/disables bot component).
        /// </summary>
        public void UpdateComponentState()
        {
            // A dead bot gets lState false: trigger and bound are deactivated, the HP owner is
            // disabled and the layer becomes IgnoreCollision. Resurrection reverses all of this.
            var lState = !Dead;
            
            // Comparing with activeSelf skips SetActive calls that would not change anything.
            if (mTrigger != null && mTrigger.gameObject.activeSelf != lState)
            {
                mTrigger.gameObject.SetActive(lState);
            }

            if (mBound != null && mBound.gameObject.activeSelf != lState)
            {
                mBound.gameObject.SetActive(lState);
            }

            if (mHpOwner != null) {
                mHpOwner.enabled = lState;
            }

            if (gameObject != null) {
                gameObject.layer = (lState) ? LayerMask.NameToLayer("Pawns") : LayerMask.NameToLayer("IgnoreCollision");
            }
        }

        public void ControllerFixedState(BotAi.State theState)
        {
        }

        public void ControllerResetState(BotAi.State theState)
        {
        }
    }
}
