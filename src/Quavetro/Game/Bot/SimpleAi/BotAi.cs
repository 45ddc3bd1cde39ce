/*
 * Drives one bot each frame. Update moves the bot's Mover, times the current action, and when no
 * action is active (ActionId 255) asks the behaviour stack for the next action id and invokes the
 * delegate registered for it. A delegate keeps the bot busy by calling StartAction or MoveTo. The
 * action ends when its time runs out or the mover stops. Target changes go through the Target
 * setter so the behaviour stack is told. Nothing happens until Start sets Run.
 */
using System;
using System.Collections.Generic;
using Quavetro.Game.Rpgs;
using UnityEngine;

namespace Quavetro.Game.Bot.SimpleAi
{
    public class BotAi
    {
        /// <summary>
        /// Delegates registered with AddAction and invoked by DoAction when their id is chosen.
        /// </summary>
        public delegate bool Action();


        /// <summary>
        /// Id 255 is the "no action" marker, so a delegate registered under 255 is never invoked by
        /// SelectNextAction.
        /// </summary>
        protected readonly Dictionary<byte, Action> mActions = new Dictionary<byte, Action>();
        protected readonly BehaviourStack mBehaviourStack;
        private IHpOwner mTarget;
        private float mActionDuration;
        private float mActionTime;
        private bool mActionRun;
        private bool mActionCompleted;

        
        public BotAi(BotPlayer theBot)
        {
            Bot = theBot;
            Mover = new Mover(this);
            // The behaviours are added before Initialize is called on the stack.
            mBehaviourStack = new BehaviourStack(this);
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            mBehaviourStack.AddBehaviour(new RobberBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.Initialize();
        }
        
        public bool Run { get; private set; }
        /// <summary>
        /// Update asks for a new action only while this is 255; StartAction sets it and
        /// OnActionStop resets it.
        /// </summary>
        public byte ActionId { get; private set; } = 255;
        public byte PrevActionId { get; private set; } = 255;
        public Mover Mover { get; private set; }
        public BotPlayer Bot { get; }
        
        public IHpOwner Target
        {
            get { return mTarget; }
            set
            {
                // OnTargetChanged runs only on a real change, so assigning the same target again
                // leaves Attacked as it is.
                if (mTarget != value)
                {
                    mTarget = value;
                    OnTargetChanged();
                }
            }
        }
        
        public bool Attacked { get; set; }
        public bool Dead { get { return Bot != null && Bot.Hp <= 0; } }
        /// <summary>
        /// When there is no bot, these fall back to fixed defaults instead of throwing.
        /// </summary>
        public float AttackDistance { get { return Bot != null ? Bot.GetAttackDistance() : 3f; } }
        public float VisibleRange { get { return Bot != null ? Bot.VisibleRange : 10f; } }
        public Vector2 Position { get { return Bot != null ? Bot.Position : Vector2.zero; } set { if (Bot != null) Bot.Position = value; } }
        public Quavetro.Game.Base.Land Land { get { return Bot != null ? Bot.Land : Quavetro.Game.Base.Land.Unknown; } }
        public Quavetro.Game.Base.Location Location { get { return Bot != null ? Bot.Location : Quavetro.Game.Base.Location.Unknown; } }

        public Quavetro.Game.Session.IGameSession GameSession { get { return Bot?.GameSession; } }


        public void Dispose()
        {
            if (Mover != null)
            {
                Mover.Dispose();
                Mover = null;
            }
        }
        /// <summary>
        /// Returns false when already running, so callers can tell whether the call changed state.
        /// </summary>
        public bool Start()
        {
            if (Run)
            {
                return false;
            }

            Run = true;
            return true;
        }

        public bool Stop()
        {
            if (!Run)
            {
                return false;
            }

            Run = false;
            // If the mover was moving, Mover.Stop calls back OnMoverStop, which also ends a
            // running action.
            Mover.Stop();
            return true;
        }

        /// <summary>
        /// Duplicate ids are rejected and the first registered delegate is kept.
        /// </summary>
        public bool AddAction(byte theActionId, Action theAction)
        {
            if (mActions.ContainsKey(theActionId))
            {
                return false;
            }

            mActions.Add(theActionId, theAction);
            return true;
        }

        /// <summary>
        /// Only one timed action runs at a time. An action delegate that never calls this leaves
        /// ActionId at 255, so the next Update selects again.
        /// </summary>
        public bool StartAction(float theDuration, byte theActionId)
        {
            if (mActionRun) { return false; }
            mActionRun = true;
            mActionTime = 0;
            mActionDuration = theDuration;
            ActionId = theActionId;
            return true;
        }

        public bool CanStopAction()
        {
            return mBehaviourStack.CanStopAction();
        }

        public void StopAction()
        {
            if (mActionRun)
            {
                OnActionStop();
            }
        }

        public bool MoveTo(float theX, byte theActionId)
        {
            // Short-circuit order: if the mover refuses (already moving or already at theX), no
            // action starts. Otherwise the action lasts exactly the mover's travel duration.
            return Mover != null && 
                   Mover.MoveTo(theX) && 
                   StartAction(Mover.Duration, theActionId);
        }

        public void Update(float theDelta)
        {
            if (!Run) { return; }
            // The mover is updated first, so an arrival in this frame ends the action through
            // OnMoverStop. A new action can then be selected in the same frame.
            if (Mover != null) { Mover.Update(theDelta); }
            UpdateAction(theDelta);
            if (ActionId == 255)
            {
                SelectNextAction();
            }
        }

        private void UpdateAction(float theDelta)
        {
            if (mActionRun)
            {
                mActionTime += theDelta;
                // Strict comparison: with duration 2 and deltas of 1, time is 2 after two frames
                // (not past), and the action ends on the third.
                if (mActionTime > mActionDuration)
                {
                    // Completion is reported before the stop, so the behaviour stack sees
                    // OnActionComplete and then OnActionStop for the same id.
                    OnActionComplete();
                    OnActionStop();
                }
            }
        }

        private void SelectNextAction()
        {
            if (Dead) { return; }
            RefreshTarget();
            byte next;            
            // Priority is special action, then an action that needs a target, then a passive one.
            // next keeps what the last attempted call wrote, and 255 means there is nothing to do.
            if (mBehaviourStack.GenerateSpecialAction(out next))
            {
            }
            else if (mTarget != null && mBehaviourStack.GenerateAction(out next))
            {
            }
            else if (mBehaviourStack.GeneratePassiveAction(out next))
            {
            }
            if (next == 255) { return; }
            mBehaviourStack.BeforeActionStart(next);
            DoAction(next);
        }

        /// <summary>
        /// A target that is no longer valid or capturable is dropped, which fires OnTargetChanged.
        /// LookAround then searches for a new one.
        /// </summary>
        public void RefreshTarget()
        {
            IHpOwner target = mTarget;
            if (target != null && !target.ValidTarget)
            {
                Target = null;
            }
            if (mTarget != null && !CanCaptureTarget(mTarget))
            {
                Target = null;
            }
            LookAround();
        }

        public bool CanCaptureTarget(IHpOwner theTarget)
        {
            return mBehaviourStack.CanCaptureTarget(theTarget);
        }

        private bool DoAction(byte theActionId)
        {
            Action action = null;
            mActions.TryGetValue(theActionId, out action);
            // An unregistered id is only logged, so ActionId stays 255 and selection is retried on
            // the next Update.
            if (action == null)
            {
                Debug.Log(string.Format("Can't find action fo state='{0}'", theActionId));
                return false;
            }

            if (!action.Invoke())
            {
                return false;
            }
            return true;
        }


        private void LookAround()
        {
            // The search runs only when there is no target and the bot is alive.
            if (mTarget == null && !Dead)
            {
                Target = FindTarget();
            }
        }

        public IHpOwner FindTarget()
        {
            IHpOwner result = null;
            if (mBehaviourStack.FindTarget(out result))
            {
                return result;
            }
            return null;
        }

        protected void OnActionStart()
        {
            mActionCompleted = false;
            mBehaviourStack.OnActionStart(ActionId);
        }

        protected void OnActionComplete()
        {
            mActionCompleted = true;
            mBehaviourStack.OnActionComplete(ActionId);
        }

        private void OnActionStop()
        {
            // mActionRun is cleared first, so the OnMoverStop callback from Mover.Stop below finds
            // no running action and does not re-enter.
            mActionRun = false;
            // The ended id is kept in PrevActionId before ActionId is reset to 255, and it is
            // passed to the behaviour stack.
            PrevActionId = ActionId;
            ActionId = 255;
            if (Mover.IsRun)
            {
                Mover.Stop();
            }
            mBehaviourStack.OnActionStop(PrevActionId);
            if(mActionCompleted)
            {
            }
        }

        private void OnTargetChanged()
        {
            mBehaviourStack.OnTargetChanged(mTarget);
            // Any target change, including to null, clears Attacked.
            Attacked = false;
        }

        public void OnMoverStart(Mover theMover)
        {
        }
        
        public void OnMoverStop(Mover theMover)
        {
            // A mover that arrives or is stopped ends the current action.
            StopAction();
        }
    }
}
