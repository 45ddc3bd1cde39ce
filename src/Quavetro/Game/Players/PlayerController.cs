/*
 * Runs a player actor each frame by turning command ids into action ids and running the registered
 * action delegates. Action ids stay active until a timer, the mover or an interruption ends them.
 * Update checks in order that the controller is running and alive, generates a command unless one
 * was just set or the session is paused, picks a new action when idle, advances the action timer,
 * and handles a held pick-up button. The controller owns the shared state: current and previous
 * command and action ids, the target and one fixed pose. The behaviour stack gets every command,
 * action, animation, target and hit event and decides what to generate. Until Initialize supplies
 * a PlayerBehaviour, Dead reads true and Update does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Engine;
using Engine.Input;
using Engine.Common;
using Engine.Components;
using Engine.Components.Extenstions;
using Engine.Carrier;

using Quavetro.Game.Actors;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Entities;
using Quavetro.Game.Session;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Quavetro.Game.Traps;
using Quavetro.Game.Loots;
using Quavetro.Game.Flora;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils.Physics;
using Quavetro.Game.UI;
using EntityType = Quavetro.Game.Rpgs.EntityType;

namespace Quavetro.Game.Players
{
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Returning false tells DoAction the action did not start, and SelectNextAction then drops
        /// the current command. Inside this class the bare name Action means this delegate, which
        /// is why the parameterless system delegate is written out in full for mCommandComplete.
        /// </summary>
        public delegate bool Action();
        /// <summary>
        /// Used by the finder helpers to accept or reject a candidate object; a null filter accepts
        /// every active object.
        /// </summary>
        public delegate bool GameObjectFilter(GameObject theGameObject);
        /// <summary>
        /// Exclusive poses such as sitting or praying: SetFixedState only enters one from None, and
        /// ResetFixedState only leaves the one that is current.
        /// </summary>
        public enum State : byte
        {
            None        = 0,
            Resurrected = 1,
            Turned      = 2,
            Sitting     = 3,
            Prayed      = 4,
            Shield      = 5,
            InDoorway   = 6
        }

        #region Attributes

        public const float BackVisibleDistance = 2f;
        /// <summary>
        /// Tolerance added to the x-distance limits in CanAttackTarget and CanCaptureTarget, so a
        /// target exactly at the limit still counts despite float rounding.
        /// </summary>
        public const float TargetRangeError    = 0.01f;
        public const float MinMoveDistance     = 0.001f;

        /// <summary>
        /// Sentinel meaning "no command" or "no action" for every byte id field here, so 255 cannot
        /// be registered as a real command or action id.
        /// </summary>
        private const byte                    NoAction = 255;
        /// <summary>
        /// Input button id polled in Update; holding it repeats the nearest-loot pick-up.
        /// </summary>
        private const int                     PickupInputActionId = 4;

        protected PlayerBehaviour             mBehaviour;
        protected BehaviourStack              mBehaviourStack;
        protected bool                        mRun;
        /// <summary>
        /// Set by SetCommand so the next Update does not replace an explicitly chosen command with
        /// a generated one; it is cleared after one skipped frame, and a paused frame also clears
        /// it.
        /// </summary>
        protected bool                        mSkipCommandGeneration;
        protected byte                        mCommandId = NoAction;
        protected byte                        mPrevCommandId = NoAction;
        protected byte                        mActionId = NoAction;
        protected byte                        mPrevActionId = NoAction;
        /// <summary>
        /// Action id to delegate run by DoAction; AddAction keeps the first delegate registered for
        /// an id.
        /// </summary>
        protected System.Collections.Generic.Dictionary<byte, Action>    mActions = new System.Collections.Generic.Dictionary<byte, Action>();
        /// <summary>
        /// Command id to the action id whose completed run finishes that command, checked in
        /// OnActionStop.
        /// </summary>
        protected System.Collections.Generic.Dictionary<byte, byte>      mCommands = new System.Collections.Generic.Dictionary<byte, byte>();
        protected GameObject                  mTarget;
        /// <summary>
        /// Extra x-reach toward the current target, taken from its InteractiveElement in
        /// OnTargetChanged and 0 when there is none.
        /// </summary>
        protected float                       mTargetContactRange = 0f;
        /// <summary>
        /// Scratch list refilled on every FindTargets call.
        /// </summary>
        protected List<GameObject>            mAvailableTargets = new List<GameObject>();
        /// <summary>
        /// Callback passed to SetCommand; CompleteCommand calls it at most once and clears it,
        /// while replacing the command drops it uncalled.
        /// </summary>
        protected System.Action               mCommandComplete;
        /// <summary>
        /// Timing for actions started by StartAction: UpdateAction adds frame time to mActionTime
        /// and ends the action once it passes mActionDuration.
        /// </summary>
        protected float                       mActionDuration;
        protected float                       mActionTime;
        /// <summary>
        /// True only for timed actions; MoveTo sets mActionId without it, so moves end through the
        /// mover's stop event instead of the timer.
        /// </summary>
        protected bool                        mActionRun = false;
        /// <summary>
        /// Distinguishes an action that ran to its end from one interrupted by StopAction; only
        /// completed actions can complete a command.
        /// </summary>
        protected bool                        mActionCompleted = false;
        protected State                       mFixedState = State.None;
        /// <summary>
        /// Action id stored with the fixed state; NoAction when no fixed state is active.
        /// </summary>
        protected byte                        mResetFixedStateActionId = NoAction;
        protected bool                        mShowGettingHit = false;
        /// <summary>
        /// Counts hits taken while the current action can be stopped; OnGetHit interrupts on counts
        /// 0, 4, 8 and so on.
        /// </summary>
        protected int                         mHitCount = 0;
        protected bool                        mActorUseStamina = true;
        /// <summary>
        /// How long the pick-up button had been held as of the last frame, or 0 after release;
        /// compared against 0.5 second steps to repeat pick-ups.
        /// </summary>
        private float                         mPickupTime = 0f;
        private const float                   mPickupTimeRepeat = 0.5f;
        /// <summary>
        /// Health bar shown for the current target, hidden when the target is cleared.
        /// </summary>
        protected GameObject                  mHealthBarObject;

        protected readonly Engine.Input.IInputModule mInputModule;
        protected readonly SceneCamera               mSceneCamera;
        protected readonly Manager                   mCarrierManager;
        /// <summary>
        /// The list handed out by FindTargets; callers all get this same instance, and the next
        /// call replaces its contents.
        /// </summary>
        protected readonly List<GameObject>          mTargets = new List<GameObject>();

        public IInputModule InputModule
        { get { return mInputModule; } }
        public SceneCamera SceneCamera
        { get { return mSceneCamera; } }
        public Manager CarrierManager
        { get { return mCarrierManager; } }
        /// <summary>
        /// These accessors forward to the PlayerBehaviour and return null or zero values until
        /// Initialize has supplied one.
        /// </summary>
        public ActorMover Mover
        { get { return mBehaviour != null ? mBehaviour.Mover : null; } }
        public PlayerBehaviour Behaviour
        { get { return mBehaviour; } }
        public Player Player
        { get { return mBehaviour != null ? mBehaviour.Player : null; } }
        public ActorAnimator Animator
        { get { return mBehaviour != null ? mBehaviour.Animator : null; } }
        public GameObject Target
        {
            get { return mTarget; }
            set
            {
                if (mTarget != value) {
                    mTarget = value;
                    OnTargetChanged();
                }
            }
        }
        public Vector2 Position
        { get { return mBehaviour != null ? mBehaviour.Position : Vector2.zero; } }
        /// <summary>
        /// The range properties fall back to RangeF.One whenever the behaviour, its actor or the
        /// actor data is missing.
        /// </summary>
        public RangeF VisibleRange
        { get { return mBehaviour != null && mBehaviour.Actor != null && mBehaviour.Actor.Data != null ? mBehaviour.Actor.Data.VisibleRange : RangeF.One; } }
        public RangeF AttackRange
        { get { return mBehaviour != null && mBehaviour.Actor != null && mBehaviour.Actor.Data != null ? mBehaviour.Actor.Data.AttackRange : RangeF.One; } }
        public RangeF FellingRange
        { get { return mBehaviour != null && mBehaviour.Actor != null && mBehaviour.Actor.Data != null ? mBehaviour.Actor.Data.FellingRange : RangeF.One; } }
        public RangeF MiningRange
        { get { return mBehaviour != null && mBehaviour.Actor != null && mBehaviour.Actor.Data != null ? mBehaviour.Actor.Data.MiningRange : RangeF.One; } }
        public RangeF CollectRange
        { get { return mBehaviour != null && mBehaviour.Actor != null && mBehaviour.Actor.Data != null ? mBehaviour.Actor.Data.CollectRange : RangeF.One; } }
        /// <summary>
        /// True when no behaviour is attached, which keeps Update idle before Initialize.
        /// </summary>
        public bool Dead
        { get { return mBehaviour == null || mBehaviour.Dead; } }
        public bool Dying
        { get { return mBehaviour == null || mBehaviour.Dying; } }
        public State FixedState
        { get { return mFixedState; } }
        /// <summary>
        /// True only while a fixed state is active and it was entered with a real reset action id.
        /// </summary>
        public bool IsFixedStateWithRemoveAction
        { get { return mFixedState != State.None && (mResetFixedStateActionId != NoAction); } }
        public bool Resurrected       
        { get { return mFixedState == State.Resurrected; } }
        public bool Sitting       
        { get { return mFixedState == State.Sitting; } }
        public bool Turned       
        { get { return mFixedState == State.Turned; } }
        public bool Prayed       
        { get { return mFixedState == State.Prayed; } }
        public bool InDoorway       
        { get { return mFixedState == State.InDoorway; } }
        public bool ShowGettingHit
        {
            get { return mShowGettingHit; }
            set { mShowGettingHit = value; }
        }
        public byte ResetFixedStateActionId
        { get { return mResetFixedStateActionId; } }
        /// <summary>
        /// Falls back to 1 without a behaviour; it is part of the reach sum in CanAttackTarget.
        /// </summary>
        public float AttackDistance
        { get { return mBehaviour != null ? mBehaviour.AttackDistance : 1; } }
        public float TargetContactRange
        { get { return mTargetContactRange; } }
        public byte CommandId
        { get { return mCommandId; } }
        public byte PrevCommandId
        { get { return mPrevCommandId; } }
        public byte ActionId
        { get { return mActionId; } }
        public byte PrevActionId
        { get { return mPrevActionId; } }
        public float AnimationTimeScale
        { get { return mBehaviour != null ? mBehaviour.AnimationTimeScale : 1f; } }
        public bool ShieldActivated
        { get { return mFixedState == State.Shield; } }
        public IGameSession GameSession
        { get { return mBehaviour != null ? mBehaviour.GameSession : null; } }
        public GameBalance GameBalance
        { get { return mBehaviour != null ? mBehaviour.GameBalance : null; } }

        #endregion Attributes

        /// <summary>
        /// Services are resolved from the container at construction, and the behaviours are all
        /// registered here, before Initialize. GetBehaviour looks behaviours up by type, so the
        /// Interact calls rely on the felling, collecting, mining, attack, use, pickup and make
        /// behaviours being present.
        /// </summary>
        public PlayerController()
        {
            DContainer.TryResolve<IInputModule>(out mInputModule);
            DContainer.TryResolve<SceneCamera>(out mSceneCamera);
            DContainer.TryResolve<Manager>(out mCarrierManager);

            mBehaviourStack = new BehaviourStack(this);
            // -- Passive
            mBehaviourStack.AddBehaviour(new EmotionBehaviour());
            mBehaviourStack.AddBehaviour(new ShieldBehaviour());
            mBehaviourStack.AddBehaviour(new SittingBehaviour());
            mBehaviourStack.AddBehaviour(new PrayedBehaviour());
            mBehaviourStack.AddBehaviour(new MiningBehaviour());
            mBehaviourStack.AddBehaviour(new TurnBehaviour());
            // -- Actions
            mBehaviourStack.AddBehaviour(new FellingBehaviour());
            mBehaviourStack.AddBehaviour(new CollectingBehaviour());
            mBehaviourStack.AddBehaviour(new CrackBehaviour());
            mBehaviourStack.AddBehaviour(new DigingBehaviour());
            mBehaviourStack.AddBehaviour(new CraftBehaviour());
            mBehaviourStack.AddBehaviour(new AttackBehaviour());
            mBehaviourStack.AddBehaviour(new MakeBehaviour());
            mBehaviourStack.AddBehaviour(new UseBehaviour());
            mBehaviourStack.AddBehaviour(new PickupBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new DoorBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
        }

        /// <summary>
        /// Stores the behaviour, subscribes to mover and animator events when they exist, and
        /// initializes the stack last. Without a mover, moves never reach OnMoverStop; without an
        /// animator, the animated StartAction overloads always fail.
        /// </summary>
        public void Initialize(PlayerBehaviour theBehaviour)
        {
            mBehaviour = theBehaviour;

            ActorMover lMover = Mover;
            if (lMover != null) {
                lMover.StartEvent    += OnMoverStart;
                lMover.ChangeEvent   += OnMoverChange;
                lMover.StopEvent     += OnMoverStop;
            }
        
            ActorAnimator lAnimatior = Animator;
            if (lAnimatior != null) {
                lAnimatior.StartEvent    += OnAnimatorStart;
                lAnimatior.SpineEvent    += OnAnimatorEvent;
                lAnimatior.CompleteEvent += OnAnimationComplete;
                lAnimatior.StopEvent     += OnAnimationStop;
            }

            mBehaviourStack.Initialize();
        }

        public TBehaviour GetBehaviour<TBehaviour>()
            where TBehaviour: ControllerBehaviour
        {
            return mBehaviourStack.GetBehaviour<TBehaviour>();
        }

        void Update()
        {
            // StopEx clears mRun, so a stopped or dead player neither generates commands nor
            // advances actions.
            if (!mRun || Dead) { return; }

            // An explicitly set command survives one frame; while the actor session is paused no
            // commands are generated at all.
            if (!mSkipCommandGeneration && !Kernel.GameSession.Actors.Pause) {
                GenerateCommand();
            } else {
                mSkipCommandGeneration = false;
            }

            // A new action is chosen only when none is active, so a running timed action or move
            // is never replaced here.
            if (mActionId == NoAction) 
            {
                SelectNextAction();
            }
            UpdateAction(Time.deltaTime);

            // A stunned player cannot pick up, and releasing the button resets the repeat clock.
            if (Kernel.InputModule.GetButton(PickupInputActionId)
                && Player != null && !Player.IsStunned) {
                // The first frame of a press picks up at once because mPickupTime is 0. After that
                // it picks up again whenever the held time crosses a new 0.5 second step. Example:
                // last frame 0.9 s gives count 1, this frame 1.2 s gives 2, 1 < 2, so it picks up
                // again.
                var lRepeatCount = (int) (mPickupTime/mPickupTimeRepeat);
                var lPickupTime  = Kernel.InputModule.GetButtonTimePressed(PickupInputActionId);
                if (mPickupTime == 0 || (lRepeatCount < ((int) (lPickupTime/mPickupTimeRepeat)))) {
                    // Takes the "pickup"-tagged object nearest on x that LootFilter accepts,
                    // meaning it is within visible range, inside the view band and carries loot or
                    // a trap.
                    var lGo = FindNearestTargetByTag(LootFilter, "pickup");
                    if (lGo != null) {
                        var lLootGo = lGo.GetComponent<LootBehaviour>();
                        if (lLootGo != null) {
                            lLootGo.PickUp(); 
                        }

                        var lTrapGo = lGo.GetComponent<TrapBehaviour>();
                        if (lTrapGo != null) {
                            lTrapGo.PickUp(); 
                        }
                    }
                }
                // Stored after the check so the next frame compares against this frame's held
                // time.
                mPickupTime = lPickupTime;
            } else {
                mPickupTime = 0f;
            }
        }
    
        /// <summary>
        /// Halts per-frame processing and the mover but leaves the current command and action ids
        /// as they are.
        /// </summary>
        public void StopEx()
        {
            mRun = false;
            if (Mover != null) {
                Mover.Stop(); 
            }
        }
        public void StarEx()
        {
            mRun = true;
        }
        /// <summary>
        /// Routes a target to the behaviour for its kind. It fails at once while stunned. The
        /// HpOwner is searched under the target first, then on its direct parent. Felling and
        /// collecting plants return the behaviour's result directly. Other plant types and rocks
        /// fall through to the tag switch.
        /// </summary>
        public bool Interact(GameObject theTarget, Action<GameObject> theCrucialAction = null)
        {
            if (Player != null && Player.IsStunned) { return false; }

            var lHpOwner = theTarget.FindRecursive<HpOwner>(false);
            if (lHpOwner == null) {
                lHpOwner = theTarget.transform.parent != null ? theTarget.transform.parent.GetComponent<HpOwner>() : null;
            }

            if (lHpOwner != null) {
                switch (lHpOwner.EntityType) {
                    case EntityType.Plant:
                        {
                            var lPlant = (lHpOwner.Entity as Flora.Plant);
                            if (lPlant != null) {
                                switch (lPlant.Type) {
                                    case PlantType.Cutting:   return GetBehaviour<FellingBehaviour>().Interact(lHpOwner.gameObject, theCrucialAction);
                                    case PlantType.Collecting:
                                    case PlantType.Picking:   return GetBehaviour<CollectingBehaviour>().Interact(lHpOwner.gameObject, theCrucialAction);
                                }
                            }
                        }
                        break;

                    case EntityType.Rock:
                        {
                            var lRock = (lHpOwner.Entity as Rock);
                            if (lRock != null) {
                                // A line is cast from the player to the rock on the "Dungeon"
                                // layer, and the first rock it hits is mined, so a closer rock on
                                // the way is mined before the clicked one.
                                var lSourcePosition = (Vector2) gameObject.transform.position;
                                var lTargetPosition = (Vector2) lHpOwner.gameObject.transform.position;
                                var lLines = Physics2DExt.Linecast(lSourcePosition, 
                                                                   lTargetPosition,
                                                                   "Dungeon");
                                var lRocks = lLines.Where(go => {
                                    var lHp = go.GetComponent<HpOwner>();
                                    return lHp != null && lHp.Entity is Rock;
                                }); 
                                // The mining result is not returned; the tag switch below decides
                                // the return value.
                                GetBehaviour<MiningBehaviour>().Interact(lRocks.First(), theCrucialAction);
                            }
                        }
                        break;
                }
            }

            switch (theTarget.tag) {
                case "attack": 
                // Enemies are attacked directly, but for buildings the attack goes to the object
                // holding the HpOwner, which may be the target's parent.
                case "Pawn":      return GetBehaviour<AttackBehaviour>().Interact(theTarget, theCrucialAction);
                case "Buildings": return GetBehaviour<AttackBehaviour>().Interact(lHpOwner.gameObject, theCrucialAction);
                // Use, pickup and make are started but report false to the caller.
                case "use":       GetBehaviour<UseBehaviour>().Interact(theTarget, null);     break;
                case "pickup":    GetBehaviour<PickupBehaviour>().Interact(theTarget, null);  break;
                case "make":      GetBehaviour<MakeBehaviour>().Interact(theTarget, null);    break;
            }
            return false;
        }
        /// <summary>
        /// Fails while any fixed state is active, even the same one, so poses never stack. On
        /// success the behaviour is told so it can apply the pose.
        /// </summary>
        public bool SetFixedState(State theState, byte theResetStateActionId)
        {
            if (mFixedState != State.None) { return false; }

            mFixedState = theState;
            mResetFixedStateActionId = theResetStateActionId;
            
            if (mBehaviour != null) {
                mBehaviour.ControllerFixedState(theState);
            }
            return true;
        }
        /// <summary>
        /// Only clears the state that is actually active, so clearing Sitting while Praying returns
        /// false and changes nothing.
        /// </summary>
        public bool ResetFixedState(State theState)
        {
            if (mFixedState != theState) { return false; }

            mFixedState = State.None;
            mResetFixedStateActionId = NoAction;

            if (mBehaviour != null) {
                mBehaviour.ControllerResetState(theState);
            }
            return true;
        }

        /// <summary>
        /// Generated commands go through SetCommand and are subject to the same pause, stun and
        /// can-stop checks.
        /// </summary>
        private void GenerateCommand()
        {
            byte lCommandId;
            if (mBehaviourStack.GenerateCommand(out lCommandId)) {
                SetCommand(lCommandId);
            }
        }

        #region Commands

        /// <summary>
        /// Registers which action finishes a command; a second mapping for the same command id is
        /// rejected.
        /// </summary>
        public bool AddCommand(byte theGlobalCommandId, byte theGlobalActionId)
        {
            if (mCommands.ContainsKey(theGlobalCommandId)) {
                return false;
            }
            mCommands[theGlobalCommandId] = theGlobalActionId;
            return true;
        }
        /// <summary>
        /// Needs a Player to be present. Setting the id already active returns false and keeps the
        /// old callback. Otherwise the running action and command are stopped first, so the stack
        /// sees the old command stop before the new one starts.
        /// </summary>
        public bool SetCommand(byte theCommandId, System.Action theCommandComplete = null)
        {
            if (Player.IsPause || Player.IsStunned) { return false; }

            if (CanStopCommand() && mCommandId != theCommandId) {
                StopAction();
                StopCommand();
                mCommandId = theCommandId;
                mCommandComplete = theCommandComplete;
                mSkipCommandGeneration = true;
                OnCommandStart(mCommandId);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does nothing without a command; otherwise it records the id as previous before notifying
        /// the stack.
        /// </summary>
        public void StopCommand()
        {
            if (mCommandId == NoAction) { return; }

            mPrevCommandId = mCommandId;
            mCommandId = NoAction;

            OnCommandStop(mPrevCommandId);
        }
        /// <summary>
        /// True when there is no command, or when an action is active and the stack allows stopping
        /// it. A command whose action slot is empty cannot be replaced.
        /// </summary>
        public bool CanStopCommand()
        {
            return (mActionId != NoAction && CanStopAction()) || (mCommandId == NoAction);
        }
        /// <summary>
        /// The callback runs and is cleared before StopCommand. OnCommandComplete then receives
        /// mPrevCommandId, which StopCommand has just set, so the stack sees stop and then complete
        /// for the same id.
        /// </summary>
        protected void CompleteCommand()
        {
            if (mCommandComplete != null) {
                mCommandComplete();
                mCommandComplete = null;
            }
            StopCommand();

            OnCommandComplete(mPrevCommandId);
        }

        #endregion Commands

        #region Actions

        /// <summary>
        /// The test is strictly greater, so a 0.8 s action at 60 fps ends on the frame where the
        /// accumulated time first exceeds 0.8, and it ends as completed rather than interrupted.
        /// </summary>
        protected void UpdateAction(float theDelta)
        {
            if (mActionRun) {
                mActionTime += theDelta;
                if (mActionTime > mActionDuration) {
                    OnActionComplete();
                    OnActionStop();
                }
            }
        }

        public bool AddAction(byte theActionId, Action theAction)
        {
            if (mActions.ContainsKey(theActionId)) {
                return false;
            }
            mActions.Add(theActionId, theAction);
            return true;
        }
        /// <summary>
        /// Refuses while a timed action is running. Normally called from inside an action delegate;
        /// DoAction fires OnActionStart only after the delegate returns, so the stack sees the id
        /// set here.
        /// </summary>
        public bool StartAction(byte theActionId, float theDuration)
        {
            if (mActionRun) { return false; }

            mActionRun = true;
            mActionTime = 0;
            mActionDuration = theDuration;
            mActionId = theActionId;
            return true;
        }
        /// <summary>
        /// The duration comes from the animation: a 1.2 s clip at time scale 0.5 runs for 0.6 s.
        /// The animation must exist with a positive length or nothing starts.
        /// </summary>
        public bool StartAction(byte theActionId, ActorAnimator.AnimationId theAnimationId)
        {
            var lAnimatior = Animator;
            if (lAnimatior != null) {
                var lAnimation = lAnimatior.GetAnimation(theAnimationId);
                if (lAnimation != null && (lAnimation.Duration > 0)) {
                    if (StartAction(theActionId, lAnimation.Duration*AnimationTimeScale)) {
                        lAnimatior.SetAnimation(theAnimationId, false, AnimationTimeScale);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the given duration, scaled the same way, instead of the clip length. The clip must
        /// still exist with a positive length, and it is set with true where the other overload
        /// passes false.
        /// </summary>
        public bool StartAction(byte theActionId, ActorAnimator.AnimationId theAnimationId, float theDuration)
        {
            var lAnimatior = Animator;
            if (lAnimatior != null) {
                var lAnimation = lAnimatior.GetAnimation(theAnimationId);
                if (lAnimation != null && (lAnimation.Duration > 0)) {
                    if (StartAction(theActionId, theDuration*AnimationTimeScale)) {
                        lAnimatior.SetAnimation(theAnimationId, true, AnimationTimeScale);
                        return true;
                    }
                }
            }
            return false;
        }
        public bool CanStopAction()
        {
            return mBehaviourStack.CanStopAction(mActionId);
        }
        /// <summary>
        /// Fires OnActionStop only for a timed action, so it is reported as interrupted; the mover
        /// is stopped in every case.
        /// </summary>
        public void StopAction()
        {

            if (mActionRun) {
                OnActionStop();
            }

            var lMover = Mover;
            if (lMover != null) {
                lMover.Stop(); 
            }
        }
        /// <summary>
        /// Speed is taken from the move animation before moving. If the mover refuses the move, no
        /// action id is set. The action ends only through OnMoverStop, because mActionRun stays
        /// false.
        /// </summary>
        public bool MoveTo(byte theActionId, 
                           float theX, 
                           ActorAnimator.AnimationId theAnimationId, 
                           bool theLookForward = true)
        {
            var lMover = Mover;
            if (lMover == null) { return false; }

            Mover.Speed = Animator.GetMoveAnimationSpeed(theAnimationId);
            if (!lMover.MoveTo(theX, theLookForward)) {
                return false;
            }

            mActionId = theActionId;
            var lAnimator = Animator;
            if (lAnimator != null) {
                lAnimator.CheckAndSetAnimation(theAnimationId, true, AnimationTimeScale);
            }
            return true;
        }
        #endregion Actions

        /// <summary>
        /// Tries special, then normal, then passive actions; choosing a passive action also
        /// reselects the attack weapon. When no action is produced or the chosen one fails to
        /// start, the current command is dropped, so an idle player holds no command.
        /// </summary>
        protected void SelectNextAction() 
        {
            byte lActionId;
            if (mBehaviourStack.GenerateSpecialAction(out lActionId)) {}
            else if (mBehaviourStack.GenerateAction(out lActionId)) {}
            else if (mBehaviourStack.GeneratePassiveAction(out lActionId)) {
                var lPlayer = Player;
                if (lPlayer != null) {
                    lPlayer.SelectAttackWeapon();
                }
            }

            if (lActionId != NoAction) {
                if (!DoAction(lActionId)) { StopCommand(); }
            } else { StopCommand(); }      
        }

        #region Command events

        protected void OnCommandStart(byte theCommandId)
        {
            mBehaviourStack.OnCommandStart(theCommandId);
        }
        protected void OnCommandStop(byte theCommandId)
        {
            mBehaviourStack.OnCommandStop(theCommandId);
        }
        protected void OnCommandComplete(byte theCommandId)
        {
            mBehaviourStack.OnCommandComplete(theCommandId);
        }

        #endregion Command events

        #region Action events

        /// <summary>
        /// An unregistered id is logged and fails. The stack is told before the delegate runs, and
        /// OnActionStart follows only if the delegate succeeds.
        /// </summary>
        protected bool DoAction(byte theActionId)
        {
            Action lDoAction = null;
            mActions.TryGetValue(theActionId, out lDoAction);
            if (lDoAction == null) {
                Debug.Log(string.Format("Can't find action id='{0}'", theActionId));
                return false;
            }
            BeforeActionStart(theActionId);

            if (!lDoAction()) { return false; }
            OnActionStart();

            return true;
        }
        protected void BeforeActionStart(byte theActionId)
        {
            mBehaviourStack.BeforeActionStart(theActionId);
        }
        protected void OnActionStart()
        {
            // Resets the completion flag that OnActionStop reads for the new action.
            mActionCompleted = false;
            mBehaviourStack.OnActionStart(mActionId);
        }
        protected void OnActionComplete()
        {
            mActionCompleted = true;
            mBehaviourStack.OnActionComplete(mActionId);
        }
        /// <summary>
        /// Ids are cleared before the stack is notified, so handlers see NoAction as current and
        /// the finished id as previous. Example: command 3 mapped to action 7 is completed when
        /// action 7 finishes normally. It is not completed when 7 is interrupted, or when a
        /// different action finishes.
        /// </summary>
        protected void OnActionStop()
        {
            mActionRun = false;
            mPrevActionId = mActionId;
            mActionId = NoAction;
            mBehaviourStack.OnActionStop(mPrevActionId);

            byte lCommandActionId;
            if (mActionCompleted 
                 && mCommands.TryGetValue(mCommandId, out lCommandActionId)
                 && (lCommandActionId == mPrevActionId)) {
                CompleteCommand();
            }
        }

        #endregion Action events

        #region Helpers

        /// <summary>
        /// Поиск ближайшего объекта из списка.
        /// </summary>
        public GameObject FindNearestObject(List<GameObject> theList)
        {
            // Compares squared x-y distance to avoid a square root; an empty list returns null.
            float lMinDistance = float.MaxValue;
            GameObject lResult = null;
            foreach (var lGameObject in theList) {
                var lSqr = Vector2.SqrMagnitude(transform.position - lGameObject.transform.position);
                if (lSqr < lMinDistance) {
                    lResult = lGameObject;
                    lMinDistance = lSqr;
                }
            }
            return lResult;
        }
        /// <summary>
        /// Поиск ближайшего объекта, по дистанции по оси Х.
        /// </summary>
        public GameObject FindNearestTargetByTag(GameObjectFilter filter, params string[] tags)
        {
            // Drops the distance found by the full overload.
            float dummyDistance = 0;
            return FindNearestTargetByTag(filter, ref dummyDistance, tags);
        }
        public Tuple<GameObject, float> FindNearestTargetByTagWithDistance(GameObjectFilter filter, params string[] tags)
        {
            // The distance is float.MaxValue when nothing matches.
            float lMinMagnitude = float.MaxValue;
            var lGameObject = FindNearestTargetByTag(filter, ref lMinMagnitude, tags);
            return new Tuple<GameObject, float>(lGameObject, lMinMagnitude);
        }
        /// <summary>
        /// Tags are a priority list. The first tag with any accepted object wins, and later tags
        /// are never scanned. Distance is only the absolute x difference, reset for each tag, so on
        /// return it belongs to the winning tag.
        /// </summary>
        public GameObject FindNearestTargetByTag(GameObjectFilter filter, ref float minMagnitude, string[] tags)
        {
            GameObject lResult = null;
            foreach (var lTag in tags) {
                minMagnitude = float.MaxValue;
                var lGoArray = GameObject.FindGameObjectsWithTag(lTag);
                foreach (var lGameObject in lGoArray) {
                    if (!lGameObject.activeInHierarchy) { continue; }
                    if (filter != null && !filter(lGameObject)) { continue; }
                    var lMagnitude = Mathf.Abs(lGameObject.transform.position.x - transform.position.x);
                    if (minMagnitude > lMagnitude) {
                        minMagnitude = lMagnitude;
                        lResult = lGameObject;
                    }
                }
                if (lResult != null) { break; }
            }
            return lResult;
        }
        /// <summary>
        /// Поиск объекта по фильтру.
        /// </summary>
        public bool FindTargets(GameObjectFilter theFilter, out List<GameObject> theTargets, params string[] theTags)
        {
            theTargets = mTargets;
            mTargets.Clear();
            mAvailableTargets.Clear();
            foreach (var lTag in theTags) {
                mAvailableTargets.AddRange(GameObject.FindGameObjectsWithTag(lTag));
            }
            for (int i = 0; i < mAvailableTargets.Count; i++) {
                var lGameObject = mAvailableTargets[i];
                if (!lGameObject.activeInHierarchy) { continue; }
                if (theFilter != null && !theFilter(lGameObject)) { continue; }
                mTargets.Add(lGameObject);
            }
            return mTargets.Count > 0;
        }

        /// <summary>
        /// Filter that rejects the current target.
        /// </summary>
        public bool ExcludeActiveTarget(GameObject theGameObject)
        {
            return theGameObject != mTarget;
        }

        /// <summary>
        /// Distance is signed by facing. Facing right, a target 2 units to the right gives +2 and
        /// one 2 units to the left gives −2. A range must therefore cover negative values to accept
        /// targets behind the player.
        /// </summary>
        public bool CheckTragetReachable(GameObject theTarget, RangeF theRange)
        {
            if (theTarget == null) { return false; }
            var lXDirectionalRange = Mathf.Abs(theTarget.transform.position.x - transform.position.x);
            if (Mover.IsFactingLeft != (theTarget.transform.position.x < transform.position.x)) {
                lXDirectionalRange = -lXDirectionalRange;
            }
            return theRange.Contains(lXDirectionalRange);
        }

        /// <summary>
        /// Accepts only objects in the visible range, inside the vertical view band, and carrying a
        /// loot or trap component.
        /// </summary>
        public bool LootFilter(GameObject theGameObject)
        {
            if (!CheckTragetReachable(theGameObject, VisibleRange)) { return false; }
            if (!IsTargetInViewBand(theGameObject.transform.position.y)) { return false; }

            var lLootGo = theGameObject.GetComponent<LootBehaviour>();
            if (lLootGo != null) {
                return true;
            }

            var lTrapGo = theGameObject.GetComponent<TrapBehaviour>();
            if (lTrapGo != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only x is compared. Example: attack distance 1.5 and contact range 0.5 accept an x gap
        /// up to 2.01.
        /// </summary>
        public bool CanAttackTarget(GameObject theTarget)
        {
            return (theTarget != null
                && theTarget.transform != null
                && Mathf.Abs(theTarget.transform.position.x - transform.position.x) 
                <= (AttackDistance + TargetContactRange + TargetRangeError));
        }

        /// <summary>
        /// Like CanAttackTarget without the attack distance, so only the target's contact range
        /// plus tolerance counts.
        /// </summary>
        public bool CanCaptureTarget(GameObject theTarget)
        {
            return (theTarget != null
                && theTarget.transform != null
                && Mathf.Abs(theTarget.transform.position.x - transform.position.x) 
                <= (TargetContactRange + TargetRangeError));
        }

        /// <summary>
        /// Band is measured from the player's y. With the defaults and the player at y = 2, any y
        /// from 1 to 7 is accepted.
        /// </summary>
        public bool IsTargetInViewBand(float y, float minYOffset = 1.0f, float maxYOffset = 5.0f)
        {
            return (y  >= (transform.position.y - minYOffset)
                 && y  <= (transform.position.y + maxYOffset));
        }

        /// <summary>
        /// Recomputes contact range from the first InteractiveElement under the new target. It
        /// shows a health bar for actor, building or creature targets other than the player itself,
        /// and hides the bar when the target is cleared. The stack is notified last, with the new
        /// target.
        /// </summary>
        protected void OnTargetChanged()
        {
            mTargetContactRange = 0;
            if (mTarget != null) {
                var lInteractiveObject = mTarget.GetComponentInChildren<InteractiveElement>();
                if (lInteractiveObject != null) {
                    mTargetContactRange = lInteractiveObject.ActionRange;
                } 
                var lHpOwner = mTarget.GetComponentInHeirarchy<HpOwner>();
                if (lHpOwner != null && lHpOwner.gameObject != gameObject) {
                    switch (lHpOwner.EntityType) {
                        case EntityType.Actor:
                        case EntityType.Building:
                        case EntityType.Creature: mHealthBarObject = HealthBar.Show(lHpOwner); break;
                    }
                }   
            } else if (mHealthBarObject != null) {
                HealthBar.Hide(mHealthBarObject);
                mHealthBarObject = null;
            }
            mBehaviourStack.OnTargetChanged(mTarget);
        }

        #endregion Helpers

        private void OnMoverStart(ActorMover theMover)
        {
        }
        /// <summary>
        /// Keeps the actor's stored position in step while the mover is moving.
        /// </summary>
        private void OnMoverChange(ActorMover theMover)
        {
            if (mBehaviour != null && mBehaviour.Actor != null) {
                mBehaviour.Actor.UpdatePosition();
            }
        }
        /// <summary>
        /// Every mover stop counts as a completed action, which is how a move action can finish a
        /// command mapped to it.
        /// </summary>
        private void OnMoverStop(ActorMover theMover)
        {
            OnActionComplete();
            OnActionStop();
        }

        private void OnAnimatorStart(ActorAnimator theAnimator, 
                                     ActorAnimator.AnimationId theAnimationId)
        {
            mBehaviourStack.OnAnimationStart(theAnimator, theAnimationId);
        }
        /// <summary>
        /// Only the event name is forwarded; the Spine track entry is not passed on.
        /// </summary>
        private void OnAnimatorEvent(ActorAnimator theAnimator, 
                                     Spine.TrackEntry theTrack, 
                                     string theEvent)
        {
            mBehaviourStack.OnAnimationEvent(theAnimator, theEvent);
        }
        private void OnAnimationComplete(ActorAnimator theAnimator, 
                                         ActorAnimator.AnimationId theAnimationId)
        {
            mBehaviourStack.OnAnimationComplete(theAnimator, theAnimationId);
        }
        private void OnAnimationStop(ActorAnimator theAnimator, 
                                     ActorAnimator.AnimationId theAnimationId)
        {
            mBehaviourStack.OnAnimationStop(theAnimator, theAnimationId);
        }

        /// <summary>
        /// While alive, the hit goes to the stack first. The attacker then becomes the target if
        /// the current one is missing or out of reach and the attacker is valid and in reach. If
        /// the player is dying, the action stops and the target is cleared, which also hides the
        /// health bar.
        /// </summary>
        public void OnGetHit(IHit theHit)
        {
            if (!Dying) {
                mBehaviourStack.OnGetHit(theHit);

                var lEntity = theHit.Entity;
                if (lEntity != null && lEntity.GameObject != null) {
                if (mTarget == null || !CanAttackTarget(mTarget)) {
                        if (lEntity.ValidTarget && CanAttackTarget(lEntity.GameObject)) {
                            // Targetting Attacker:
                            Target = lEntity.GameObject;
                        }
                    }
                }

                if (CanStopAction())
                {
                    // Only stoppable actions are interrupted: the first hit and every fourth after
                    // it, or any hit while the mover is running. The counter restarts whenever a
                    // hit lands during an action that cannot be stopped.
                    if ((mHitCount % 4 == 0) || Mover.IsRun)
                    {
                        StopAction(); mShowGettingHit = true;
                    }
                    mHitCount++;
                }
                else
                {
                    mHitCount = 0;
                }
            } else {
                StopAction();
                Target = null;
            }
        }

        #region Move_Helpers

        /// <summary>
        /// Faces right when the target is at or right of the player, so equal x faces right.
        /// Returns true whenever a target exists, even without a mover to turn.
        /// </summary>
        public bool LookAtTarget()
        {
            if (mTarget != null && mTarget.transform != null) {
                var lMover = Mover;
                if (lMover != null) {
                    if (mTarget.transform.position.x >= transform.position.x) {
                        lMover.Flip(false);
                    } else {
                        lMover.Flip(true);
                    }
                }
                return true;
            }
            return false;
        }
        public void LookTo(bool theLeft)
        {
            var lMover = Mover;
            if (lMover != null) {
                lMover.Flip(theLeft);
            }
        }

        #endregion Move_Helpers

        /// <summary>
        /// A hurt actor always walks with the hurt animation, whatever was requested; without an
        /// actor the request passes through unchanged.
        /// </summary>
        public ActorAnimator.AnimationId ProcessMoveAnimation(ActorAnimator.AnimationId theAnimationId)
        {
            var lActor = Behaviour != null ? Behaviour.Actor : null;
            if (lActor == null) {
                return theAnimationId;
            }
            if (lActor.IsHurt()) {
                return ActorAnimator.AnimationId.hurtWalk;
            }

            return theAnimationId;
        }
    }
}
