/*
 * A Unity component that runs a creature's action loop. While started, each frame with no action
 * running (id 0xFF) asks the behaviour stack for an action (special first, then a targeted one if
 * there is a target, then a passive one) and runs its delegate from the action table. A started
 * action counts up its time, and once past its duration it completes and stops, resetting the id
 * so the next frame selects again. Initialize must be given a CreatureBehaviour before most
 * members work; it hooks mover and animator events, which end up in the stack. Targets are kept
 * valid by RefreshTarget and can be switched by bound contacts and hits.
 */
namespace Quavetro.Game.Fauna {
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Engine.Common;
	using Game.Base;
	using Game.Rpgs;
	using Game.Session;
	using Game.Fauna.SimpleAi;
	using Spine.Unity;

	public class CreatureAI : MonoBehaviour {
		/// <summary>
		/// A false return tells DoAction the action did not start, so OnActionStart is skipped.
		/// </summary>
		public delegate bool	Action();
		
		/// <summary>
		/// Built in the constructor; subclasses fill it in their own constructors, and every
		/// lifecycle and animation event is forwarded to it.
		/// </summary>
		protected BehaviourStack			mBehaviourStack;
		/// <summary>
		/// Set by Initialize and cleared in OnDestroy; most properties fall back to defaults while
		/// it is null.
		/// </summary>
		protected CreatureBehaviour			mBehaviour;
		protected bool						mIsRun;
		/// <summary>
		/// Action id to delegate, filled by AddAction and read by DoAction.
		/// </summary>
		protected System.Collections.Generic.Dictionary<byte, Action>	mActions = new System.Collections.Generic.Dictionary<byte, Action>();
		/// <summary>
		/// 0xFF means no action is running; Update selects a new one only in that state.
		/// </summary>
		protected byte						mActionId = 0xFF;
		/// <summary>
		/// Id of the action that last stopped; OnMoverStart compares it with the current id.
		/// </summary>
		protected byte						mPrevActionId = 0xFF;
		protected GameObject				mTarget;
		/// <summary>
		/// Index into the animator's run animations, reset to 0 before each action starts.
		/// </summary>
		protected int						mMoverAnimationIndex;
		protected float						mActionDuration;
		/// <summary>
		/// Accumulates Time.deltaTime while an action runs, so it is in seconds, like
		/// mActionDuration.
		/// </summary>
		protected float						mActionTime;
		/// <summary>
		/// True from StartAction until OnActionStop; while set, StartAction and MoveTo refuse to
		/// start another action.
		/// </summary>
		protected bool						mActionRun;
		protected bool						mActionCompleted = false;
		/// <summary>
		/// Whether the bound touches the current target; it makes CanAttackTarget true at any
		/// distance and is cleared on every target change.
		/// </summary>
		protected bool						mTargetContact;
		protected bool						mShowGettingHit = false;
		protected bool						mAttacked = false;
		protected float						mAttackPosition;
		/// <summary>
		/// Hits taken while actions were stoppable; OnGetHit interrupts on counts 0, 3, 6 and so
		/// on.
		/// </summary>
		protected int 						mHitCount = 0;
		/// <summary>
		/// Last object that entered the bound, cleared only when that same object leaves.
		/// </summary>
		protected GameObject 				mContact = null;
	
		public CreatureAI() {
			// Runs before a subclass constructor body, so the stack already exists when BearAI and
			// the others add behaviours.
			mBehaviourStack = new BehaviourStack(this);
		}
		
		public bool IsRun {
			get { return mIsRun; }
		}
		public CreatureBehaviour Behaviour {
			get { return mBehaviour; }
		}
		public bool Dying {
			// Reads mBehaviour directly, so unlike Dead it needs Initialize to have run.
			get { return mBehaviour.Dying; }
		}
		public bool ShowGettingHit {
			set { mShowGettingHit = value; }
			get { return mShowGettingHit; }
		}
		public bool Dead {
			// True before Initialize and after OnDestroy, so SelectNextAction and OnGetHit do
			// nothing then.
			get { return (mBehaviour == null || mBehaviour.Dead); }
		}
		public bool TargetContact {
			get { return mTargetContact; }
		}

		public GameObject Contact {
			get { return mContact; }
		}
		public GameObject Bound {
			get { return mBehaviour != null ? mBehaviour.Bound : null; }
		}
		public byte ActionId {
			get { return mActionId; }
		}
		public byte PrevActionId {
			get { return mPrevActionId; }
		}
		public float VisibleRange {
			// Falls back to 4.5 when there is no creature, like the 3.0 and 8.0 defaults below.
			get { return Creature != null ? Creature.VisibleRange : 4.5f; }
		}
		public float AttackDistance {
			get { return Creature != null ? Creature.AttackDistance : 3.0f; }
		}
		public float PursuitDuration {
			get { return Data != null ? Data.PursuitDuration : 8.0f; }
		}
		public int MoverAnimationIndex {
			set { mMoverAnimationIndex = value; }
			get { return mMoverAnimationIndex; }
		}
		public Creature Creature {
			get { return mBehaviour != null ? mBehaviour.Creature : null; }
		}
		public CreatureAi SimpleAi {
			get { return Creature != null ? Creature.Ai : null; }
		}
		public Troop Troop {
			get { return Creature != null ? Creature.Parent : null; }
		}
		public Settings.Creature Data {
			get { return mBehaviour != null ? mBehaviour.Data : null; }
		}
		public CreatureAnimator Animator {
			get { return mBehaviour != null ? mBehaviour.animator : null; }
		}
		public Vector2 Position {
			get { return mBehaviour != null ? mBehaviour.Position : Vector2.zero; }
			set {
				if (mBehaviour != null) {
					mBehaviour.Position = value;
				}
			}
		}
		public GameObject Target {
			get { return mTarget; }
			// OnTargetChanged fires only on a real change, so assigning the same object keeps
			// contact and hit count.
			set {
				if (mTarget != value) {
					mTarget = value;
					OnTargetChanged();
				}
			}
		}
		public bool SkeletonAnimationEnabled {
			get { return (mBehaviour != null && mBehaviour.SkeletonAnimationEnabled); }
			set { if (mBehaviour != null) { mBehaviour.SkeletonAnimationEnabled = value; } }
		}
		public SkeletonAnimation SkeletonAnimation {
			get { return mBehaviour != null ? mBehaviour.SkeletonAnimation : null; }
		}
		public bool TriggerActive {
			get { return (Trigger != null && Trigger.activeSelf); }
			set {
				if (Trigger != null  &&  Trigger.activeSelf != value) {
					Trigger.SetActive(value);
				}
			}
		}
		public bool TriggerColliderEnabled {
			// True only when the object is active and its collider exists and is enabled.
			get { return (Trigger != null && Trigger.GetComponent<Collider2D>() != null && Trigger.activeSelf && Trigger.GetComponent<Collider2D>().enabled); }
			set {
				if (Trigger != null  &&  Trigger.GetComponent<Collider2D>().enabled != value) {
					Trigger.GetComponent<Collider2D>().enabled = value;
				}
			}
		}
		public bool ActiveObjectTriggerEnabled {
			get { return (mBehaviour != null && mBehaviour.HpOwner != null && mBehaviour.HpOwner.enabled); }
			set { if (mBehaviour != null && mBehaviour.HpOwner != null) { mBehaviour.HpOwner.enabled = value; } }
		}
		public bool BoundActive {
			get { return (Bound != null && Bound.activeSelf); }
			set {
				if (Bound != null  &&  Bound.activeSelf != value) {
					Bound.SetActive(value);
				}
			}
		}
		public GameObject Trigger {
			get { return mBehaviour != null ? mBehaviour.TriggerObject : null; }
		}
		public CreatureMover Mover {
			get { return mBehaviour != null ? mBehaviour.Mover as CreatureMover : null; }
		}
		public bool Attacked {
			get { return mAttacked; }
			set { mAttacked = value; }
		}
		public float AttackPosition {
			get { return mAttackPosition; }
		}
		public int WalkSpeed {
			get { return mBehaviour != null ? mBehaviour.WalkSpeed : 100; }
		}
		public int RunSpeed {
			get { return mBehaviour != null ? mBehaviour.RunSpeed : 100; }
		}
		public RangeI BlowSeriesDuration {
			get { return Data != null ? Data.BlowSeriesDuration : new RangeI(0, 0); }
		}
		public int BlowPauseDuration {
			get { return Data != null ? Data.BlowPauseDuration : 1; }
		}
		public Location Location {
			// Unknown until both the behaviour and its creature exist; Land below follows the same
			// rule.
			get { return mBehaviour != null && mBehaviour.Creature != null ? mBehaviour.Creature.Location : Location.Unknown; }
		}
		public Land Land {
			get { return mBehaviour != null && mBehaviour.Creature != null ? mBehaviour.Creature.Land : Land.Unknown; }
		}
		public IGameSession GameSession {
			get { return mBehaviour != null ? mBehaviour.GameSession : null; }
		}

		protected virtual void OnDestroy() {
			// With mBehaviour gone, Dead becomes true and the properties return their defaults.
			mBehaviour = null;
		}

		private void Update() {
			if (mIsRun) {
				// An action started here is also timed in this frame, since UpdateAction runs
				// right after.
				if (mActionId == 0xFF) {
					SelectNextAction();
				}
				UpdateAction(Time.deltaTime);
			}
		}

		/// <summary>
		/// Copies the animator's start direction to the mover and subscribes the handlers; each
		/// call adds them again. mActionId is set to 255 (0xFF), and the stack is initialized only
		/// after mBehaviour and the events are in place.
		/// </summary>
		public virtual void Initialize(CreatureBehaviour theBehaviour) {
			mBehaviour = theBehaviour;
			var mover = theBehaviour.Mover as CreatureMover;
			if (mover != null) {
				mover.isLeftDirectionStart = theBehaviour.animator.isLeftDirectionStart;
				mover.StartEvent += OnMoverStart;
				mover.StopEvent += OnMoverStop;
			}
			var animator = Animator;
			if (animator != null) {
				animator.StartEvent += OnAnimatorStart;
				animator.SpineEvent += OnAnimatorEvent;
				animator.CompleteEvent += OnAnimationComplete;
				animator.StopEvent += OnAnimationStop;
			}
			mActionId = 255;
			mBehaviourStack.Initialize();
		}

		/// <summary>
		/// Selects an action on demand, outside Update, without advancing any action timer.
		/// </summary>
		public void UpdateAction() {
			if (mIsRun  &&  mActionId == 0xFF) {
				SelectNextAction();
			}
		}
		
		/// <summary>
		/// The first generator that returns true supplies the id; GenerateAction is tried only when
		/// a target exists after RefreshTarget. If all fail, actionId holds whatever the last call
		/// wrote, and nothing runs unless it differs from 0xFF.
		/// </summary>
		protected virtual void SelectNextAction() {
			if (Dead) return;
			RefreshTarget();
			byte actionId;
			if (mBehaviourStack.GenerateSpecialAction(out actionId)) { }
			else if (mTarget != null && mBehaviourStack.GenerateAction(out actionId)) { }
			else if (mBehaviourStack.GeneratePassiveAction(out actionId)) { }
			if (actionId != 0xFF) {
				DoAction(actionId);
			}
		}
		/// <summary>
		/// An unknown id is logged and returns false, leaving mActionId at 0xFF so the next frame
		/// selects again. OnActionStart reports mActionId, whatever the delegate left there (for
		/// example through StartAction), not theActionId.
		/// </summary>
		protected virtual bool DoAction(byte theActionId) {
			Action action = null;
			mActions.TryGetValue(theActionId, out action);
			if (action == null) {
				Debug.Log(string.Format("Can't find action fo state='{0}'", theActionId));
				return false;
			}
            BerforeActionStart(theActionId);
            if (!action()) {
				return false;
			}
			OnActionStart();
			return true;
		}
		protected void BerforeActionStart(byte theActionId) {
			// Every action starts with run animation 0 and walk speed; Mover must exist here
			// because it is dereferenced.
			MoverAnimationIndex = 0;
			Mover.Speed = WalkSpeed;
			mBehaviourStack.BeforeActionStart(theActionId);
		}
		protected void OnActionStart() {
			mActionCompleted = false;
			mBehaviourStack.OnActionStart(mActionId);
		}
		protected void OnActionComplete() {
			// Reached only from UpdateAction when the time runs out; StopAction skips it, so
			// mActionCompleted stays false for interrupted actions.
			mActionCompleted = true;
			mBehaviourStack.OnActionComplete(mActionId);
		}
		/// <summary>
		/// mActionRun is cleared first, so if stopping the mover raises StopEvent, OnMoverStop sees
		/// no running action and does not stop it again.
		/// </summary>
		protected virtual void OnActionStop() {
			mActionRun = false;
			mPrevActionId = mActionId;
			mActionId = 0xFF;
			if (Mover.IsRun) {
				Mover.Stop();
			}
			mBehaviourStack.OnActionStop(mPrevActionId);
		}
		/// <summary>
		/// The stack is told after contact and hit count are cleared but before mAttacked is.
		/// </summary>
		protected virtual void OnTargetChanged() {
			mTargetContact = false;
			mHitCount = 0;
			mBehaviourStack.OnTargetChanged(mTarget);
			mAttacked = false;
		}
		
		/// <summary>
		/// The contact is first resolved to an object with a valid HpOwner. If it is the current
		/// target only the contact flag is set. Otherwise the creature switches only while its
		/// current target cannot be attacked. The flag is set after the assignment because changing
		/// Target clears it.
		/// </summary>
		public virtual void OnBoundCollisionEnter(Collision2D theCollision) {
			if (CanStopAction()) {
				StopAction();
			}
			mContact = theCollision.gameObject;
			var boundContactTarget = GetBoundContactTarget(mContact);
			if (boundContactTarget != null) {
				if (mTarget == boundContactTarget) {
					mTargetContact = true;
				}
				else if (!CanAttackTarget(mTarget) && !CheckInvisibility(boundContactTarget)) {
					Target = boundContactTarget;
					mTargetContact = true;
				}
			}
		}

		private bool CheckInvisibility(GameObject target) {
			if (Behaviour == null || Behaviour.Creature == null) return false;
			return false;
		}

		/// <summary>
		/// The contact flag drops only when the current target leaves, and mContact is cleared only
		/// when the object leaving is the one recorded.
		/// </summary>
		public virtual void OnBoundCollisionLeave(Collision2D theCollision) {
			var boundContactTarget = GetBoundContactTarget(theCollision.gameObject);
			if (mTarget != null  &&  mTarget == boundContactTarget) {
				mTargetContact = false;
			}
			if (theCollision.gameObject == mContact) {
				mContact = null;
			}
		}
		/// <summary>
		/// Same rules as OnBoundCollisionEnter, for trigger contacts.
		/// </summary>
		public void OnBoundTriggerEnter(Collider2D theCollider) {
			if (CanStopAction()) {
				StopAction();
			}
			mContact = theCollider.gameObject;
			var boundContactTarget = GetBoundContactTarget(mContact);
			if (boundContactTarget != null) {
				if (mTarget == boundContactTarget) {
					mTargetContact = true;
				}
				else if (!CanAttackTarget(mTarget) && !CheckInvisibility(boundContactTarget)) {
					Target = boundContactTarget;
					mTargetContact = true;
				}
			}
		}
		public void OnBoundTriggerLeave(Collider2D theCollider) {
			var boundContactTarget = GetBoundContactTarget(theCollider.gameObject);
			if (mTarget != null  &&  mTarget == boundContactTarget) {
				mTargetContact = false;
			}
			if (theCollider.gameObject == mContact) {
				mContact = null;
			}
		}

		/// <summary>
		/// While the AI is stopped, any queued animation is dropped when movement starts. The run
		/// animation is chosen only when the action changed or none runs: an out-of-range index
		/// falls back to entry 0 (index 2 with two run animations plays entry 0), and an empty list
		/// resets the animation.
		/// </summary>
		protected virtual void OnMoverStart(CreatureMover theMover) {
			if (!mIsRun && Creature != null) {
                Creature.NextAnimationLoop = false;
                Creature.NextAnnimationId = null;
			}
			var animator = Animator;
			if (Dead || animator == null) {
				return;
			}
			if (mActionId != mPrevActionId || mActionId == 0xFF) {
				if (mIsRun && Creature != null && GameSession.IsMultiplayer) {
					GameSession.Multiplayer.OnCreatureMoveStart(Creature, theMover);
				}
				if (mMoverAnimationIndex < animator.runAnimaton.Length) {
					animator.CheckAndSetAnimation(animator.runAnimaton[mMoverAnimationIndex], true);
				}
				else if (animator.runAnimaton.Length > 0) {
					animator.CheckAndSetAnimation(animator.runAnimaton[0], true);
				}
				else {
					animator.ResetAnimation();
				}
			}
		}
		/// <summary>
		/// A stopping mover ends the running action, so move actions end on arrival as well as on
		/// timeout. While the AI is stopped, the queued NextAnnimationId is played with its loop
		/// flag and then cleared.
		/// </summary>
		protected virtual void OnMoverStop(CreatureMover theMover) {
			if (mActionRun) {
				StopAction();
			}
			if (Creature == null) return;
			if (mIsRun) {
				if (GameSession.IsMultiplayer) {
					GameSession.Multiplayer.OnCreatureMoveStop(Creature, theMover);
				}
			}
			else if (!string.IsNullOrEmpty(Creature.NextAnnimationId)) {
				var animator = Animator;
				if (animator != null) {
					animator.CheckAndSetAnimation(Creature.NextAnnimationId, Creature.NextAnimationLoop);
				}
                Creature.NextAnimationLoop = false;
                Creature.NextAnnimationId = null;
			}
		}
		
		/// <summary>
		/// Start events reach the stack and multiplayer only while the AI runs; the other three
		/// animator events are always forwarded.
		/// </summary>
		private void OnAnimatorStart(CreatureAnimator theAnimator) {
			if (!mIsRun) {
				return;
			}
			mBehaviourStack.OnAnimationStart(theAnimator);
			if (Creature != null && GameSession.IsMultiplayer) {
				GameSession.Multiplayer.OnCreatureAnimationStart(Creature, theAnimator);
			}
		}
		private void OnAnimatorEvent(CreatureAnimator theAnimator, string theEvent) {
			mBehaviourStack.OnAnimationEvent(theAnimator, theEvent);
		}
		private void OnAnimationComplete(CreatureAnimator theAnimator) {
			mBehaviourStack.OnAnimationComplete(theAnimator);
		}
		private void OnAnimationStop(CreatureAnimator theAnimator) {
			mBehaviourStack.OnAnimationStop(theAnimator);
		}

		/// <summary>
		/// Searches only when there is no target and the creature is alive. If the simple AI holds
		/// a building and the find is not tagged Buildings, it returns without changing anything;
		/// otherwise the simple AI target is cleared before the new one is set, which may be null.
		/// </summary>
		protected virtual void LookAround() {
			if (mTarget == null && !Dead && !Dying) {
				var target = FindTarget();
				var simpleAi = SimpleAi;
				if (target != null && simpleAi != null) {	// if we want to change the target
					if (simpleAi.Target != null) {
						if (simpleAi.Target.EntityType == EntityType.Building && target.tag != "Buildings") return;
						simpleAi.Target = null;				// if a creature finds target he must forget old target which pointed by simpleCreatueAi
					}
				}
				Target = target;
			}
		}
		protected virtual GameObject FindTarget() {
			GameObject target = null;
			if (mBehaviourStack.FindTarget(out target)) {
				return target;
			}
			return null;
		}
		public bool AddBehaviour(AiBehaviour theBehaviour) {
			return mBehaviourStack.AddBehaviour(theBehaviour);
		}
		
		/// <summary>
		/// Drops a target whose HpOwner is no longer valid or that the stack can no longer capture,
		/// then LookAround searches only if that left no target.
		/// </summary>
		public void RefreshTarget() {
			if (mTarget != null && mTarget.GetComponent<HpOwner>() != null  &&  !mTarget.GetComponent<HpOwner>().ValidTarget) {
				Target = null;
			}
			if (mTarget != null && !CanCaptureTarget(mTarget)) {
				Target = null;
			}
			LookAround();
		}

		/// <summary>
		/// Checks the object, then its children, and returns the GameObject holding the valid
		/// HpOwner, which may be a child; otherwise null.
		/// </summary>
		public GameObject GetBoundContactTarget(GameObject theContact) {
			if (theContact == null) {
				return null;
			}
			var hpOwner = theContact.GetComponent<HpOwner>();
			if (hpOwner != null && hpOwner.ValidTarget) {
				return hpOwner.gameObject;
			}
			hpOwner = theContact.gameObject.GetComponentInChildren<HpOwner>();
			if (hpOwner != null && hpOwner.ValidTarget) {
				return hpOwner.gameObject;
			}
			return null;
		}
		
		public TBehaviour GetBehaviour<TBehaviour>() where TBehaviour : AiBehaviour {
			return mBehaviourStack.GetBehaviour<TBehaviour>();
		}
		/// <summary>
		/// Returns null when no tagged object has a valid HpOwner. y is zeroed and the Vector2
		/// conversion drops z, so only horizontal distance counts: objects at dx 2 and dx -1 give 4
		/// and 1, picking the second. Ties keep the first found.
		/// </summary>
		public GameObject FindNearestTargetByTag(params string[] theTags) {
			int creatureType = 0;
			if (Behaviour != null && Behaviour.Creature != null) {
				creatureType = (int) Behaviour.Creature.CreatureType;
			}
			var list = new List<GameObject[]>();
			foreach (var tag in theTags) {
				list.Add(GameObject.FindGameObjectsWithTag(tag));
			}
			GameObject target = null;
			float distance = float.MaxValue;
			for (int i = 0; i < list.Count; i++) {
				var array = list[i];
				foreach (var item in array) {
					var objTransform = item.transform;
					
					if (objTransform == null) continue;
					
					var hpOwner = objTransform.GetComponent<HpOwner>();
					
					if (hpOwner != null && hpOwner.ValidTarget) {
						Vector3 offset = (objTransform.transform.position - transform.position);
						offset.y = 0;
						float newDistance = Vector2.SqrMagnitude(offset);
						if (distance > newDistance ) {
							distance = newDistance;
							target = objTransform.gameObject;
						}
					}
				}
			}
			return target;
		}
		public bool CanCaptureTarget(GameObject theTarget) {
			return mBehaviourStack.CanCaptureTarget(theTarget);
		}
		/// <summary>
		/// Inclusive on horizontal distance: with AttackDistance 3, dx 3 passes and dx 3.1 fails.
		/// The contact flag concerns the current target, whatever theTarget is.
		/// </summary>
		public bool CanAttackTarget(GameObject theTarget) {
			return (theTarget != null && theTarget.transform != null &&
			        (Mathf.Abs(theTarget.transform.position.x - transform.position.x) <= AttackDistance  ||  mTargetContact));
		}
		
		/// <summary>
		/// Strictly greater: with duration 1.0 and 0.5 steps, time reaches 1.0 after two frames and
		/// completes on the third at 1.5.
		/// </summary>
		protected void UpdateAction(float theDelta) {
			if (mActionRun) {
				mActionTime += theDelta;
				if (mActionTime > mActionDuration) {
					OnActionComplete();
					OnActionStop();
				}
			}
		}
		/// <summary>
		/// The first registration for an id wins; later ones return false.
		/// </summary>
		public bool AddAction(byte theActionId, Action theAction) {
			if (mActions.ContainsKey(theActionId)) {
				return false;
			}
			mActions.Add(theActionId, theAction);
			return true;
		}
		/// <summary>
		/// Only sets timing and id; animation and movement are up to the overloads or the caller.
		/// </summary>
		public bool StartAction(byte theActionId, float theDuration) {
			if (mActionRun) {
				return false;
			}
			mActionRun = true;
			mActionTime = 0.0f;
			mActionDuration = theDuration;
			mActionId = theActionId;
			return true;
		}
		/// <summary>
		/// Needs the named animation to exist; it loops for the given duration.
		/// </summary>
		public bool StartAction(byte theActionId, string theAnimationName, float theDuration) {
			var animator = Animator;
			if (animator != null) {
				var animation = animator.GetAnimation(theAnimationName);
				if (animation != null && StartAction(theActionId, theDuration)) {
					animator.SetAnimation(theAnimationName, true);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Duration comes from the animation, which must be longer than zero, and it plays once.
		/// </summary>
		public bool StartAction(byte theActionId, string theAnimationName) {
			var animator = Animator;
			if (animator != null) {
				var animation = animator.GetAnimation(theAnimationName);
				if (animation != null  &&  animation.Duration > 0  &&  StartAction(theActionId, animation.Duration)) {
					animator.SetAnimation(theAnimationName, false);
					return true;
				}
			}
			return false;
		}
		public bool CanStopAction() {
			return mBehaviourStack.CanStopAction();
		}
		/// <summary>
		/// Does nothing when no action runs, and never marks the action completed.
		/// </summary>
		public void StopAction() {
			if (mActionRun) {
				OnActionStop();
			}
		}

		/// <summary>
		/// Needs no running action and a mover that accepts the move (y passed as 0); the mover's
		/// Duration becomes the timeout, and the action can also end when the mover stops.
		/// </summary>
		public bool MoveTo(byte theActionId, float theX) {
			if (!mActionRun && Mover != null && Mover.MoveTo(theX, 0)) {
				return StartAction(theActionId, Mover.Duration);
			}
			return false;
		}
		
		public void StartAi() {
			if (!mIsRun) {
				mIsRun = true;
			}
		}
		/// <summary>
		/// mIsRun is cleared first, so the target change and any mover stop events take the
		/// not-running paths.
		/// </summary>
		public void StopAi() {
			if (mIsRun) {
				mIsRun = false;
				Target = null;
				if (Mover != null) {
					Mover.Stop();
				}
				StopAction();
			}
		}
		/// <summary>
		/// Nothing happens without a Bound. Enabling also turns on the root collider and makes the
		/// body dynamic; disabling does the reverse, but only when the root has both a Rigidbody2D
		/// and a Collider2D.
		/// </summary>
		public void TogglePhysics(bool state) {
			if (state) {
				if (Bound != null) {
					Bound.SetActive(true);
					if (gameObject != null && gameObject.GetComponent<Rigidbody2D>() != null && gameObject.GetComponent<Collider2D>() != null) {
						gameObject.GetComponent<Collider2D>().enabled = true;
						gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
					}
				}
			}
			else {
				if (Bound != null) {
					Bound.SetActive(false);
					if (gameObject != null && gameObject.GetComponent<Rigidbody2D>() != null && gameObject.GetComponent<Collider2D>() != null) {
						gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
						gameObject.GetComponent<Collider2D>().enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Drops the target, and interrupts the action only if the stack allows it.
		/// </summary>
		protected void OnTargetEnterDour() {
			if (mTarget != null) {
				Target = null;
				if (CanStopAction()) {
					StopAction();
				}
			}
		}
		
		/// <summary>
		/// A dying creature stops and drops its target; a dead one ignores the hit.
		/// </summary>
		public void OnGetHit(IHit theHit) {
			if (Dead) {
				return;
			}
			if (!Dying) {
				mBehaviourStack.OnGetHit(theHit);
				if (theHit.Entity != null && theHit.Entity.GameObject != null) {
					// The attacker is considered only when there is no target, the target is out
					// of reach, or it is a building.
					if (mTarget == null || !CanAttackTarget(mTarget) || mTarget.CompareTag("Buildings")) {
						var hpOwner = theHit.Entity.GameObject.GetComponentInChildren<HpOwner>();
						if (hpOwner != null  &&  hpOwner.ValidTarget) {
							// With a target, switch if the attacker is in reach or the current
							// target is a building; with none, adopt the attacker if capturable,
							// else remember being hit and its x.
							if (mTarget != null) {
								if (CanAttackTarget(hpOwner.gameObject)) {
									Target = hpOwner.gameObject;
								} else if (mTarget.CompareTag("Buildings")) {
									Target = hpOwner.gameObject;
								}
							}
							else {
								if (CanCaptureTarget(hpOwner.gameObject)) {
									Target = hpOwner.gameObject;
								}
								else {
									mAttacked = true;
									mAttackPosition = theHit.Entity.Position.x;
								}
							}
						}
					}
				}
				// Counting from 0, hits 1, 4 and 7 interrupt. A retarget resets the count to 0
				// through OnTargetChanged, so that hit always interrupts, and an unstoppable hit
				// resets it too.
				if (CanStopAction()) {
					if (mHitCount % 3 == 0) {
						StopAction();
						mShowGettingHit = true;
					}
					mHitCount++;
				}
				else {
					mHitCount = 0;
				}
			}
			else {
				StopAction();
				Target = null;
			}
		}
		/// <summary>
		/// Flip(false) when the target is at or right of the creature, Flip(true) when left; it
		/// returns true even without a mover.
		/// </summary>
		public bool LookAtTarget() {
			if (mTarget == null || mTarget.transform == null) {
				return false;
			}
			var mover = Mover as CreatureMover;
			if (mover != null) {
				if (mTarget.transform.position.x >= transform.position.x) {
					mover.Flip(false);
				}
				else {
					mover.Flip(true);
				}
			}
			return true;
		}
		/// <summary>
		/// Same facing rule as LookAtTarget, for any transform.
		/// </summary>
		public void LookAt(Transform theTransform) {
			if (theTransform != null && Mover != null) {
				var mover = Mover as CreatureMover;
				if (mover != null) {
					if (theTransform.position.x >= transform.position.x) {
						mover.Flip(false);
					}
					else {
						mover.Flip(true);
					}
				}
			}
		}

		/// <summary>
		/// False when uninitialized or without a target; otherwise the behaviour decides.
		/// </summary>
		public bool AttackTarget() {
			if (mBehaviour == null || mTarget == null) {
				return false;
			}
			return mBehaviour.AttackTarget(mTarget);
		}

		public void OnDeath() {
			mBehaviourStack.OnDeath();
		}
	}
}
