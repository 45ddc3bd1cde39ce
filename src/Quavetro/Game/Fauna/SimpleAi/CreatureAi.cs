/*
 * Drives one creature. Each Update first advances the Mover; then, while running, it times the
 * current action and, when no action is active (id 255), selects a new one. Selection tries
 * special actions, then target actions if a target exists, then passive actions. The chosen id is
 * looked up in delegates that behaviours registered through AddAction. A delegate normally calls
 * StartAction or MoveTo to arm the action timer. The action ends when the timer expires or the
 * Mover stops, and OnActionStop resets the id to 255 so the next Update selects again. Initialize
 * must be called with the creature after the subclass constructor has filled the stack.
 */
using System.Collections.Generic;
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using UnityEngine;

namespace Quavetro.Game.Fauna.SimpleAi
{
    public class CreatureAi
    {
        /// <summary>
        /// Returns whether the action actually began; false skips the start notifications.
        /// </summary>
        public delegate bool Action();

        protected readonly BehaviourStack mBehaviourStack;
        private Creature mCreature;
        private IHpOwner mTarget;
        /// <summary>
        /// Maps global action ids to the delegates registered by behaviours; a duplicate id is
        /// refused by AddAction.
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<byte, Action> mActions = new System.Collections.Generic.Dictionary<byte, Action>();

        private float mActionDuration;
        private float mActionTime;
        /// <summary>
        /// 255 marks the idle state and is checked by Update to trigger selection.
        /// </summary>
        private byte mActionId = 255;
        private bool mActionRun;
        private bool mActionCompleted;
        
        private byte mPrevActionId = 255;

        public CreatureAi()
        {
            Mover = new Mover(this);
            mBehaviourStack = new BehaviourStack(this);
        }

        public bool Run { get; private set; }
        public Mover Mover { get; private set; }
        public Creature Creature { get { return mCreature; } }

        public IHpOwner Target
        {
            get { return mTarget; }
            // Notifies behaviours and clears Attacked only when the reference actually changes.
            set
            {
                if (mTarget != value)
                {
                    mTarget = value;
                    OnTargetChanged();
                }
            }
        }
        public bool Attacked { get; set; }
        /// <summary>
        /// These properties fall back to fixed defaults while no creature is attached.
        /// </summary>
        public int WalkSpeed { get { return mCreature != null ? mCreature.WalkSpeed : 100; } }
        public int RunSpeed { get { return mCreature != null ? mCreature.RunSpeed : 100; } }
        public bool Dead { get { return mCreature != null && mCreature.Dead; } }
        public int Hp { get { return mCreature != null ? mCreature.Hp : 0; } }
        public float AttackDistance { get { return mCreature != null ? mCreature.AttackDistance : 3.0f; } }
        public float VisibleRange { get { return mCreature != null ? mCreature.VisibleRange : 10.0f; } }
        public Vector2 Position { get { return mCreature != null ? mCreature.Position : Vector2.zero; } set { if (mCreature != null) { mCreature.Position = value; } } }
        public Land Land { get { return mCreature != null ? mCreature.Land : Land.Unknown; } }
        public IGameSession GameSession { get { return mCreature != null ? mCreature.GameSession : null; } }

        public void Initialize(Creature theCreature)
        {
            mCreature = theCreature;
            mBehaviourStack.Initialize();
        }

        public void Dispose()
        {
            if (Mover != null)
            {
                Mover.Dispose();
                Mover = null;
            }
        }

        public bool Start() { if (Run) { return false; } Run = true; return true; }
        /// <summary>
        /// Stopping the Mover calls back into OnMoverStop, which also ends any running action.
        /// </summary>
        public bool Stop() { if (!Run) { return false; } Run = false; Mover.Stop(); return true; }
        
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
        /// Refused while another action is timing. The id recorded here is the one later used by
        /// the start, complete and stop notifications.
        /// </summary>
        public bool StartAction(float theDuration, byte theActionId)
        {
            if (mActionRun)
            {
                return false;
            }
            mActionRun = true;
            mActionTime = 0.0f;
            mActionDuration = theDuration;
            mActionId = theActionId;
            return true;
        }

        public bool CanStopAction() { return mBehaviourStack.CanStopAction(); }
        public void StopAction() { if (mActionRun) OnActionStop(); }

        /// <summary>
        /// Short-circuit evaluation arms the timer only if the Mover actually started, using the
        /// Mover's computed travel time as the action duration.
        /// </summary>
        public bool MoveTo(float theX, byte theActionId) { return Mover != null && Mover.MoveTo(theX) && StartAction(Mover.Duration, theActionId); }

        public void Update(float theDelta)
        {
            // The Mover is advanced first, so an arrival during this frame ends the action before
            // the timer is checked.
            if (Mover != null) Mover.Update(theDelta);

            if (Run)
            {
                UpdateAction(theDelta);
                if (mActionId == 255)
                {
                    SelectNextAction();
                }
            }
        }

        private void UpdateAction(float theDelta)
        {
            if (mActionRun)
            {
                mActionTime += theDelta;
                // The comparison is strict. With a 1.0 duration and 0.5 deltas, the time reaches
                // 1.0 after two frames and completes on the third.
                if (mActionTime > mActionDuration)
                {
                    OnActionComplete();
                    OnActionStop();
                }
            }
        }

        private void SelectNextAction()
        {
            // A dead or zero-hp creature selects nothing and stays idle.
            if (Dead || Hp <= 0)
            {
                return;
            }
            RefreshTarget();
            byte action_id;
            bool can_action = mBehaviourStack.GenerateSpecialAction(out action_id);
            // Target actions are considered only with a target. If no behaviour offers one, the
            // target is dropped so it is not pursued again.
            if (!can_action && mTarget != null)
            {
                can_action = mBehaviourStack.GenerateAction(out action_id);
                if (!can_action)
                {
                    Target = null;
                }
            }
            if (!can_action)
            {
                can_action = mBehaviourStack.GeneratePassiveAction(out action_id);
            }
            if (!can_action)
            {
                return;
            }
            // Runs before the delegate so behaviours can set Mover.Speed before MoveTo computes
            // the duration.
            mBehaviourStack.BeforeActionStart(action_id);
            DoAction(action_id);
        }

        public void RefreshTarget()
        {
            if (mTarget != null)
            {
                // A dead or out-of-range target is cleared, which then triggers a fresh search
                // through LookAround.
                if (mTarget.Alive == false || CanVisibleTarget(mTarget) == false)
                {
                    Target = null;
                }
            }
            if (mTarget == null)
            {
                LookAround();
            }
        }

        /// <summary>
        /// Only horizontal distance counts, and the check is strict: with VisibleRange 10, a target
        /// exactly 10 units away is not visible.
        /// </summary>
        public bool CanVisibleTarget(IHpOwner theTarget) { return theTarget != null && mCreature != null && UnityEngine.Mathf.Abs(theTarget.Position.x - mCreature.Position.x) < VisibleRange; }
        public bool CanAttackTarget(IHpOwner theTarget) { return theTarget != null && mCreature != null && UnityEngine.Mathf.Abs(theTarget.Position.x - mCreature.Position.x) < AttackDistance; }

        private bool DoAction(byte theActionId)
        {
            Action action = null;
            // A missing delegate is logged and leaves the id at 255, so selection is retried on
            // the next Update.
            mActions.TryGetValue(theActionId, out action);
            if (action == null)
            {
                Debug.Log(string.Format("Can't find action fo state='{0}'", theActionId));
                return false;
            }
            // The delegate is expected to call StartAction or MoveTo, which sets the mActionId
            // that OnActionStart reports.
            if (action() == false)
            {
                return false;
            }
            OnActionStart();
            return true;
        }

        private void LookAround() { Target = FindTarget(); }
        public IHpOwner FindTarget()
        {
            IHpOwner target;
            if (mBehaviourStack.FindTarget(out target))
            {
                return target;
            }
            return null;
        }

        #region Action Handler
        protected void OnActionStart()
        {
            mActionCompleted = false;
            mBehaviourStack.OnActionStart(mActionId);
        }

        protected void OnActionComplete()
        {
            mActionCompleted = true;
            mBehaviourStack.OnActionComplete(mActionId);
        }

        /// <summary>
        /// The id is cleared and mActionRun is set false before stopping the Mover. The re-entrant
        /// OnMoverStop then finds nothing running and does not repeat the stop. A move that ends
        /// through the Mover arriving reaches this point without OnActionComplete.
        /// </summary>
        protected virtual void OnActionStop()
        {
            mActionRun = false;
            mPrevActionId = mActionId;
            mActionId = 255;
            if (Mover.IsRun)
            {
                Mover.Stop();
            }
            mBehaviourStack.OnActionStop(mPrevActionId);
        }
        private void OnTargetChanged()
        {
            mBehaviourStack.OnTargetChanged(mTarget);
            Attacked = false;
        }
        #endregion

        #region Mover
        public void OnMoverStart(Mover theMover)
        {
            // Movement is reported to multiplayer only while the AI is running and a creature is
            // attached.
            if (Run && mCreature != null && GameSession.IsMultiplayer)
            {
                GameSession.Multiplayer.OnCreatureMoveStartOffline(mCreature, theMover);
            }
        }

        public void OnMoverStop(Mover theMover)
        {
            StopAction();
        }

        public bool AttackTarget()
        {
            if (mCreature == null ||
                mTarget == null ||
                mTarget.Entity == null)
            {
                return false;
            }
            // The outcome depends entirely on Creature.Hit with the target's entity.
            return mCreature.Hit(mTarget.Entity);
        }
        #endregion
    };
}
