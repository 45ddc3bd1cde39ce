/*
 * Supplies the actions every creature shares: reacting to a hit, dying and idling, plus default
 * targeting. Initialize registers the three handlers and adds Idle to the parent stack's random
 * pool, which GeneratePassiveAction draws from. GenerateSpecialAction picks Deathbed while Dying
 * and GettingHit while ShowGettingHit. OnActionStop calls Creature.Die when the Deathbed action
 * stops.
 */
using UnityEngine;
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Fauna
{
    public class BaseBehaviour : AiBehaviour
    {
        /// <summary>
        /// GetActionCount returns End, so there are three ids: GettingHit, Deathbed and Idle at
        /// local 0, 1 and 2.
        /// </summary>
        public enum Action : byte
        {
            Begin = 0,
            GettingHit = Begin,
            Deathbed,
            Idle,
            End
        }


        public BaseBehaviour()
        {
        }

        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            CreatureAI aAi = Ai;
            if (aAi != null)
            {
                aAi.AddAction(GetGlobalActionId((byte)Action.GettingHit), GettingHitAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.Deathbed), DeathbedAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.Idle), IdleAction);
            }
            if (mParent != null)
            {
                // Idle is chosen only through the random pool; no Generate method here returns it
                // directly.
                mParent.AddRandomAction(GetGlobalActionId((byte)Action.Idle));
            }
        }

        public override void OnActionStop(byte theLocalActionId)
        {
            CreatureAI aAi = Ai;
            if (aAi != null)
            {
                switch ((Action)theLocalActionId)
                {
                    case Action.GettingHit:
                        aAi.ShowGettingHit = false;
                        break;
                    case Action.Deathbed:
                        // The creature dies when the Deathbed action stops, after DeathbedAction
                        // has started the die animation.
                        aAi.Creature.Die();
                        break;
                    default:
                        break;
                }
            }
        }

        public override bool GenerateSpecialAction(out byte theActionId)
        {
            theActionId = (byte)AiBehaviour.Action.Undefined;
            CreatureAI aAi = Ai;
            if (aAi != null)
            {
                // Dying is checked first, so a dying creature skips its hit reaction.
                if (aAi.Dying)
                {
                    theActionId = GetGlobalActionId((byte)Action.Deathbed);
                    return true;
                }
                if (aAi.ShowGettingHit)
                {
                    // With no hit animations, the flag is cleared here and no action is chosen, so
                    // the request is dropped rather than retried.
                    if (aAi.Animator != null && aAi.Animator.hitAnimation.Length == 0)
                    {
                        aAi.ShowGettingHit = false;
                        return false;
                    }
                    theActionId = GetGlobalActionId((byte)Action.GettingHit);
                    return true;
                }
            }
            return false;
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            if (mParent != null)
            {
                // Draws from the parent's random pool, filled by AddRandomAction calls such as the
                // one in Initialize.
                return mParent.GenerateRandomAction(out theActionId);
            }
            theActionId = (byte)AiBehaviour.Action.Undefined;
            return false;
        }

        public override bool CaptureTarget(GameObject theTarget, out bool theResult)
        {
            CreatureAI aAi = Ai;
            if (aAi != null && theTarget != null && theTarget.transform != null)
            {
                // Compares only the x axis, and requires the target to be strictly closer than
                // VisibleRange. With range 5, distance 4.9 captures and distance 5 does not.
                theResult = Mathf.Abs(theTarget.transform.position.x - aAi.Position.x) < aAi.VisibleRange;
                return true;
            }
            theResult = false;
            return false;
        }

        public override bool FindTarget(out GameObject theTarget)
        {
            CreatureAI aAi = Ai;
            if (aAi != null)
            {
                // Only objects tagged Pawn are candidates, and the nearest one must also pass
                // CanCaptureTarget.
                theTarget = aAi.FindNearestTargetByTag("Pawn");
                return theTarget != null && aAi.CanCaptureTarget(theTarget);
            }
            theTarget = null;
            return false;
        }

        public override void OnTargetChanged(GameObject theTarget)
        {
        }

        public override void OnGetHit(IHit theHit)
        {
        }

        protected bool GettingHitAction()
        {
            CreatureAI aAi = Ai;
            if (aAi == null || aAi.Animator == null)
            {
                return false;
            }
            // Clears ShowGettingHit without playing anything when no hit animation exists.
            if (aAi.Animator.hitAnimation.Length == 0)
            {
                aAi.ShowGettingHit = false;
                return false;
            }
            string aAnimation = Randomizer.GetOne<string>(aAi.Animator.hitAnimation);
            if (!aAi.StartAction(GetGlobalActionId((byte)Action.GettingHit), aAnimation))
            {
                return false;
            }
            // The flag is cleared only once the animation has started, so a failed start leaves
            // the hit request pending.
            aAi.ShowGettingHit = false;
            return true;
        }

        protected bool DeathbedAction()
        {
            CreatureAI aAi = Ai;
            if (aAi == null || aAi.Animator == null)
            {
                return false;
            }
            string aAnimation = aAi.Animator.dieAnimation;
            if (!aAi.StartAction(GetGlobalActionId((byte)Action.Deathbed), aAnimation))
            {
                return false;
            }
            // BoundActive and TriggerColliderEnabled are switched off only after the die animation
            // has started.
            aAi.BoundActive = false;
            aAi.TriggerColliderEnabled = false;
            return true;
        }

        protected bool IdleAction()
        {
            CreatureAI aAi = Ai;
            if (aAi == null || aAi.Animator == null)
            {
                return false;
            }
            // A random entry from the idle animation list is played each time.
            string aAnimation = Randomizer.GetOne<string>(aAi.Animator.idleAnimaton);
            return aAi.StartAction(GetGlobalActionId((byte)Action.Idle), aAnimation);
        }
    }
}
