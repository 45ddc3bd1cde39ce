/*
 * Routes AI events to a list of behaviours that share one global action id space. AddBehaviour
 * gives each behaviour a contiguous block of ids, starting at BeginActionId and sized by its
 * GetActionCount, so the stack can find the owner of any global id later. The action-generation
 * and target queries ask behaviours in the order they were added, and the first one that answers
 * true wins, so add order sets priority. Action lifecycle hooks go only to the owner of the id.
 * Animation hooks go to the owner of the AI's current action, and target changes and hits go to
 * every behaviour.
 */
using UnityEngine;
using System.Collections.Generic;
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Bot
{
    public class BehaviourStack
    {
        public const byte BeginActionId = 1;

        protected BotAi mAi;
        /// <summary>
        /// Next free global id, which is where the next added behaviour's block starts. Because it
        /// is a byte, the += in AddBehaviour wraps if the total number of actions passes 255.
        /// </summary>
        protected byte mEndActionId;
        protected List<AiBehaviour> mBehaviours = new List<AiBehaviour>();
        /// <summary>
        /// The pool drawn from by GenerateRandomAction. Nothing removes entries except Clear.
        /// </summary>
        protected List<byte> mRandomActionId = new List<byte>();

        public BehaviourStack(BotAi theAi)
        {
            mAi = theAi;
            mEndActionId = BeginActionId;
        }

        public BotAi Ai
        {
            get { return mAi; }
        }

        public int ActionCount
        {
            get
            {
                // Counts the ids handed out so far. For example, after adding one behaviour with 9
                // actions, mEndActionId is 10 and this returns 10 - 1 = 9.
                return mEndActionId - BeginActionId;
            }
        }

        public bool AddBehaviour(AiBehaviour theBehaviour)
        {
            // Adding the same instance twice is rejected, so it never gets a second id block.
            if (mBehaviours.Contains(theBehaviour))
                return false;

            theBehaviour.Parent = this;
            // Example: the first behaviour, with 9 actions, gets ids starting at 1 and moves the
            // counter to 10. A second behaviour with 1 action then starts at 10.
            theBehaviour.BeginActionId = mEndActionId;
            mEndActionId += theBehaviour.GetActionCount();
            mBehaviours.Add(theBehaviour);
            return true;
        }

        public TBehaviour GetBehaviour<TBehaviour>() where TBehaviour : AiBehaviour
        {
            // Returns the first behaviour, in add order, that can be cast to TBehaviour, so a
            // subclass instance also matches a request for its base type.
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
            {
                TBehaviour b = mBehaviours[pos] as TBehaviour;
                if (b != null)
                    return b;
            }
            return null;
        }

        public AiBehaviour GetBehaviourByAction(byte theActionId)
        {
            // The first behaviour in add order whose HaveAction accepts the id is treated as its
            // owner. This returns null if no behaviour accepts it.
            foreach (AiBehaviour b in mBehaviours)
            {
                if (b.HaveAction(theActionId))
                    return b;
            }
            return null;
        }

        public void Clear()
        {
            // Detaches every behaviour before the list is emptied. Resetting the counter below
            // makes the next AddBehaviour hand out ids from BeginActionId again.
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
            {
                AiBehaviour behaviour = mBehaviours[pos];
                behaviour.Parent = null;
            }

            mBehaviours.Clear();
            mRandomActionId.Clear();
            mEndActionId = BeginActionId;
        }

		public bool AddRandomAction(byte theActionId)
		{
			// Duplicates are kept, so an id added twice is twice as likely to be drawn.
			mRandomActionId.Add(theActionId);
			return true;
		}
		
		public bool GenerateRandomAction(out byte theActionId)
		{
		    theActionId = AiBehaviour.InvalidActionId;
			if (mRandomActionId.Count == 0)
				return false;
			
			// With integer arguments, Unity's Random.Range excludes the upper bound, so pos is
			// always a valid index.
			int pos = Random.Range(0, mRandomActionId.Count);
			theActionId = mRandomActionId[pos];
			return true;
		}

        //	Behaviours
        public void Initialize()
        {
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
                mBehaviours[pos].Initialize();
        }

        public void BeforeActionStart(byte theActionId)
        {
            AiBehaviour behaviour = GetBehaviourByAction(theActionId);
            byte localActionId;
            // Hooks receive the behaviour's local id, not the global one. The hook is skipped if
            // no behaviour owns the id or the conversion fails.
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out localActionId))
                behaviour.BeforeActionStart(localActionId);
        }

        public bool GenerateSpecialAction(out byte theActionId)
        {
            // Behaviours are asked in add order, and the first one that produces an action stops
            // the search. The same priority rule applies to GenerateAction, GeneratePassiveAction
            // and FindTarget.
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
            {
                if (mBehaviours[pos].GenerateSpecialAction(out theActionId))
                    return true;
            }
            theActionId = AiBehaviour.InvalidActionId;
            return false;
        }

        public bool GenerateAction(out byte theActionId)
        {
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
            {
                if (mBehaviours[pos].GenerateAction(out theActionId))
                    return true;
            }
            theActionId = AiBehaviour.InvalidActionId;
            return false;
        }

        public bool GeneratePassiveAction(out byte theActionId)
        {
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
            {
                if (mBehaviours[pos].GeneratePassiveAction(out theActionId))
                    return true;
            }
            theActionId = AiBehaviour.InvalidActionId;
            return false;
        }

        public bool CanStopAction()
        {
            // Only the behaviour that owns the AI's current action decides. If no behaviour owns
            // it, the action may always be stopped.
            AiBehaviour behaviour = GetBehaviourByAction(mAi.ActionId);
            if (behaviour != null)
                return behaviour.CanStopAction();
            return true;
        }

        public bool CanCaptureTarget(GameObject theTarget)
        {
            bool captureTarget = false;
            // A behaviour returning true means it has decided, and its out value becomes the
            // answer. If none returns true, the result is the out value from the last behaviour,
            // or false when the list is empty.
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
            {
                if (mBehaviours[pos].CaptureTarget(theTarget, out captureTarget))
                    break;
            }
            return captureTarget;
        }

        public bool FindTarget(out GameObject theTarget)
        {
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
            {
                if (mBehaviours[pos].FindTarget(out theTarget))
                    return true;
            }
            theTarget = null;
            return false;
        }

        public void OnActionStart(byte theActionId)
        {
            AiBehaviour behaviour = GetBehaviourByAction(theActionId);
            byte localActionId;
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out localActionId))
                behaviour.OnActionStart(localActionId);
        }

        public void OnActionComplete(byte theActionId)
        {
            AiBehaviour behaviour = GetBehaviourByAction(theActionId);
            byte localActionId;
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out localActionId))
                behaviour.OnActionComplete(localActionId);
        }

        public void OnActionStop(byte theActionId)
        {
            AiBehaviour behaviour = GetBehaviourByAction(theActionId);
            byte localActionId;
            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out localActionId))
                behaviour.OnActionStop(localActionId);
        }

        public void OnTargetChanged(GameObject theTarget)
        {
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
                mBehaviours[pos].OnTargetChanged(theTarget);
        }


        #region ActorAnimator.IAnimationListener

        public void OnAnimationStart(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            // Animation callbacks carry no action id, so they are routed to whichever behaviour
            // owns the AI's current action.
            AiBehaviour behaviour = GetBehaviourByAction(mAi.ActionId);
            if (behaviour != null)
                behaviour.OnAnimationStart(theAnimator, theAnimationId);
        }

        public void OnAnimationEvent(ActorAnimator theAnimator, string theEvent)
        {
            AiBehaviour behaviour = GetBehaviourByAction(mAi.ActionId);
            if (behaviour != null)
                behaviour.OnAnimationEvent(theAnimator, theEvent);
        }

        public void OnAnimationComplete(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            AiBehaviour behaviour = GetBehaviourByAction(mAi.ActionId);
            if (behaviour != null)
                behaviour.OnAnimationComplete(theAnimator, theAnimationId);
        }

        public void OnAnimationStop(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            AiBehaviour behaviour = GetBehaviourByAction(mAi.ActionId);
            if (behaviour != null)
                behaviour.OnAnimationStop(theAnimator, theAnimationId);
        }

        #endregion

        #region IHitListener
        public void OnGetHit(IHit theHit)
        {
            // Every behaviour sees every hit, whether or not it owns the current action.
            for (int i = mBehaviours.Count, pos = 0; pos < i; pos++)
                mBehaviours[pos].OnGetHit(theHit);
        }
        #endregion
    }
}
