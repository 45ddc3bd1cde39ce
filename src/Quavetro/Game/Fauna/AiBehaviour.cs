/*
 * Base for the pluggable creature behaviours. Each behaviour reaches its CreatureAI through the
 * BehaviourStack it belongs to. It owns a block of GetActionCount consecutive action ids starting
 * at BeginActionId, and the helpers at the end convert between local and global ids. Every virtual
 * hook defaults to doing nothing or to reporting no action with the Undefined id, so subclasses
 * override only what they use.
 */
using UnityEngine;
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Fauna
{
    public class AiBehaviour
    {
        protected BehaviourStack mParent;

        /// <summary>
        /// Each global id of this behaviour is this value plus a local id.
        /// </summary>
        protected byte mBeginActionId;

        public byte BeginActionId
        {
            get { return mBeginActionId; }
            set { mBeginActionId = value; }
        }

        /// <summary>
        /// Null until the behaviour is given a parent stack.
        /// </summary>
        public CreatureAI Ai { get { return (mParent != null) ? mParent.Ai : null; } }

        public BehaviourStack Parent { get { return mParent; } set { mParent = value; } }

        public enum Action : byte
        {
            /// <summary>
            /// Byte written to the out parameters whenever no action is chosen.
            /// </summary>
            Undefined = 255
        }

        public virtual byte GetActionCount()
        {
            return 0;
        }

        public virtual void Initialize()
        {
        }

        public virtual void BeforeActionStart(byte theLocalActionId)
        {
        }

        /// <summary>
        /// Generate methods report a choice by returning true with a global id. These defaults
        /// choose nothing.
        /// </summary>
        public virtual bool GenerateSpecialAction(out byte theActionId)
        {
            theActionId = (byte)Action.Undefined;
            return false;
        }

        public virtual bool GenerateAction(out byte theActionId)
        {
            theActionId = (byte)Action.Undefined;
            return false;
        }

        public virtual bool GeneratePassiveAction(out byte theActionId)
        {
            theActionId = (byte)Action.Undefined;
            return false;
        }

        public virtual bool CanStopAction()
        {
            return true;
        }

        /// <summary>
        /// The return value says whether this behaviour made a decision, and theResult holds that
        /// decision.
        /// </summary>
        public virtual bool CaptureTarget(GameObject theTarget, out bool theResult)
        {
            theResult = false;
            return false;
        }

        public virtual bool FindTarget(out GameObject theTarget)
        {
            theTarget = null;
            return false;
        }

        public virtual void OnActionStart(byte aLocalActionId)
        {
        }

        public virtual void OnActionStop(byte theLocalActionId)
        {
        }

        public virtual void OnActionComplete(byte theLocalActionId)
        {
        }

        public virtual void OnGetHit(IHit theHit)
        {
        }

        public virtual void OnTargetChanged(GameObject theTarget)
        {
        }

        public virtual void OnAnimationStart(CreatureAnimator theAnimator)
        {

        }
        public virtual void OnAnimationEvent(CreatureAnimator theAnimator, string theEvent)
        {
        }
        public virtual void OnAnimationComplete(CreatureAnimator theAnimator)
        {
        }
        public virtual void OnAnimationStop(CreatureAnimator theAnimator)
        {
        }

        public virtual void OnDeath()
        {
        }

        public byte GetGlobalActionId(byte theLocalActionId)
        {
            // Byte arithmetic: begin 3 plus local 2 gives 5. A sum past 255 wraps around.
            return (byte)(mBeginActionId + theLocalActionId);
        }

        public bool GetLocalActionId(byte theActionId, out byte theLocalActionId)
        {
            // Example with begin 3 and five actions: global 5 gives local 2, while global 8 is
            // rejected with Undefined.
            if (HaveAction(theActionId))
            {
                theLocalActionId = (byte)(theActionId - mBeginActionId);
                return true;
            }
            theLocalActionId = (byte)Action.Undefined;
            return false;
        }

        public bool HaveAction(byte theGlobalActionId)
        {
            // Half-open range computed in int: begin 3 with count 5 covers ids 3 through 7.
            return theGlobalActionId >= mBeginActionId && theGlobalActionId < (mBeginActionId + GetActionCount());
        }
    }
}
