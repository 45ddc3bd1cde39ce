/*
 * A MonoBehaviour that runs one timed action at a time for a bot, choosing actions and targets
 * through a stack of AI behaviours. Each frame, Update advances the running action's timer. When
 * no action is running (id 255), SelectNextAction refreshes the target and asks the stack for a
 * special, then a targeted, then a passive action id. That id is looked up in the delegate table
 * filled by AddAction, and the delegate starts the action through StartAction or MoveTo, which set
 * its duration. Collisions, bound-trigger contacts and hits change the target and contact flags.
 * Initialize must receive a BotBehaviour first: nearly every property reads through it, and the
 * bot counts as Dead without it.
 */
using UnityEngine;
using System.Collections.Generic;
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Base;
using Quavetro.Game.Bot.SimpleAi;
using Quavetro.Game.Session;

namespace Quavetro.Game.Bot
{
    /// <summary>
    /// Most decisions and events are forwarded to mBehaviourStack. This class keeps the shared
    /// state those behaviours read: the current target, the contact flags, the running action and
    /// the fixed state.
    /// </summary>
    public class BotAi : MonoBehaviour
    {
        /// <summary>
        /// Byte-backed fixed states set through SetFixedState. Only one can be active at a time,
        /// because SetFixedState refuses while the current one is not None.
        /// </summary>
        public enum State : byte
        {
            None = 0,
            Resurrected,
            Turned,
            Sitting,
            Prayed,
            Shield,
            InDoorway,
        }

        /// <summary>
        /// Created in the constructor with seven behaviours, so it exists before Initialize calls
        /// its Initialize.
        /// </summary>
        protected BehaviourStack mBehaviourStack;

        protected float mPawnTime = 0;
        protected float mLookTime = 1.5f;
        /// <summary>
        /// Gates Update entirely. It is set by StartAi and cleared by StopAi.
        /// </summary>
        protected bool mIsRun;
        const float sLookPeriod = 1.0f;

        public delegate bool Action();
        /// <summary>
        /// Maps action ids to delegates. AddAction keeps the first delegate registered for an id. A
        /// delegate returns false when it could not start its action.
        /// </summary>
        protected System.Collections.Generic.Dictionary<byte, Action> mActions = new System.Collections.Generic.Dictionary<byte, Action>();

        protected BotBehaviour mBehaviour;

        /// <summary>
        /// 255 is the "no action" sentinel: Update calls SelectNextAction whenever mActionId holds
        /// it. mPrevActionId receives the id of the action that last stopped.
        /// </summary>
        protected byte mActionId = 255;
        protected byte mPrevActionId = 255;

        protected GameObject mTarget;
        /// <summary>
        /// Counts hits taken while the current action could be stopped, so that only every third
        /// such hit interrupts it. It is reset to 0 on any target change and on any hit that
        /// arrives while the action cannot be stopped.
        /// </summary>
        protected int mHitCount;

        /// <summary>
        /// Elapsed seconds (mActionTime) are compared against this limit in UpdateAction.
        /// mActionRun is true from StartAction until OnActionStop. mActionCompleted is set only
        /// when the timer runs out, and is cleared again at the next action start.
        /// </summary>
        protected float mActionDuration = 0;
        protected float mActionTime = 0;
        protected bool mActionRun = false;
        protected bool mActionCompleted = false;

        protected State mFixedState = State.None;
        /// <summary>
        /// The action id passed with the fixed state; 255 means none was given.
        /// </summary>
        protected byte mResetFixedStateActionId = 255;

        /// <summary>
        /// True while the current target touches this bot through the bound trigger or a Mob4Pawn
        /// collision. While it is set, CanAttackTarget succeeds regardless of distance.
        /// </summary>
        protected bool mTargetContact = false;
        protected bool mShowGettingHit = false;
        protected bool mResurrected = false;
        protected float mTargetContactRange;

        /// <summary>
        /// The last object that entered the bound trigger. It is cleared only when that same object
        /// exits.
        /// </summary>
        protected GameObject mContact = null;
        /// <summary>
        /// Resolved in Awake. NameToLayer returns -1 for an unknown layer name, and no GameObject
        /// layer ever equals -1, so collisions would then never match.
        /// </summary>
        protected int mMob4PawnLayer;

        /// <summary>
        /// The order here is the order in which behaviours are added to the stack.
        /// </summary>
        public BotAi()
        {
            mBehaviourStack = new BehaviourStack(this);

            mBehaviourStack.AddBehaviour(new AggressiveBehaviour());
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            mBehaviourStack.AddBehaviour(new RobberBehaviour());
            mBehaviourStack.AddBehaviour(new KillerBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }

        /// <summary>
        /// Reports false when no behaviour is set. Dead, by contrast, reports true in that case, so
        /// an uninitialized or destroyed bot never selects actions.
        /// </summary>
        public bool Dying
        {
            get { return mBehaviour != null && mBehaviour.Dying; }
        }

        public bool ShowGettingHit
        {
            get { return mShowGettingHit; }
            set { mShowGettingHit = value; }
        }

        public bool Dead
        {
            get { return mBehaviour == null || mBehaviour.Dead; }
        }

        public bool Resurrected
        {
            get { return mResurrected; }
            set { mResurrected = value; }
        }

        public bool TargetContact
        {
            get { return mTargetContact; }
        }

        public GameObject Contact
        {
            get { return mContact; }
        }

        public State FixedState
        {
            get { return mFixedState; }
        }

        /// <summary>
        /// True only when a fixed state is active and it was set with a reset action id other than
        /// 255.
        /// </summary>
        public bool IsFixedStateWithRemoveAction
        {
            get { return (mFixedState != BotAi.State.None && mResetFixedStateActionId != 255); }
        }

        public bool Turned
        {
            get { return (mFixedState == BotAi.State.Turned); }
        }

        public byte ActionId
        {
            get { return mActionId; }
        }

        public byte PrevActionId
        {
            get { return mPrevActionId; }
        }

        /// <summary>
        /// Falls back to 1.0 with no behaviour. VisibleRange below falls back to 10.0 in the same
        /// way.
        /// </summary>
        public float AttackDistance
        {
            get
            {
                return mBehaviour != null ? mBehaviour.AttackDistance : 1.0f;
            }
        }

        public float VisibleRange
        {
            get
            {
                return mBehaviour != null ? mBehaviour.VisibleRange : 10.0f;
            }
        }

        public float TargetContactRange
        {
            get { return mTargetContactRange; }
        }

        public Vector2 Position
        {
            get { return mBehaviour != null ? mBehaviour.Position : Vector2.zero; }
        }

        public BotBehaviour Behaviour { get { return mBehaviour; } }

        public ActorAnimator Animator
        {
            get { return (mBehaviour != null) ? mBehaviour.Animator : null;  }
        }

        public GameObject Bound
        {
            get { return (mBehaviour != null) ? mBehaviour.Bound : null; }
        }

        /// <summary>
        /// The setter calls SetActive only when the active state actually changes.
        /// </summary>
        public bool BoundActive
        {
            get
            {
                GameObject aObject = Bound;

                return (aObject != null) && aObject.activeSelf;
            }
            set
            {
                GameObject aObject = Bound;

                if (aObject != null && aObject.activeSelf != value)
                {
                    aObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// OnTargetChanged runs only on a real change. Assigning the same object again does not
        /// clear mTargetContact or mHitCount.
        /// </summary>
        [HideInInspector]
        public GameObject Target
        {
            get { return mTarget; }
            set
            {
                if (mTarget != value)
                {
                    mTarget = value;

                    OnTargetChanged();
                }
            }
        }

        public bool SkeletonAnimationEnabled
        {
            get
            {
                var aSkeleton = SkeletonAnimation;

                return aSkeleton != null && aSkeleton.enabled;
            }
            set
            {
                var aSkeleton = SkeletonAnimation;

                if (aSkeleton != null)
                    aSkeleton.enabled = value;
            }
        }

        public GameObject Trigger
        {
            get { return (mBehaviour != null) ? mBehaviour.Trigger : null; }
        }

        public bool TriggerActive
        {
            get
            {
                return mBehaviour != null && mBehaviour.Trigger != null && mBehaviour.Trigger.activeSelf;
            }
            set
            {
                if (mBehaviour != null && mBehaviour.Trigger != null && mBehaviour.Trigger.activeSelf != value)
                {
                    mBehaviour.Trigger.SetActive(value);
                }
            }
        }

        public bool TriggerColliderEnabled
        {
            get
            {
                return (Trigger != null && Trigger.GetComponent<Collider2D>() != null && Trigger.GetComponent<Collider2D>().enabled);
            }
            set
            {
                if (Trigger != null && Trigger.GetComponent<Collider2D>().enabled != value)
                {
                    Trigger.GetComponent<Collider2D>().enabled = value;
                }
            }
        }

        /// <summary>
        /// Toggles the enabled flag of the behaviour's HealthOwner component.
        /// </summary>
        public bool ActiveObjectTriggerEnabled
        {
            get
            {
                return mBehaviour != null && mBehaviour.HealthOwner != null && mBehaviour.HealthOwner.enabled;
            }
            set
            {
                if (mBehaviour != null && mBehaviour.HealthOwner != null)
                {
                    mBehaviour.HealthOwner.enabled = value;
                }
            }
        }

        public Spine.Unity.SkeletonAnimation SkeletonAnimation
        {
            get { return (mBehaviour != null && mBehaviour.Animator != null) ? mBehaviour.Animator.SkeletonAnimation : null; }
        }

        public BotPlayer Bot
        {
            get { return (mBehaviour != null) ? mBehaviour.Bot : null; }
        }

        /// <summary>
        /// Reached through Bot.Ai. It is null when there is no behaviour or no bot.
        /// </summary>
        public Quavetro.Game.Bot.SimpleAi.BotAi SimpleAi
        {
            get { return Bot != null ? Bot.Ai : null; }
        }

        public ActorMover Mover
        {
            get { return (mBehaviour != null) ? mBehaviour.Mover : null; }
        }

        public Land Land
        {
            get { return (mBehaviour != null && mBehaviour.Actor != null) ? mBehaviour.Actor.Land : Land.Unknown; }
        }

        public bool IsRunAi
        {
            get { return mIsRun; }
        }

        public IGameSession GameSession
        {
            get { return (mBehaviour != null) ? mBehaviour.GameSession : null; }
        }

        void Awake()
        {
            // Cached once, so collision handlers compare plain layer ints.
            mMob4PawnLayer = LayerMask.NameToLayer("Mob4Pawn");
        }

        void OnDestroy()
        {
            // Dropping the behaviour makes Dead true and every behaviour-backed property return
            // its fallback.
            mBehaviour = null;
        }

        void Start()
        {

        }

        /// <summary>
        /// UpdateAction runs first, so an action that times out this frame frees the slot, and the
        /// next action is chosen in the same frame.
        /// </summary>
        void Update()
        {
            if (mIsRun)
            {
                UpdateAction(Time.deltaTime);

                if (mActionId == 255)
                    SelectNextAction();
            }
        }

        /// <summary>
        /// Wires mover and animator events to this component, enables the skeleton through the new
        /// behaviour's animator, and resets the action id so the first Update picks an action. In
        /// multiplayer only the scene owner starts the AI; other clients keep mIsRun false, and
        /// Update does nothing there.
        /// </summary>
        public void Initialize(BotBehaviour theBehaviour)
        {
            mBehaviour = theBehaviour;

            SkeletonAnimationEnabled = true;

            var aMover = (mBehaviour != null) ? mBehaviour.Mover : null;

            if (aMover != null)
            {
                aMover.StartEvent += OnMoverStart;
                aMover.StopEvent += OnMoverStop;
                aMover.ChangeEvent += OnMoverChanged;
            }

            var aAnimator = Animator;

            if (aAnimator != null)
            {
                aAnimator.StartEvent += OnAnimatorStart;
                aAnimator.SpineEvent += OnAnimatorEvent;
                aAnimator.CompleteEvent += OnAnimationComplete;
                aAnimator.StopEvent += OnAnimationStop;
            }

            mActionId = 255;

            mBehaviourStack.Initialize();

            if (!GM.IsMultiplayer() || Kernel.Multiplayers.IsSceneOwner())
            {
                StartAi();
            }
        }

        /// <summary>
        /// The id tested below is whatever the last called generator wrote to its out parameter.
        /// The Boolean results only decide which generators run: the targeted one is tried only
        /// when a target exists, and the passive one is tried when the earlier ones return false.
        /// </summary>
        protected virtual void SelectNextAction()
        {
            if (Dead)
                return;

            RefreshTarget();

            byte aActionId;

            if (mBehaviourStack.GenerateSpecialAction(out aActionId)) 
            {
            }
            else if (mTarget != null && mBehaviourStack.GenerateAction(out aActionId))
            {
            }
            else if ( mBehaviourStack.GeneratePassiveAction(out aActionId))
            {
            }

            if (aActionId != 255)
            {
                // BeforeActionStart runs even when DoAction then fails to find or start the
                // action.
                BeforeActionStart(aActionId);

                DoAction(aActionId);
            }
        }

        protected virtual void BeforeActionStart(byte theActionId)
        {
            mBehaviourStack.BeforeActionStart(theActionId);
        }

        /// <summary>
        /// The stack receives mActionId, which the action delegate set through StartAction, not the
        /// id passed to DoAction.
        /// </summary>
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
        /// mActionRun is cleared first. If Mover.Stop raises StopEvent, OnMoverStop therefore sees
        /// no running action and does not re-enter. The id is copied to mPrevActionId before the
        /// reset, so the stack is told which action just ended.
        /// </summary>
        protected void OnActionStop()
        {
            mActionRun = false;

            mPrevActionId = mActionId;
            mActionId = 255;

            if (Mover.IsRun)
            {
                Mover.Stop();
            }

            mBehaviourStack.OnActionStop(mPrevActionId);

            if (mActionCompleted)
            {
            }
        }

        /// <summary>
        /// Runs the registered delegate. It returns false if no delegate exists for the id or if
        /// the delegate reports failure; OnActionStart fires only on success.
        /// </summary>
        protected virtual bool DoAction(byte theActionId)
        {
            Action anAction = null;

            mActions.TryGetValue(theActionId, out anAction);

            if (anAction == null)
            {
                Debug.Log(string.Format("Can't find action fo state='{0}'", theActionId));

                return false;
            }

            if (!anAction())
                return false;

            OnActionStart();

            return true;
        }

        /// <summary>
        /// Also runs when the target becomes null, so contact and hit counting always start fresh
        /// for a new target.
        /// </summary>
        protected virtual void OnTargetChanged()
        {
            mTargetContact = false;
            mHitCount = 0;

            mBehaviourStack.OnTargetChanged(mTarget);
        }

        /// <summary>
        /// Interrupts the running action if the stack allows it, then records the contact. The
        /// target comes from the contact's own HpOwner or a child HpOwner. The bot switches to a
        /// new contact only when it cannot attack its current target. mTargetContact is set after
        /// the Target assignment because that assignment clears the flag through OnTargetChanged.
        /// </summary>
        public virtual void OnBoundTriggerEnter(Collider2D theCollider)
        {
            if (CanStopAction())
                StopAction();

            mContact = theCollider.gameObject;
            GameObject aTarget = GetBoundContactTarget(mContact);

            if (aTarget != null)
            {
                if (mTarget == aTarget)
                {
                    mTargetContact = true;

                }
                else if (!CanAttackTarget(mTarget))
                {
                    Target = aTarget;
                    mTargetContact = true;
                }
            }
        }

        /// <summary>
        /// Clears target contact only for the current target. mContact is cleared only for the
        /// object that entered last.
        /// </summary>
        public virtual void OnBoundTriggerExit(Collider2D theCollider)
        {
            GameObject aTarget = GetBoundContactTarget(theCollider.gameObject);

            if (mTarget != null && mTarget == aTarget)
            {
                mTargetContact = false;
            }
            if (theCollider.gameObject == mContact)
                mContact = null;
        }

        /// <summary>
        /// Only contacts on the Mob4Pawn layer count, and each one is resolved through the HpOwner
        /// on the collider or its parents. A collision with several points may call StopAction more
        /// than once; later calls do nothing once no action runs.
        /// </summary>
        protected virtual void OnCollisionEnter2D(Collision2D theCollision)
        {
            foreach (ContactPoint2D aContact in theCollision.contacts)
            {
                if (aContact.collider.gameObject.layer == mMob4PawnLayer)
                {
                    if (CanStopAction())
                        StopAction();

                    GameObject aTarget = GetContactTarget(aContact.collider.gameObject);

                    if (aTarget != null)
                    {
                        if (mTarget == aTarget)
                        {
                            mTargetContact = true;

                        }
                        else if (!CanAttackTarget(mTarget))
                        {
                            Target = aTarget;
                            mTargetContact = true;
                        }
                    }
                }
            }
        }

        protected virtual void OnCollisionExit2D(Collision2D theCollision)
        {
            foreach (ContactPoint2D aContact in theCollision.contacts)
            {
                if (aContact.collider.gameObject.layer == mMob4PawnLayer)
                {
                    GameObject aTarget = GetContactTarget(aContact.collider.gameObject);

                    if (mTarget != null && mTarget == aTarget)
                    {
                        mTargetContact = false;
                    }
                }
            }
        }

        protected virtual void OnMoverStart(ActorMover theMover)
        {
        }

        /// <summary>
        /// A mover that finishes its MoveTo ends the action at once, before its timed duration.
        /// mActionCompleted stays false, so the action counts as stopped rather than completed.
        /// </summary>
        protected virtual void OnMoverStop(ActorMover theMover)
        {
            if (mActionRun)
                StopAction();
        }

        /// <summary>
        /// Keeps the actor's recorded position in step with every mover change.
        /// </summary>
        void OnMoverChanged(ActorMover theMover)
        {
            if (mBehaviour != null && mBehaviour.Actor != null)
            {
                mBehaviour.Actor.UpdatePosition();
            }
        }

        private void OnAnimatorStart(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            mBehaviourStack.OnAnimationStart(theAnimator, theAnimationId);
        }

        private void OnAnimatorEvent(ActorAnimator theAnimator, Spine.TrackEntry theTrack, string theEvent)
        {
            mBehaviourStack.OnAnimationEvent(theAnimator, theEvent);
        }

        private void OnAnimationComplete(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            mBehaviourStack.OnAnimationComplete(theAnimator, theAnimationId);
        }

        private void OnAnimationStop(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            mBehaviourStack.OnAnimationStop(theAnimator, theAnimationId);
        }

        /// <summary>
        /// Searches only when there is no target and the bot is alive. If the simple AI is chasing
        /// a building and the found object is not tagged Buildings, the simple AI keeps its
        /// building and this target stays empty. Otherwise the found object replaces the simple
        /// AI's target.
        /// </summary>
        protected virtual void LookAround()
        {
            if (mTarget == null && !Dead && !Dying)
            {
                var aTarget = FindTarget();
                var aBotAi = SimpleAi;

                if (aTarget != null && aBotAi != null && aBotAi.Target != null)
                {
                    if (aBotAi.Target.EntityType == EntityType.Building && aTarget.tag != "Buildings")
                    {
                        return;
                    }
                    else
                    {
                        aBotAi.Target = null;
                    }
                }

                Target = aTarget;
            }
        }

        /// <summary>
        /// Returns null whenever the stack reports that it found nothing.
        /// </summary>
        protected virtual GameObject FindTarget()
        {
            GameObject aTarget = null;

            if (mBehaviourStack.FindTarget(out aTarget))
                return aTarget;

            return null;
        }

        /// <summary>
        /// Refuses while any fixed state is active, so fixed states never nest. The behaviour is
        /// told only when the state is accepted.
        /// </summary>
        public bool SetFixedState(State theState, byte theResetStateActionId)
        {
            if (mFixedState != State.None)
                return false;

            mFixedState = theState;
            mResetFixedStateActionId = theResetStateActionId;

            if (mBehaviour != null)
                mBehaviour.ControllerFixedState(theState);

            return true;
        }

        /// <summary>
        /// Clears the state only when it matches the one given, so a caller cannot reset a state it
        /// does not own.
        /// </summary>
        public bool ResetFixedState(State theState)
        {
            if (mFixedState != theState)
                return false;

            mFixedState = State.None;
            mResetFixedStateActionId = 255;

            if (mBehaviour != null)
                mBehaviour.ControllerResetState(theState);

            return true;
        }

        /// <summary>
        /// Drops a target whose HpOwner is no longer valid; a target with no HpOwner passes that
        /// check. It also drops a target the stack will not capture. LookAround then searches for a
        /// replacement whenever the target ended up null.
        /// </summary>
        public void RefreshTarget()
        {
            if (mTarget != null)
            {
                var aTargetHpOwner = mTarget.GetComponent<HpOwner>();

                if (aTargetHpOwner != null && !aTargetHpOwner.ValidTarget)
                {
                    Target = null;
                }
            }
            if (mTarget != null && !CanCaptureTarget(mTarget))
            {
                Target = null;
            }
            LookAround();
        }

        /// <summary>
        /// GetComponentInChildren checks the object itself first. The second lookup therefore
        /// reaches a child HpOwner only when the contact has no HpOwner of its own.
        /// </summary>
        public GameObject GetBoundContactTarget(GameObject theContact)
        {
            if (theContact == null)
                return null;

            HpOwner aTarget = theContact.GetComponent<HpOwner>();

            if (aTarget != null && aTarget.ValidTarget)
            {
                return aTarget.gameObject;
            }
            aTarget = theContact.gameObject.GetComponentInChildren<HpOwner>();

            if (aTarget != null && aTarget.ValidTarget)
            {
                return aTarget.gameObject;
            }
            return null;
        }

        /// <summary>
        /// GetComponentInParent also checks the object itself, so a collider on the HpOwner's own
        /// object resolves directly.
        /// </summary>
        public GameObject GetContactTarget(GameObject theContact)
        {
            if (theContact == null)
                return null;

            HpOwner aTarget = theContact.GetComponentInParent<HpOwner>();

            if (aTarget != null && aTarget.ValidTarget)
            {
                return aTarget.gameObject;
            }
            return null;
        }

        public TBehaviour GetBehaviour<TBehaviour>() where TBehaviour : AiBehaviour
        {
            return mBehaviourStack.GetBehaviour<TBehaviour>();
        }

        /// <summary>
        /// Collects the objects for each tag, skips inactive ones and this object, and keeps the
        /// nearest one whose own HpOwner is a valid target. Squared distances give the same
        /// ordering without a square root: 9 beats 16, as 3 beats 4. With no tags or no match the
        /// result is null.
        /// </summary>
        public GameObject FindNearestTargetByTag(params string[] theTags)
        {
            List<GameObject[]> targets = new List<GameObject[]>();
            foreach (var tag in theTags)
                targets.Add(GameObject.FindGameObjectsWithTag(tag));
			GameObject aResult = null;
			float aDistance = float.MaxValue;
			for (int i = 0; i < targets.Count; ++i)
 			{
				foreach (var target in targets[i])
				{
					if (!target.activeInHierarchy) continue;
					Transform aTransform = target.transform;
 					if (aTransform == null || object.ReferenceEquals(aTransform, transform))
 						continue;
                    var health = aTransform.GetComponent<HpOwner>();
                    if (health != null && health.ValidTarget)
					{
						float aSqrMagnitude = (aTransform.transform.position - transform.position).sqrMagnitude;
						if (aDistance > aSqrMagnitude)
						{
							aDistance = aSqrMagnitude;
							aResult = target;
						}
					}
				}
 			}
			return aResult;
        }

        public bool CanCaptureTarget(GameObject theTarget)
        {
            return mBehaviourStack.CanCaptureTarget(theTarget);
        }

        /// <summary>
        /// Only horizontal distance counts. With AttackDistance 1.0, a bot at x=5 can attack a
        /// target at x=5.8 whatever their heights. mTargetContact refers to the current target, but
        /// it makes this true for any non-null object passed in.
        /// </summary>
        public bool CanAttackTarget(GameObject theTarget)
        {
            return (theTarget != null && theTarget.transform != null &&
                (Mathf.Abs(theTarget.transform.position.x - transform.position.x) <= AttackDistance ||
                    mTargetContact));
        }

        /// <summary>
        /// Uses a strict comparison, so the action ends on the first frame its elapsed time exceeds
        /// the duration. A zero-duration action ends on the first update with a positive delta.
        /// Completion is signalled before the stop, so the stack sees both in that order.
        /// </summary>
        protected void UpdateAction(float theDelta)
        {
            if (mActionRun == true)
            {
                mActionTime += theDelta;

                if (mActionTime > mActionDuration)
                {
                    OnActionComplete();
                    OnActionStop();
                }
            }
        }       

        /// <summary>
        /// Returns false and keeps the existing delegate when the id is already registered.
        /// </summary>
        public bool AddAction(byte theActionid, Action theAction)
        {
            if (mActions.ContainsKey(theActionid))
                return false;

            mActions.Add(theActionid, theAction);

            return true;
        }

        /// <summary>
        /// Only sets up timing and the current id. It refuses while another action runs and never
        /// touches animation.
        /// </summary>
        public bool StartAction(byte theActionId, float theDuration)
        {
            if (mActionRun == true)
                return false;

            mActionRun = true;
            mActionTime = 0;
            mActionDuration = theDuration;
            mActionId = theActionId;

            return true;
        }

        /// <summary>
        /// Plays the animation looped, and the action lasts the given duration. The animation must
        /// exist before the action is started.
        /// </summary>
        public bool StartAction(byte theActionId, ActorAnimator.AnimationId theAnimationId, float theDuration)
        {
            ActorAnimator anAnimator = Animator;

            if (anAnimator != null)
            {
                var anAnimation = anAnimator.GetAnimation(theAnimationId);

                if (anAnimation != null && StartAction(theActionId, theDuration))
                {
                    anAnimator.SetAnimation(theAnimationId, true, 1);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Plays the animation once and takes the action's duration from the animation itself.
        /// Animations with zero duration are rejected.
        /// </summary>
        public bool StartAction(byte theActionId, ActorAnimator.AnimationId theAnimationId)
        {
            ActorAnimator anAnimator = Animator;

            if (anAnimator != null)
            {
                var anAnimation = anAnimator.GetAnimation(theAnimationId);

                if (anAnimation != null && anAnimation.Duration > 0 && StartAction(theActionId, anAnimation.Duration))
                {
                    anAnimator.SetAnimation(theAnimationId, false, 1);

                    return true;
                }
            }
            return false;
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

        /// <summary>
        /// The move speed comes from the animation before the mover plans the move, so
        /// aMover.Duration reflects that speed. The action then ends either when that time passes
        /// or earlier through OnMoverStop.
        /// </summary>
        public bool MoveTo(byte theActionId, float theX, ActorAnimator.AnimationId theAnimationId, bool theLookForward = true)
        {
            ActorMover aMover = Mover;

            if (aMover == null)
                return false;

            Mover.Speed = Animator.GetMoveAnimationSpeed(theAnimationId);

            if (!aMover.MoveTo(theX, theLookForward))
                return false;

            StartAction(theActionId, aMover.Duration);

            ActorAnimator anAnimator = Animator;

            if (anAnimator != null)
            {
                anAnimator.CheckAndSetAnimation(theAnimationId, true, 1);
            }
            return true;
        }

        public void StartAi()
        {
            if (mIsRun == false)
            {
                mIsRun = true;
            }
        }

        /// <summary>
        /// Clearing Target first resets contact and hit state. mActionId is forced to 255 even when
        /// no action was running.
        /// </summary>
        public void StopAi()
        {
            if (mIsRun)
            {
                mIsRun = false;
                Target = null;

                StopAction();
                
                mActionId = 255;
            }
        }

        /// <summary>
        /// Abandons the target and halts any movement in progress.
        /// </summary>
        protected void OnTargetEnterDour()
        {
            if (mTarget != null)
            {
                Target = null;

                ActorMover aMover = Mover;

                if (aMover != null)
                {
                    aMover.Stop();
                }
            }
        }

        /// <summary>
        /// Retargets to the attacker when there is no target, the target is out of reach, or it is
        /// a building. With an existing target, the bot switches only if the attacker is within
        /// reach or the current target is a building. Any switch resets mHitCount to 0 before the
        /// counting step, so that hit interrupts. Otherwise, stoppable hits counted 0, 3, 6 (the
        /// 1st, 4th, 7th) stop the action.
        /// </summary>
        public void OnGetHit(IHit theHit)
        {
            if (!Dying)
            {
                mBehaviourStack.OnGetHit(theHit);

                if (theHit.Entity != null && (theHit.Entity.GameObject != null))
                {
                    if (mTarget == null || !CanAttackTarget(mTarget) || mTarget.CompareTag("Buildings"))
                    {
                        var aHpOwner = theHit.Entity.GameObject.GetComponentInChildren<HpOwner>();

                        if (aHpOwner != null && aHpOwner.ValidTarget)
                        {
                            if (mTarget != null)
                            {
                                if (CanAttackTarget(aHpOwner.gameObject))
                                {
                                    Target = aHpOwner.gameObject;
                                }
                                else if (mTarget != null && mTarget.CompareTag("Buildings"))
                                {
                                    Target = aHpOwner.gameObject;
                                }
                            }
                            else
                            {
                                Target = aHpOwner.gameObject;
                            }
                        }
                    }
                }
                if (CanStopAction())
                {
                    if (mHitCount % 3 == 0)
                    {
                        StopAction();

                        mShowGettingHit = true;
                    }
                    mHitCount++;
                }
                else
                    mHitCount = 0;
            }
            else
            {
                // A dying bot only stops its action and lets go of its target.
                StopAction();
                Target = null;
            }
        }

        /// <summary>
        /// Flip(false) is used when the transform is at or to the right of this bot, so equal x
        /// counts as right.
        /// </summary>
        public void LookAt(Transform theTransform)
        {
            ActorMover aMover = Mover;

            if (theTransform != null && aMover != null)
            {
                if (theTransform.position.x >= transform.position.x)
                {
                    aMover.Flip(false);
                }
                else
                {
                    aMover.Flip(true);
                }
            }
        }

        /// <summary>
        /// Returns true for any live target, even when there is no mover to turn.
        /// </summary>
        public bool LookAtTarget()
        {
            if (mTarget == null || mTarget.transform == null)
                return false;

            ActorMover aMover = Mover;

            if (aMover != null)
            {
                if (mTarget.transform.position.x >= transform.position.x)
                {
                    aMover.Flip(false);
                }
                else
                {
                    aMover.Flip(true);
                }
            }
            return true;
        }

        /// <summary>
        /// A hurt actor always gets hurtWalk, whatever animation was requested; otherwise the
        /// request passes through unchanged.
        /// </summary>
        public ActorAnimator.AnimationId ProcessMoveAnimation(ActorAnimator.AnimationId theAnimationId)
        {
            if (Behaviour == null || Behaviour.Actor == null)
            {
                return theAnimationId;
            }
            var anActor = Behaviour.Actor;

            if (anActor.IsHurt())
            {
                return ActorAnimator.AnimationId.hurtWalk;
            }
            return theAnimationId;
        }
    }
}
