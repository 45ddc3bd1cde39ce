/*
 * Drives a creature's chase-and-attack cycle. Initialize registers five action handlers with the
 * CreatureAI under ids offset from this behaviour's begin id. GenerateAction picks Catch, Wait or
 * Attack according to the creature's aggression type. GeneratePassiveAction picks CancelCatch once
 * pursuit has run too long, or GoToSound while Attacked is set. Pursuit time, the aggression flag
 * and the blow counters are shared across these calls: a target change or a hit resets pursuit
 * time, and OnGetHit switches a passive-aggressive creature into attacking.
 */
using UnityEngine;
using Quavetro.Game.Settings;
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Fauna
{
    public class AggressiveBehaviour : AiBehaviour
    {
        /// <summary>
        /// Local ids. GetActionCount returns End, so the five actions occupy global ids
        /// BeginActionId through BeginActionId+4.
        /// </summary>
        public enum Action : byte
        {
            Begin = 0,

            Catch = Begin,
            Wait=1,
            Attack= 2,
            CancelCatch=3,
            GoToSound= 4,

            End = 5
        }

        /// <summary>
        /// Sum of Mover.Duration over Catch moves since the last target change or hit. It is
        /// compared with PursuitDuration to decide when to stop chasing.
        /// </summary>
        protected float mPursuitTime;

        /// <summary>
        /// Set by OnGetHit and cleared by OnTargetChanged. Only the passive-aggressive branch reads
        /// it.
        /// </summary>
        protected bool mAggressive;

        /// <summary>
        /// mBlowSeries counts blows in the current series, and mBlowSeriesDuration is the series
        /// length (0 or less disables pausing). mBlowPause is the number of Wait actions still owed
        /// before the next Attack.
        /// </summary>
        protected int mBlowSeries;
        protected int mBlowSeriesDuration;
        protected int mBlowPause;

        /// <summary>
        /// False while an Attack action has started but its blow has not landed yet. The hit
        /// animation event or action completion sets it.
        /// </summary>
        protected bool mAttack;

        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            CreatureAI aAi = Ai;
            if (aAi != null)
            {
                // The first series length is drawn here. The aggressive branch redraws it each
                // time a series completes.
                mBlowSeriesDuration = Ai.BlowSeriesDuration.GetValue();
                aAi.AddAction(GetGlobalActionId((byte)Action.Catch), CatchAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.Attack), AttackAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.Wait), WaitAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.CancelCatch), CancelCatchAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.GoToSound), GoToSoundAction);
            }
        }

        public override void OnActionStop(byte theLocalActionId)
        {
            CreatureAI aAi = Ai;
            if (aAi != null)
            {
                switch ((Action)theLocalActionId)
                {
                    // Ending the sound investigation clears Attacked, so GeneratePassiveAction
                    // stops choosing GoToSound.
                    case Action.GoToSound:
                        aAi.Attacked = false;
                        break;
                    default:
                        break;
                }
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = (byte)AiBehaviour.Action.Undefined;
            CreatureAI aAi = Ai;
            // Every reference used below must be present; otherwise no action is generated.
            if (aAi != null && aAi.Creature != null && aAi.transform != null && aAi.Target != null && aAi.Target.transform != null)
            {
                switch (aAi.Creature.TypeAgressive)
                {
                    case CreatureBehaviours.AGRESSIVE:
                        if (!aAi.CanAttackTarget(aAi.Target))
                        {
                            // Once pursuit time reaches PursuitDuration, no more Catch is offered,
                            // which leaves GeneratePassiveAction to issue CancelCatch.
                            if (mPursuitTime >= aAi.PursuitDuration)
                            {
                                return false;
                            }
                            theActionId = GetGlobalActionId((byte)Action.Catch);
                            return true;
                        }
                        // Example with series length 3 and BlowPauseDuration 2: after the third
                        // blow, the length is redrawn, the counter reset and the pause set to 2.
                        // Two Wait actions follow (pause 2→1, then 1→0) before the next Attack.
                        if (mBlowSeriesDuration > 0 && mBlowSeries >= mBlowSeriesDuration)
                        {
                            mBlowSeriesDuration = aAi.BlowSeriesDuration.GetValue();
                            mBlowSeries = 0;
                            mBlowPause = aAi.BlowPauseDuration;
                        }
                        if (mBlowPause > 0)
                        {
                            mBlowPause--;
                            theActionId = GetGlobalActionId((byte)Action.Wait);
                            return true;
                        }
                        theActionId = GetGlobalActionId((byte)Action.Attack);
                        return true;

                    case CreatureBehaviours.NO_AGRESSIVE:
                        return false;

                    // Behaves like the aggressive case only after the creature has been hit. On a
                    // full series it resets the count and waits once, without redrawing the length
                    // or using BlowPauseDuration.
                    case CreatureBehaviours.PASSIVE_AGRESSIVE:
                        if (mAggressive)
                        {
                            if (!aAi.CanAttackTarget(aAi.Target))
                            {
                                if (mPursuitTime >= aAi.PursuitDuration)
                                {
                                    return false;
                                }
                                theActionId = GetGlobalActionId((byte)Action.Catch);
                                return true;
                            }
                            if (mBlowSeriesDuration > 0 && mBlowSeries >= mBlowSeriesDuration)
                            {
                                mBlowSeries = 0;
                                theActionId = GetGlobalActionId((byte)Action.Wait);
                                return true;
                            }
                            theActionId = GetGlobalActionId((byte)Action.Attack);
                            return true;
                        }
                        return false;
                }
            }
            // Also reached for any aggression type not listed in the switch, leaving theActionId
            // as Undefined.
            return false;
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            CreatureAI aAi = Ai;
            if (aAi != null)
            {
                // Checked before Attacked, so giving up a chase takes priority over investigating
                // a sound.
                if (aAi.Target != null && mPursuitTime >= aAi.PursuitDuration)
                {
                    theActionId = GetGlobalActionId((byte)Action.CancelCatch);
                    return true;
                }
                if (aAi.Attacked)
                {
                    theActionId = GetGlobalActionId((byte)Action.GoToSound);
                    return true;
                }
            }
            // The base implementation reports no action and sets Undefined.
            return base.GeneratePassiveAction(out theActionId);
        }

        /// <summary>
        /// A new target starts with a fresh pursuit budget, and a passive-aggressive creature
        /// becomes passive again.
        /// </summary>
        public override void OnTargetChanged(GameObject theTarget)
        {
            mPursuitTime = 0.0f;
            mAggressive = false;
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            base.OnActionComplete(theLocalActionId);
            CreatureAI aAi = Ai;
            if (aAi == null)
            {
                return;
            }
            switch ((Action)theLocalActionId)
            {
                case Action.Attack:
                    // If the animation raised no hit event, the blow is dealt here instead, so an
                    // Attack that completes without the event still hits once.
                    if (!mAttack)
                    {
                        mAttack = true;
                        aAi.AttackTarget();
                        mBlowSeries++;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void OnAnimationEvent(CreatureAnimator theAnimator, string theEvent)
        {
            CreatureAI aAi = Ai;
            if (aAi == null)
            {
                return;
            }
            // Deals the blow at the animation's hit frame and sets mAttack, so OnActionComplete
            // does not deal it a second time.
            if (theEvent == "hit")
            {
                mAttack = true;
                aAi.AttackTarget();
                mBlowSeries++;
            }
        }

        public override void OnGetHit(IHit theHit)
        {
            mPursuitTime = 0.0f;
            mAggressive = true;
        }

        /// <summary>
        /// Fails when the target has no HpOwner or is not a valid target. A random attack animation
        /// is tried first; if none is listed or starting one fails, the overload taking 1.0f is
        /// tried. Success clears mAttack to arm the blow for this attack.
        /// </summary>
        protected bool AttackAction()
        {
            CreatureAI aAi = Ai;
            if (aAi == null || aAi.Target == null)
            {
                return false;
            }
            HpOwner aHpOwner = aAi.Target.GetComponent<HpOwner>();
            if (aHpOwner == null || !aHpOwner.ValidTarget)
            {
                return false;
            }
            aAi.LookAtTarget();
            if (aAi.Animator.attackAnimation.Length > 0)
            {
                string aAnimation = Randomizer.GetOne<string>(aAi.Animator.attackAnimation);
                if (aAi.StartAction(GetGlobalActionId((byte)Action.Attack), aAnimation))
                {
                    mAttack = false;
                    return true;
                }
            }
            if (aAi.StartAction(GetGlobalActionId((byte)Action.Attack), 1.0f))
            {
                mAttack = false;
                return true;
            }
            return false;
        }

        protected bool CatchAction()
        {
            CreatureAI aAi = Ai;
            if (aAi == null || aAi.Target == null || aAi.Target.transform == null)
            {
                return false;
            }
            float aX = aAi.Target.transform.position.x;
            // The aim is to stop half the attack distance from the target, covering only half the
            // gap per step while it exceeds twice the attack distance. Example: AttackDistance 2,
            // creature at 0, target at 10. Gap 9 is over 4, so the step halves to 4.5. From 4.5
            // the gap 4.5 halves to 2.25, reaching 6.75. Then gap 2.25 is taken whole, stopping at
            // 9.
            float aDtX = Mathf.Abs(aX - aAi.Position.x);
            aDtX -= aAi.AttackDistance * 0.5f;
            if (aDtX > aAi.AttackDistance * 2.0f)
            {
                aDtX *= 0.5f;
            }
            // A creature already inside that distance still gets a 0.001 step toward the target,
            // so the move is never zero length.
            aDtX = Mathf.Max(aDtX, 0.001f);
            if (aX > aAi.Position.x)
            {
                aX = aAi.Position.x + aDtX;
            }
            else
            {
                aX = aAi.Position.x - aDtX;
            }
            if (!aAi.MoveTo(GetGlobalActionId((byte)Action.Catch), aX))
            {
                return false;
            }
            // Pursuit time grows by Mover.Duration after each successful move, not by elapsed real
            // time.
            mPursuitTime += aAi.Mover.Duration;
            return true;
        }

        protected bool WaitAction()
        {
            CreatureAI aAi = Ai;
            if (aAi == null || aAi.Animator == null)
            {
                return false;
            }
            string aAnimation = aAi.Animator.waitAnimation;
            return aAi.StartAction(GetGlobalActionId((byte)Action.Wait), aAnimation);
        }

        protected bool CancelCatchAction()
        {
            CreatureAI aAi = Ai;
            if (aAi == null || aAi.Target == null)
            {
                return false;
            }
            float aX = aAi.Position.x;
            // Moves VisibleRange away from the side the target is on, and drops the target only if
            // that move started.
            aX += (aAi.Target.transform.position.x > aAi.Position.x) ? -aAi.VisibleRange : aAi.VisibleRange;
            if (!aAi.MoveTo(GetGlobalActionId((byte)Action.CancelCatch), aX))
            {
                return false;
            }
            aAi.Target = null;
            return true;
        }

        protected bool GoToSoundAction()
        {
            CreatureAI aAi = Ai;
            if (aAi == null)
            {
                return false;
            }
            float aX = aAi.Position.x;
            // Moves VisibleRange toward AttackPosition. If AttackPosition equals the current x,
            // the step goes left.
            aX += (aAi.AttackPosition > aX) ? aAi.VisibleRange : -aAi.VisibleRange;
            return aAi.MoveTo(GetGlobalActionId((byte)Action.GoToSound), aX);
        }
    }
}
