/*
 * Makes a bot fight its current target. It registers one attack action with the bot's AI, then
 * proposes either that attack or the move behaviour's catch action, depending on whether the
 * target can be attacked. AttackAction starts a swing and clears mAttack. Damage is dealt by
 * whichever comes first, the animation's "hit" event or the action's completion, and mAttack stops
 * the other one from hitting again. Being hit or switching targets resets the catch timer, and
 * allied pawns are refused as targets.
 */
using System;
using UnityEngine;

using Engine.Components.Extenstions;

using Quavetro.Game.Base;
using Quavetro.Game.Actors;
using Quavetro.Game.Session;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Bot
{
    public class AggressiveBehaviour : AiBehaviour
    {
        #region Declaration
        /// <summary>
        /// Local action ids for this behaviour. Begin and Attack share 0, so End is 1, the same
        /// count GetActionCount reports.
        /// </summary>
        public enum Action : byte
        {
            Begin = 0,

            Attack = 0,

            End,
        }
        
        /// <summary>
        /// Compared against CatchDuration in GenerateAction, and reset to zero on a target change
        /// and when the bot is hit.
        /// </summary>
        protected float mCatchTime;
        protected bool mAggressive;
        /// <summary>
        /// True once damage has been dealt for the current swing; AttackAction clears it when a new
        /// swing starts.
        /// </summary>
        protected bool mAttack;

        protected const float CatchDuration = 15.00f;
        #endregion Declaration

        #region Initialization
        public AggressiveBehaviour() : base() { }
        #endregion Initialization

        #region Behaviour
        public override byte GetActionCount()
        {
            return 1;
        }

        public override void Initialize()
        {
            var aAi = Ai;
            if (aAi != null)
            {
                // Binds the local Attack id, offset by BeginActionId, to AttackAction so the AI
                // runs it when that global id is chosen.
                aAi.AddAction(GetGlobalActionId((byte)Action.Attack), AttackAction);
            }
        }

        /// <summary>
        /// Proposes an action only when the AI, its transform and its target's transform exist. If
        /// the target is in reach, it proposes the attack; otherwise it proposes MoveBehaviour's
        /// catch action so the bot closes in. Once mCatchTime reaches 15 with the target still out
        /// of reach, it returns false and proposes nothing.
        /// </summary>
        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = (byte)AiBehaviour.Action.Undefined;
            var aAi = Ai;
            if (aAi != null && aAi.transform != null && aAi.Target.transform != null)
            {
                if (!aAi.CanAttackTarget(aAi.Target))
                {
                    if (mCatchTime >= CatchDuration)
                    {
                        return false;
                    }
                    
                    theActionId = aAi.GetBehaviour<MoveBehaviour>().CatchActionId;
                }
                else
                {
                    theActionId = GetGlobalActionId((byte)Action.Attack);
                }
                
                return true;
            }

            return false;
        }

        public override void OnTargetChanged(GameObject theTarget)
        {
            mCatchTime = 0.00f;
            mAggressive = false;
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            base.OnActionComplete(theLocalActionId);
            var aAi = Ai;
            if(aAi == null)
            {
                return;
            }

            // The id passed in is local, so it is compared against this behaviour's own enum
            // rather than a global id.
            var aAction = (Action)theLocalActionId;
            if (aAction == Action.Attack)
            {
                var aTarget = aAi.Target.GetComponentInHeirarchy<HpOwner>();
                // mAttack is still false here only when the animation's hit event has not already
                // dealt the damage for this swing.
                if (aTarget != null && aTarget.ValidTarget && !mAttack)
                {
                    aAi.Bot.Hit(aTarget.Entity);
                    mAttack = true;
                }
            }
        }

        public override void OnAnimationEvent(ActorAnimator theAnimator, string theEvent)
        {
            var aAi = Ai;
            if(aAi == null)
            {
                return;
            }

            // The event name must match exactly. The mAttack guard stops one swing from hitting
            // twice when OnActionComplete runs afterwards.
            if (theEvent == "hit" && !mAttack)
            {
                var aTarget = aAi.Target.GetComponentInHeirarchy<HpOwner>();
                if (aTarget != null && aTarget.ValidTarget)
                {
                    aAi.Bot.Hit(aTarget.Entity);
                    mAttack = true;
                }
            }
        }

        /// <summary>
        /// Returning true means this behaviour made the decision, with theResult holding it. Allies
        /// tagged Pawn or attack are refused. Every other case goes to the base, which declines to
        /// decide.
        /// </summary>
        public override bool CaptureTarget(GameObject theTarget, out bool theResult)
        {
            var aAi = Ai;
            if (aAi == null)
            {
                return base.CaptureTarget(theTarget, out theResult);
            }

            if (theTarget != null)
            {
                if (theTarget.tag == "Pawn" || theTarget.tag == "attack")
                {
                    var aActor = theTarget.GetComponent<ActorBehaviour>();
                    if (aActor != null && aActor.Actor != null && aAi.Bot != null && aAi.Bot.IsAlly(aActor.Actor))
                    {
                        theResult = false;
                        return true;
                    }
                }
            }

            return base.CaptureTarget(theTarget, out theResult);
        }

        /// <summary>
        /// Being hit restarts the catch timer, so GenerateAction keeps chasing for another full
        /// CatchDuration.
        /// </summary>
        public override void OnGetHit(IHit theHit)
        {
            mCatchTime = 0;
            mAggressive = true;
        }
        #endregion Behaviour

        #region Actions
        protected bool AttackAction()
        {
            var aAi = Ai;
            if (aAi == null || aAi.Target == null || aAi.Behaviour == null || aAi.Behaviour.Bot == null)
            {
                return false;
            }

            var aTarget = aAi.Target.GetComponent<HpOwner>();
            if (aTarget == null || aTarget.ValidTarget == false)
            {
                return false;
            }

            // The animated start is tried first, and only when sword attack animations exist. If
            // it does not start, the overload taking 1.00f below is tried.
            if (ActorAnimator.SwordAttackAnimations.Length > 0)
            {
                var aAnimation = aAi.Animator.GetAttackAnimation();
                if (aAi.StartAction(GetGlobalActionId((byte)Action.Attack), aAnimation))
                {
                    // Clearing the flag arms exactly one hit for this new swing.
                    mAttack = false;
                    aAi.LookAtTarget();
                    return true;
                }
            }

            if (aAi.StartAction(GetGlobalActionId((byte)Action.Attack), 1.00f))
            {
                mAttack = false;
                aAi.LookAtTarget();
                return true;
            }

            return false;
        }
        #endregion Actions
    }
}
