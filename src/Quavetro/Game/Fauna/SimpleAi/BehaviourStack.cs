/*
 * Keeps an ordered list of behaviours for one CreatureAi and divides a single byte action-id space
 * among them, giving each added behaviour the next contiguous block of ids starting at 1. The
 * Generate methods and FindTarget ask behaviours in insertion order and stop at the first one that
 * answers, so order sets priority; 255 means "no action". Lifecycle events that carry a global id
 * are routed to the behaviour owning that id after conversion to its local id. Initialize must run
 * after all behaviours are added, because that is when behaviours register their action delegates
 * with the AI.
 */
using System.Collections.Generic;
using Quavetro.Game.Rpgs;
using UnityEngine;

namespace Quavetro.Game.Fauna.SimpleAi
{
    #region BehaviourStack
    public class BehaviourStack
    {
        private CreatureAi mAi;
        private List<AiBehaviour> mBehaviours = new List<AiBehaviour>();
        /// <summary>
        /// Id 0 is never assigned. For example, DestroyerBehaviour with 3 actions added first gets
        /// ids 1 to 3, and the next behaviour starts at 4.
        /// </summary>
        public const byte BeginActionId = 1;
        /// <summary>
        /// One past the last id handed out; the next behaviour's block starts here.
        /// </summary>
        private byte mEndActionId;
        private List<byte> mRandomActionId = new List<byte>();

        public BehaviourStack(CreatureAi theAi)
        {
            mAi = theAi;
            mEndActionId = BeginActionId;
        }

        public CreatureAi Ai { get { return mAi; } }
        public int ActionCount { get { return mEndActionId - BeginActionId; } }

        public bool AddBehaviour(AiBehaviour theBehaviour)
        {
            // An instance already in the list is rejected, so its ids are never reassigned.
            if (mBehaviours.Contains(theBehaviour))
            {
                return false;
            }
            theBehaviour.Parent = this;
            theBehaviour.BeginActionId = mEndActionId;
            // Byte compound addition wraps silently, so the total action count must stay below 254
            // to keep ids distinct from the 255 marker.
            mEndActionId += theBehaviour.GetActionCount();
            mBehaviours.Add(theBehaviour);
            return true;
        }

        /// <summary>
        /// Returns the first behaviour assignable to the requested type, so a subclass instance
        /// satisfies a request for its base type.
        /// </summary>
        public TBehaviour GetBehaviour<TBehaviour>()
            where TBehaviour : AiBehaviour
        {
            for (int i = 0, count = mBehaviours.Count; i < count; i++)
            {
                var behaviour = mBehaviours[i] as TBehaviour;
                if (behaviour != null)
                {
                    return behaviour;
                }
            }
            return (TBehaviour)null;
        }

        public AiBehaviour GetBehaviourByAction(byte theActionId)
        {
            foreach (var behaviour in mBehaviours)
            {
                if (behaviour.HaveAction(theActionId))
                {
                    return behaviour;
                }
            }
            return null;
        }

        /// <summary>
        /// Detaches every behaviour and restarts numbering at 1. Delegates already registered on
        /// the AI through Initialize stay there.
        /// </summary>
        public void Clear()
        {
            for (int i = 0, count = mBehaviours.Count; i < count; i++)
            {
                var behaviour = mBehaviours[i];
                behaviour.Parent = null;
            }
            mBehaviours.Clear();
            mRandomActionId.Clear();
            mEndActionId = BeginActionId;
        }

        /// <summary>
        /// Duplicates are kept, so adding an id twice doubles its chance in GenerateRandomAction.
        /// </summary>
        public bool AddRandomAction(byte theActionId)
        {
            mRandomActionId.Add(theActionId);
			return true;
        }

        public bool GenerateRandomAction(out byte theActionId)
        {
            theActionId = 255;
            if (mRandomActionId.Count == 0)
            {
                return false;
            }
            // The integer overload of Random.Range excludes the maximum, so the index falls in
            // 0..Count-1.
            var index = UnityEngine.Random.Range(0, mRandomActionId.Count);
            theActionId = mRandomActionId[index];
            return true;
        }

        public void Initialize()
        {
            for (int i = 0, count = mBehaviours.Count; i < count; i++)
            {
                var behaviour = mBehaviours[i];
                behaviour.Initialize();
            }
        }

        /// <summary>
        /// Converts the global id to the behaviour's local id; ids that no behaviour owns are
        /// ignored.
        /// </summary>
        public void BeforeActionStart(byte theActionId)
        {
            var behaviour = GetBehaviourByAction(theActionId);
            byte local_action_id;
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out local_action_id))
            {
                behaviour.BeforeActionStart(local_action_id);
            }
        }

        public bool GenerateSpecialAction(out byte theActionId)
        {
            for (int i = 0, count = mBehaviours.Count; i < count; i++)
            {
                var behaviour = mBehaviours[i];
                if (behaviour.GenerateSpecialAction(out theActionId))
                {
                    return true;
                }
            }
            theActionId = (byte)255;
            return false;
        }

        public bool GenerateAction(out byte theActionId)
        {
            for (int i = 0, count = mBehaviours.Count; i < count; i++)
            {
                var behaviour = mBehaviours[i];
                if (behaviour.GenerateAction(out theActionId))
                {
                    return true;
                }
            }
            theActionId = (byte)255;
            return false;
        }

        public bool GeneratePassiveAction(out byte theActionId)
        {
            for (int i = 0, count = mBehaviours.Count; i < count; i++)
            {
                var behaviour = mBehaviours[i];
                if (behaviour.GeneratePassiveAction(out theActionId))
                {
                    return true;
                }
            }
            theActionId = (byte)255;
            return false;
        }

        /// <summary>
        /// Any single behaviour returning false vetoes stopping.
        /// </summary>
        public bool CanStopAction()
        {
            bool can_stop = true;
            for (int i = 0, count = mBehaviours.Count; i < count; i++)
            {
                if (!mBehaviours[i].CanStopAction())
                {
                    can_stop = false;
                    break;
                }
            }
            return can_stop;
        }

        /// <summary>
        /// A behaviour's candidate target is accepted only if the AI can see it; otherwise the next
        /// behaviour is tried, and null is returned when none qualifies.
        /// </summary>
        public bool FindTarget(out IHpOwner theTarget)
        {
            for (int i = 0, count = mBehaviours.Count; i < count; i++)
            {
                if (mBehaviours[i].FindTarget(out theTarget) && mAi.CanVisibleTarget(theTarget))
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
            byte local_action_id;
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out local_action_id))
            {
                behaviour.OnActionStart(local_action_id);
            }
        }

        public void OnActionComplete(byte theActionId)
        {
            var behaviour = GetBehaviourByAction(theActionId);
            byte local_action_id;
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out local_action_id))
            {
                behaviour.OnActionComplete(local_action_id);
            }
        }

        public void OnActionStop(byte theActionId)
        {
            var behaviour = GetBehaviourByAction(theActionId);
            byte local_action_id;
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out local_action_id))
            {
                behaviour.OnActionStop(local_action_id);
            }
        }

        /// <summary>
        /// Unlike the Generate methods, this notifies every behaviour, not just the first.
        /// </summary>
        public void OnTargetChanged(IHpOwner theTarget)
        {
            for (int i = 0, count = mBehaviours.Count; i < count; i++)
            {
                mBehaviours[i].OnTargetChanged(theTarget);
            }
        }
    };
    #endregion
}
