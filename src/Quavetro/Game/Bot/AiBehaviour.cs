/*
 * Base class for bot behaviours held in a BehaviourStack, which supplies the AI through Parent.
 * Each behaviour owns a contiguous block of global action ids that starts at BeginActionId and
 * spans GetActionCount entries. GetGlobalActionId and GetLocalActionId translate between that
 * block and the behaviour's own zero-based ids. The virtual hooks do nothing by default, and the
 * Generate, CaptureTarget and FindTarget methods return false, meaning no proposal or no decision,
 * so a subclass overrides only what it handles. The constructor resolves the scene loader, game
 * session and action statistic from Engine.DContainer.
 */
using System;
using UnityEngine;


using Quavetro.Game.Base;
using Quavetro.Game.Actors;
using Quavetro.Game.Session;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Bot
{
    public class AiBehaviour
    {
        #region Declaration
        public enum Action : byte
        {
            /// <summary>
            /// Marks the absence of an action. InvalidActionId holds the same 0xFF value as a plain
            /// constant.
            /// </summary>
            Undefined = 0xFF,
        }

        public const byte InvalidActionId = 0xFF;
        
        protected BehaviourStack mParent;
        /// <summary>
        /// First global id of this behaviour's block; every translation below offsets from it.
        /// </summary>
        protected byte mBeginActionId;
        protected SceneLoader sceneLoader;
        protected Session.IGameSession gameSession;
        protected RawActionStatistic rawStatistic;
        #endregion Declaration
        
        #region Functions
        public byte BeginActionId
        {
            get { return mBeginActionId; }
            set { mBeginActionId = value; }
        }
        
        public BotAi Ai
        {
            // Null until the behaviour is placed in a stack, which is why callers check it before
            // use.
            get { return mParent == null ? null : mParent.Ai; }
        }

        public BehaviourStack Parent
        {
            get { return mParent; }
            set { mParent = value; }
        }
        #endregion Functions
        
        #region Initialization
        public AiBehaviour()
        {
            sceneLoader = Engine.DContainer.Resolve<SceneLoader>();
            gameSession = Engine.DContainer.Resolve<IGameSession>();
            rawStatistic = Engine.DContainer.Resolve<RawActionStatistic>();
        }
        #endregion Initialization

        #region Behaviour
        public virtual byte GetActionCount()
        {
            return 0;
        }
        
        public virtual void Initialize() { }

        public virtual void BeforeActionStart(byte theLocalActionId) { }
        
        public virtual void OnActionStart(byte theLocalActionId) { }
        
        public virtual void OnActionComplete(byte theLocalActionId) { }

        public virtual void OnActionStop(byte theLocalActionId) { }
        
        /// <summary>
        /// Each Generate method reports through its return value whether it proposed an action.
        /// When it returns false, the id is Undefined.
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
        /// The return value says whether this behaviour decided, and theResult carries the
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
        
        public virtual void OnTargetChanged(GameObject theTarget) { }
        
        public virtual void OnAnimationStart(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId) { }
        
        public virtual void OnAnimationEvent(ActorAnimator theAnimator, string theEvent) { }

        public virtual void OnAnimationComplete(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId) { }

        public virtual void OnAnimationStop(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId) { }

        public virtual void OnGetHit(IHit theHit) { }
        
        public byte GetGlobalActionId(byte theLocalActionId)
        {
            // Adds the local id to the block start and wraps as a byte. With BeginActionId 5,
            // local 0 gives 5 and local 2 gives 7, while a start of 250 plus local 10 wraps to 4.
            return (byte)(mBeginActionId + theLocalActionId);
        }
        
        public bool GetLocalActionId(byte theGlobalActionId, out byte theLocalActionId)
        {
            // Only ids inside this behaviour's block convert; any other id yields Undefined and
            // false. For example, with start 5 and one action, 5 gives local 0 and 6 fails.
            if (HaveAction(theGlobalActionId))
            {
                theLocalActionId = (byte)(theGlobalActionId - mBeginActionId);
                return true;
            }
            
            theLocalActionId = (byte)Action.Undefined;
            return false;
        }
        
        public bool HaveAction(byte theGlobalActionId)
        {
            // The sum is computed as an int, so the upper bound does not wrap. A start of 5 with a
            // count of 1 accepts only 5.
            return theGlobalActionId >= mBeginActionId
                && theGlobalActionId < (mBeginActionId + GetActionCount());
        }
        #endregion Behaviour
    }
}
