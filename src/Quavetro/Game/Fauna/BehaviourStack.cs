/*
 * Keeps a creature AI's behaviours in add order and gives each one a contiguous block of global
 * byte action ids, so several behaviours can drive one AI. AddBehaviour assigns the blocks.
 * Initialize then lets each behaviour register its actions under those ids, so all adds must come
 * before Initialize. Requests for a next action or target go to the behaviours in add order, and
 * the first answer wins. Action events are routed by global id to the owning behaviour as a local
 * id, while hit, target and death events reach all of them. Behaviours also share a pool of random
 * action ids.
 */
using System.Collections.Generic;
using UnityEngine;
using Quavetro.Game.Players;
using Quavetro.Game.Utils;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Fauna
{
    // Represents CreatureBehaviour persistent data
    public class BehaviourStack
    {
        protected CreatureAI mAi;
        /// <summary>
        /// Behaviours in add order. This order sets the priority for every first-answer-wins query
        /// below.
        /// </summary>
        protected List<AiBehaviour> mBehaviours = new List<AiBehaviour>();
        /// <summary>
        /// Random pool filled by behaviours during Initialize. Duplicates are kept, so an id added
        /// twice is drawn twice as often.
        /// </summary>
        protected List<byte> mRandomActionIds = new List<byte>();
        /// <summary>
        /// Next free global id. Ids from BeginActionId up to, but not including, this value are
        /// already assigned.
        /// </summary>
        protected byte mEndActionId;
        /// <summary>
        /// Global ids start at 1. When no action is produced, 255 is written as the out id.
        /// </summary>
        public const byte BeginActionId = 1;

        public BehaviourStack(CreatureAI theAi)
        {
            mAi = theAi;
            mEndActionId = BeginActionId;
        }

        # region Propertis

        // Owner AI
        public CreatureAI Ai
        {
            get
            {
                return mAi;
            }
        }

        // Action count
        public int ActionCount
        {
            get
            {
                // Example: after adding a three-action behaviour and then a one-action behaviour,
                // mEndActionId is 5 and this returns 4.
                return mEndActionId - BeginActionId;
            }
        }

        # endregion

        # region Behaviours

        // Add the behaviour to stack
        public bool AddBehaviour(AiBehaviour theBehaviour)
        {
            // A behaviour already in the list is never given a second id block; the repeat add
            // returns false and changes nothing.
            if(mBehaviours.Contains(theBehaviour))
            {
                return false;
            }

            theBehaviour.Parent = this;
            theBehaviour.BeginActionId = mEndActionId;
            // Example: on an empty stack, a behaviour with 3 actions gets BeginActionId 1 and owns
            // ids 1 to 3, so the next behaviour starts at 4.
            mEndActionId += theBehaviour.GetActionCount();
            mBehaviours.Add(theBehaviour);
            return true;
        }

        // Get behavior
        public TBehaviour GetBehaviour<TBehaviour>() where TBehaviour : AiBehaviour
        {
            // Returns the first behaviour in add order that is TBehaviour or derives from it, or
            // null.
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                TBehaviour behaviour = mBehaviours[__i] as TBehaviour;
                if (behaviour != null)
                {
                    return behaviour;
                }
            }

            return null;
        }

        public AiBehaviour GetBehaviourByAction(byte theActionId)
        {
            // Finds the owner of a global id by asking each behaviour in add order; returns null
            // if none claims it.
            foreach (var behaviour in mBehaviours)
            {
                if (behaviour.HaveAction(theActionId))
                {
                    return behaviour;
                }
            }

            return null;
        }

        // Clear the behaviours
        public void Clear()
        {
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                behaviour.Parent = null;
            }

            mBehaviours.Clear();
            mRandomActionIds.Clear();
            // Behaviours added after Clear get ids from 1 again and need Initialize to run again
            // to register their actions.
            mEndActionId = BeginActionId;
        }

        public bool AddRandomAction(byte theActionId)
        {
            mRandomActionIds.Add(theActionId);
            return true;
        }

        public bool GenerateRandomAction(out byte theActionId)
        {
            theActionId = (byte)255;
            if(mRandomActionIds.Count == 0)
            {
                return false;
            }

            // Integer Random.Range excludes its upper bound, so each entry from 0 to Count - 1 is
            // equally likely; an empty pool has already returned false above.
            var index = Random.Range(0, mRandomActionIds.Count);
            theActionId = mRandomActionIds[index];
            return true;
        }

        public void Initialize()
        {
            // Ids must already be assigned here, because behaviours register their actions under
            // their global ids.
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                behaviour.Initialize();
            }
        }

        public void BeforeActionStart(byte theActionId)
        {
            // The global id is mapped to its owning behaviour and then to that behaviour's local
            // index. If either step fails, the event is dropped. OnActionStart, OnActionComplete
            // and OnActionStop route the same way.
            var behaviour = GetBehaviourByAction(theActionId);
            byte localActionId;
            if(behaviour != null && behaviour.GetLocalActionId(theActionId, out localActionId))
            {
                behaviour.BeforeActionStart(localActionId);
            }
        }

        public bool GenerateSpecialAction(out byte theActionId)
        {
            // The first behaviour that produces an action wins, and later ones are not asked.
            // GenerateAction and GeneratePassiveAction follow the same rule.
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                if(behaviour.GenerateSpecialAction(out theActionId))
                {
                    return true;
                }
            }

            theActionId = 255;
            return false;
        }

        public bool GenerateAction(out byte theActionId)
        {
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                if (behaviour.GenerateAction(out theActionId))
                {
                    return true;
                }
            }

            theActionId = 255;
            return false;
        }

        public bool GeneratePassiveAction(out byte theActionId)
        {
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                if (behaviour.GeneratePassiveAction(out theActionId))
                {
                    return true;
                }
            }

            theActionId = 255;
            return false;
        }

        public bool CanStopAction()
        {
            // If no behaviour owns the AI's current action, that action counts as stoppable.
            var behaviour = GetBehaviourByAction(mAi.ActionId);
            if(behaviour != null)
            {
                return behaviour.CanStopAction();
            }

            return true;
        }

        public bool CanCaptureTarget(GameObject theTarget)
        {
            var result = false;
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                // A true return claims the decision and its out value is used. If no behaviour
                // claims it, result keeps the value written by the last one called, or false when
                // the stack is empty.
                if(behaviour.CaptureTarget(theTarget, out result))
                {
                    break;
                }
            }

            return result;
        }

        public bool FindTarget(out GameObject theTarget)
        {
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                if(behaviour.FindTarget(out theTarget))
                {
                    return true;
                }
            }

            theTarget = null;
            return false;
        }

        public void OnActionStart(byte theActionId)
        {
            var behaviour = GetBehaviourByAction(theActionId);
            byte localActionId;
            if(behaviour != null && behaviour.GetLocalActionId(theActionId, out localActionId))
            {
                behaviour.OnActionStart(localActionId);
            }
        }

        public void OnActionComplete(byte theActionId)
        {
            var behaviour = GetBehaviourByAction(theActionId);
            byte localActionId;
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out localActionId))
            {
                behaviour.OnActionComplete(localActionId);
            }
        }

        public void OnActionStop(byte theActionId)
        {
            var behaviour = GetBehaviourByAction(theActionId);
            byte localActionId;
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out localActionId))
            {
                behaviour.OnActionStop(localActionId);
            }
        }

        public void OnGetHit(IHit theHit)
        {
            // Broadcast to every behaviour with no early exit; OnTargetChanged and OnDeath do the
            // same.
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                behaviour.OnGetHit(theHit);
            }
        }

        public void OnTargetChanged(GameObject theTarget)
        {
            int __length = mBehaviours.Count;
            for (int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                behaviour.OnTargetChanged(theTarget);
            }
        }

        public void OnAnimationStart(CreatureAnimator theAnimator)
        {
            // Goes only to the owner of the AI's current global ActionId, with no translation to a
            // local id. The other animation callbacks below work the same way.
            var behaviour = GetBehaviourByAction(mAi.ActionId);
            if (behaviour != null)
            {
                behaviour.OnAnimationStart(theAnimator);
            }
        }

        public void OnAnimationEvent(CreatureAnimator theAnimator, string theEvent)
        {
            var behaviour = GetBehaviourByAction(mAi.ActionId);
            if (behaviour != null)
            {
                behaviour.OnAnimationEvent(theAnimator, theEvent);
            }
        }

        public void OnAnimationComplete(CreatureAnimator theAnimator)
        {
            var behaviour = GetBehaviourByAction(mAi.ActionId);
            if (behaviour != null)
            {
                behaviour.OnAnimationComplete(theAnimator);
            }
        }

        public void OnAnimationStop(CreatureAnimator theAnimator)
        {
            var behaviour = GetBehaviourByAction(mAi.ActionId);
            if (behaviour != null)
            {
                behaviour.OnAnimationStop(theAnimator);
            }
        }

        public void OnDeath()
        {
            int __length = mBehaviours.Count;
            for(int __i = 0; __i < __length; ++__i)
            {
                AiBehaviour behaviour = mBehaviours[__i];
                behaviour.OnDeath();
            }
        }
        # endregion
    }
}
