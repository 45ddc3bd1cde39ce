/*
 * Maps a fixed set of animation identifiers to Spine animations on an actor's skeleton and plays
 * them on track 0, reacting to the skeleton's start, event, complete and end callbacks. Initialize
 * must be called with the owning behaviour first: it resolves the sound manager, copies the
 * inspector-set names into a name table indexed by the enum, looks each name up in the skeleton
 * data to build a matching animation table, and subscribes the callback handlers. Callers then
 * play clips by identifier through SetAnimation or CheckAndSetAnimation. The callbacks turn the
 * Spine animation name back into an identifier by searching the name table, forward it to
 * subscribers, and drive step dust, footstep sounds and per-animation sounds from the actor's
 * data. At most one looping sound player is held at a time; it is stopped when its animation ends,
 * when a new animation starts, or when the component is destroyed.
 */
using System;
using Quavetro.Game.Audio;
using Engine.Attributes;
using Engine.Audio;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Serialization;
using Animation = Spine.Animation;
using Event = Spine.Event;

namespace Quavetro.Game.Actors
{
    public class ActorAnimator : MonoBehaviour
    {
        /// <summary>
        /// Resolved from the container in Initialize and used by the start and complete handlers
        /// for footstep and animation sounds. Those handlers are only subscribed after it is
        /// assigned, so it is set before any callback can use it.
        /// </summary>
        private SoundManager soundManager;
        /// <summary>
        /// Receives the identifier that was resolved from the Spine animation name. This is none
        /// when the playing animation's name is not in the name table.
        /// </summary>
        public delegate void AnimationEventHandler(ActorAnimator theAnimator, AnimationId theAnimationId);

        /// <summary>
        /// The numeric value of each member is its index into mAnimationNames and mAnimationTable,
        /// so the order here must match the assignments in InitializeAnimationNames. none sits at
        /// index 0 and is what lookups return on failure. Count must stay last because it sizes
        /// both arrays. Adding a member also needs a serialized name field and a matching
        /// assignment line.
        /// </summary>
        public enum AnimationId
        {
            none,
            fightingIdle,
            simpleIdle,
            changedIdle,
            prayIdle,
            praySit,
            prayStand,
            Run,
            Walk,
            turn,
            turnBack,
            enter,
            deathBack,
            deathForward,
            deathEnd,
            recoveryBack,
            recoveryForward,
            collect,
            stepBack,
            jump,
            topHit,
            middleHit,
            strongHit,
            bowAttack,
            gunAttack,
            attackTopDown,
            attackDownTop,
            trustInAttack,
            shotTopKickButt,
            shotFrontKickButt,
            footFrontKick,
            shieldKick,
            headKick,
            footballKick,
            defendTop,
            defendMiddle,
            defendBegin,
            defendEnd,
            defend,
            axeKickOneHand,
            axeKickTwoHand,
            pickAxeBlowWall,
            pickAxeBlowFloor,
            hurtWalk,
            walkHurd,
            proudRun,
            victoriDancing,
            sitdown,
            sit,
            standup,
            Count
        }
        
        public delegate void EventHandler(ActorAnimator theAnimator);

        /// <summary>
        /// Receives the track the event fired on and the name from the Spine event's data rather
        /// than an identifier.
        /// </summary>
        public delegate void SpineEventHandler(ActorAnimator theAnimator, TrackEntry theTrack, string theEvent);

        public static readonly AnimationId[] HitAnimations = {AnimationId.topHit, AnimationId.middleHit, AnimationId.strongHit};
    
        public static readonly AnimationId[] IdleAnimations = {AnimationId.simpleIdle, AnimationId.changedIdle};
    
        public static readonly AnimationId[] SwordAttackAnimations =
            {AnimationId.attackTopDown, AnimationId.attackDownTop, AnimationId.trustInAttack, AnimationId.footFrontKick};
        public static readonly AnimationId[] AxeAttackAnimations =
            {AnimationId.axeKickOneHand, AnimationId.axeKickOneHand, AnimationId.footballKick, AnimationId.footFrontKick};
    
        public static readonly AnimationId[] DefenceAnimations = {AnimationId.defendMiddle, AnimationId.defendTop, AnimationId.shieldKick};
        
    
        /// <summary>
        /// Filled by Initialize from mAnimationNames, one entry per identifier. An entry stays null
        /// when no skeleton was available at that time or the name was not found, and SetAnimation
        /// then refuses that identifier.
        /// </summary>
        private readonly Animation[] mAnimationTable = new Animation[(int) AnimationId.Count];
        /// <summary>
        /// Holds the inspector-assigned animation name for each identifier. GetAnimationId searches
        /// it in the reverse direction, from name to identifier.
        /// </summary>
        private readonly string[] mAnimationNames = new string[(int) AnimationId.Count];
        private ActorBehaviour mBehaviour;

        /// <summary>
        /// Each of the following string fields holds the name of a Spine animation picked in the
        /// inspector for one identifier. FormerlySerializedAs lets values saved under the older
        /// field names still load into the renamed fields.
        /// </summary>
        [SpineAnimation("", "Fighting Idle")]
        [SerializeField]
        [FormerlySerializedAs("fightingIdle")]
        private string mFightingIdle = string.Empty;

        [SpineAnimation("", "Simple Idle")]
        [SerializeField]
        [FormerlySerializedAs("simpleIdle")]
        private string simpleIdle = string.Empty;

        [SpineAnimation("", "Changed Idle")]
        [SerializeField]
        [FormerlySerializedAs("changedIdle")]
        private string mChangedIdleAnimationName = string.Empty;

        [SpineAnimation("", "Pray Idle")]
        [SerializeField]
        [FormerlySerializedAs("prayIdle")]
        private string mPrayIdleAnimationName = string.Empty;

        [SpineAnimation("", "Pray Sit")]
        [SerializeField]
        [FormerlySerializedAs("praySit")]
        private string mPraySitAnimationName = string.Empty;

        [SpineAnimation("", "Pray Stand")]
        [SerializeField]
        [FormerlySerializedAs("prayStand")]
        private string mPrayStandAnimationName = string.Empty;

        [SpineAnimation("", "Run")]
        [SerializeField]
        private string mRun = string.Empty;

        [SpineAnimation("", "Walk")]
        [SerializeField]
        [FormerlySerializedAs("simpleRun")]
        private string mWalkAnimationName = string.Empty;

        [SpineAnimation("", "Turn")]
        [SerializeField]
        [FormerlySerializedAs("turn")]
        private string mTurnAnimationName = string.Empty;

        [SpineAnimation("", "Turn Back")]
        [SerializeField]
        [FormerlySerializedAs("turnBack")]
        private string mTurnBackAnimationName = string.Empty;

        [SpineAnimation("", "Eurn")]
        [SerializeField]
        [FormerlySerializedAs("enter")]
        private string mEnterAnimationName = string.Empty;

        [SpineAnimation("", "Death Back")]
        [SerializeField]
        [FormerlySerializedAs("deathBack")]
        private string mDeathBackAnimationName = string.Empty;

        [SpineAnimation("", "Death Forward")]
        [SerializeField]
        [FormerlySerializedAs("deathForward")]
        private string mDeathForwardAnimationName = string.Empty;

        [SpineAnimation("", "Death End")]
        [SerializeField]
        [FormerlySerializedAs("deathEnd")]
        private string mDeathEndAnimationName = string.Empty;

        [SpineAnimation("", "Recovery Back")]
        [SerializeField]
        [FormerlySerializedAs("recoveryBack")]
        private string mRecoveryBackAnimationName = string.Empty;

        [SpineAnimation("", "Recovery Forward")]
        [SerializeField]
        [FormerlySerializedAs("recoveryForward")]
        private string mRecoveryForwardAnimationName = string.Empty;

        [SpineAnimation("", "Collect")]
        [SerializeField]
        [FormerlySerializedAs("collect")]
        private string mCollectAnimationName = string.Empty;

        [SpineAnimation("", "Step Back")]
        [SerializeField]
        [FormerlySerializedAs("stepBack")]
        private string mStepBackAnimationName = string.Empty;

        [SpineAnimation("", "Jump")]
        [SerializeField]
        [FormerlySerializedAs("jump")]
        private string mJumpAnimationName = string.Empty;

        [SpineAnimation("", "Top Hit")]
        [SerializeField]
        [FormerlySerializedAs("topHit")]
        private string mTopHitAnimationName = string.Empty;

        [SpineAnimation("", "Middle Hit")]
        [SerializeField]
        [FormerlySerializedAs("middleHit")]
        private string mMiddleHitAnimationName = string.Empty;

        [SpineAnimation("", "Strong Hit")]
        [SerializeField]
        [FormerlySerializedAs("strongHit")]
        private string mStrongHitAnimationName = string.Empty;

        [SpineAnimation("", "Bow Attack")]
        [SerializeField]
        [FormerlySerializedAs("bowAttack")]
        private string mBowAttackAnimationName = string.Empty;

        [SpineAnimation("", "Gun Attack")]
        [SerializeField]
        [FormerlySerializedAs("gunAttack")]
        private string mGunAttackAnimationName = string.Empty;

        [SpineAnimation("", "Attack Top Down")]
        [SerializeField]
        [FormerlySerializedAs("attackTopDown")]
        private string mAttackTopDownAnimationName = string.Empty;

        [SpineAnimation("", "Attack Down Top")]
        [SerializeField]
        [FormerlySerializedAs("attackDownTop")]
        private string mAttackDownTopAnimationName = string.Empty;

        [SpineAnimation("", "Trust In Attack")]
        [SerializeField]
        [FormerlySerializedAs("trustInAttack")]
        private string mTrustInAttackAnimationName = string.Empty;

        [SpineAnimation("", "Shot Top Kick Butt")]
        [SerializeField]
        [FormerlySerializedAs("shotTopKickButt")]
        private string mShotTopKickButtAnimationName = string.Empty;

        [SpineAnimation("", "Shot Front Kick Butt")]
        [SerializeField]
        [FormerlySerializedAs("shotFrontKickButt")]
        private string mShotFrontKickButtAnimationName = string.Empty;

        [SpineAnimation("", "Foot Front Kick")]
        [SerializeField]
        [FormerlySerializedAs("footFrontKick")]
        private string mFootFrontKickAnimationName = string.Empty;

        [SpineAnimation("", "Shield Kick")]
        [SerializeField]
        [FormerlySerializedAs("shieldKick")]
        private string mShieldKickAnimationName = string.Empty;

        [SpineAnimation("", "Head Kick")]
        [SerializeField]
        [FormerlySerializedAs("headKick")]
        private string mHeadKickAnimationName = string.Empty;

        [SpineAnimation("", "Football Kick")]
        [SerializeField]
        [FormerlySerializedAs("footballKick")]
        private string mFootballKickAnimationName = string.Empty;

        [SpineAnimation("", "Defend Top")]
        [SerializeField]
        [FormerlySerializedAs("defendTop")]
        private string mDefendTopAnimationName = string.Empty;

        [SpineAnimation("", "Defend Middle")]
        [SerializeField]
        [FormerlySerializedAs("defendMiddle")]
        private string mDefendMiddleAnimationName = string.Empty;

        [SpineAnimation("", "Defend Begin")]
        [SerializeField]
        [FormerlySerializedAs("defendBegin")]
        private string mDefendBeginAnimationName = string.Empty;

        [SpineAnimation("", "Defend End")]
        [SerializeField]
        [FormerlySerializedAs("defendEnd")]
        private string mDefendEndAnimationName = string.Empty;

        [SpineAnimation("", "Defend")]
        [SerializeField]
        [FormerlySerializedAs("defend")]
        private string mDefendAnimationName = string.Empty;

        [SpineAnimation("", "Axe Kick One Hand")]
        [SerializeField]
        [FormerlySerializedAs("axeKickOneHand")]
        private string mAxeKickOneHandAnimationName = string.Empty;

        [SpineAnimation("", "Axe Kick Two Hand")]
        [SerializeField]
        [FormerlySerializedAs("axeKickTwoHand")]
        private string mAxeKickTwoHandAnimationName = string.Empty;

        [SpineAnimation("", "Pick Axe Blow Wall")]
        [SerializeField]
        [FormerlySerializedAs("pickAxeBlowWall")]
        private string mPickAxeBlowWallAnimationName = string.Empty;

        [SpineAnimation("", "Pick Axe Blow Floor")]
        [SerializeField]
        [FormerlySerializedAs("pickAxeBlowFloor")]
        private string mPickAxeBlowFloorAnimationName = string.Empty;

        [SpineAnimation("", "Hurt Walk")]
        [SerializeField]
        [FormerlySerializedAs("hurtWalk")]
        private string mHurtWalkAnimationName = string.Empty;

        [SpineAnimation("", "Walk Hurd")]
        [SerializeField]
        [FormerlySerializedAs("walkHurd")]
        private string mWalkHurdAnimationName = string.Empty;

        [SpineAnimation("", "Proud Run")]
        [SerializeField]
        [FormerlySerializedAs("proudRun")]
        private string mProudRunAnimationName = string.Empty;

        [SpineAnimation("", "Victori Dancing")]
        [SerializeField]
        [FormerlySerializedAs("victoriDancing")]
        private string mVictoriDancingAnimationName = string.Empty;

        [SpineAnimation("", "Sitdown")]
        [SerializeField]
        [FormerlySerializedAs("sitdown")]
        private string mSitdownAnimationName = string.Empty;

        [SpineAnimation("", "Sit")]
        [SerializeField]
        [FormerlySerializedAs("sit")]
        private string mSitAnimationName = string.Empty;

        [SpineAnimation("", "Standup")]
        [SerializeField]
        [FormerlySerializedAs("standup")]
        private string mStandupAnimationName = string.Empty;

        /// <summary>
        /// Played when a Walk or Run animation starts and stopped when any other animation starts.
        /// </summary>
        [SerializeField]
        [FieldName("Step Dust")]
        [FormerlySerializedAs("runDust")]
        public ParticleSystem mStepDust;

        /// <summary>
        /// Backing delegates for the public events below. The handlers invoke them only when they
        /// are non-null.
        /// </summary>
        private ActorAnimator.AnimationEventHandler mStartEvent;
        private ActorAnimator.SpineEventHandler mSpineEvent;
        private ActorAnimator.AnimationEventHandler mCompleteEvent;
        private ActorAnimator.AnimationEventHandler mStopEvent;

        /// <summary>
        /// Volume passed to every footstep sound played for move animations, on start and on each
        /// completed cycle.
        /// </summary>
        [SerializeField]
        [FieldName("Step Sound Volume")]
        private float mStepSoundVolume = 1f;

        /// <summary>
        /// The player for the current looping animation sound, or null. It is cleared when the
        /// sound stops on its own, and it is stopped and cleared when its animation ends, another
        /// animation starts, or the component is destroyed.
        /// </summary>
        private AudioPlayer mAudioPlayer;

        /// <summary>
        /// Updated only when the public SetAnimation succeeds and reset to none by ResetAnimation.
        /// It is not changed by the Spine callbacks, so it can differ from what the track is
        /// actually playing.
        /// </summary>
        private AnimationId mCurrentAnimationId;

        public ActorBehaviour Behaviour
        {
            get { return mBehaviour; }
        }

        public Actor Actor
        {
            // Returns null rather than throwing when no behaviour has been set, which is the case
            // before Initialize runs.
            get { return mBehaviour != null ? mBehaviour.Actor : null; }
        }

        public ActorAnimator.AnimationId CurrentAnimationId
        {
            get { return mCurrentAnimationId; }
        }

        public bool CurrentAnimationLoop
        {
            get
            {
                TrackEntry aAnimationTrack = CurrentTrack;
                return aAnimationTrack != null && aAnimationTrack.Loop;
            }
        }

        public int CurrentAnimationTrack
        {
            // Every playback and query in this component uses track 0.
            get { return 0; }
        }

        public TrackEntry CurrentTrack
        {
            get
            {
                SkeletonAnimation aAnimation = SkeletonAnimation;
                // Reads track 0 and yields null when there is no skeleton, no state, or nothing
                // playing.
                return aAnimation != null && aAnimation.state != null ? aAnimation.state.GetCurrent(0) : null;
            }
        }

        public Animation CurrentAnimation
        {
            get
            {
                TrackEntry aTrack = CurrentTrack;
                return aTrack != null ? aTrack.Animation : null;
            }
        }

        public string CurrentAnimationName
        {
            get
            {
                Animation aAnimation = CurrentAnimation;
                // Falls back to an empty string instead of null, so callers can compare the result
                // without a null check.
                return aAnimation != null ? aAnimation.Name : string.Empty;
            }
        }

        public SkeletonAnimation SkeletonAnimation
        {
            get { return mBehaviour != null ? mBehaviour.SkeletonAnimation : null; }
        }

        public bool Flip
        {
            get
            {
                // A negative horizontal scale counts as flipped.
                return transform != null && (double) transform.localScale.x < 0.0;
            }
            // The whole local scale is replaced, so any other scale on this transform is reset to
            // magnitude 1 on every axis. For example, a scale of (2, 2, 1) becomes (-1, 1, 1) when
            // value is true.
            set
            {
                if (!(transform != null))
                    return;
                if (value)
                    transform.localScale = new Vector3(-1f, 1f, 1f);
                else
                    transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        public string TurnAnimationName
        {
            get { return mTurnAnimationName; }
        }

        public string TurnBackAnimationName
        {
            get { return mTurnBackAnimationName; }
        }

        /// <summary>
        /// The add accessor first goes through the remove accessor for the same handler. A handler
        /// that subscribes twice therefore stays registered once and is called once per start.
        /// </summary>
        public event AnimationEventHandler StartEvent
        {
            add
            {
                StartEvent -= value;
                mStartEvent += value;
            }
            remove { mStartEvent -= value; }
        }

        /// <summary>
        /// Uses the same remove-then-add pattern as StartEvent, so a handler is never registered
        /// twice.
        /// </summary>
        public event SpineEventHandler SpineEvent
        {
            add
            {
                SpineEvent -= value;
                mSpineEvent += value;
            }
            remove { mSpineEvent -= value; }
        }

        /// <summary>
        /// Uses the same remove-then-add pattern as StartEvent, so a handler is never registered
        /// twice.
        /// </summary>
        public event AnimationEventHandler CompleteEvent
        {
            add
            {
                CompleteEvent -= value;
                mCompleteEvent += value;
            }
            remove { mCompleteEvent -= value; }
        }

        /// <summary>
        /// Uses the same remove-then-add pattern as StartEvent, so a handler is never registered
        /// twice.
        /// </summary>
        public event AnimationEventHandler StopEvent
        {
            add
            {
                StopEvent -= value;
                mStopEvent += value;
            }
            remove { mStopEvent -= value; }
        }

        /// <summary>
        /// Stops a looping animation sound so that it does not keep playing after this component is
        /// gone.
        /// </summary>
        public void OnDestroy()
        {
            if (mAudioPlayer == null)
                return;
            mAudioPlayer.Stop();
            mAudioPlayer = null;
        }

        /// <summary>
        /// Copies each serialized field into the slot of its identifier and returns the same shared
        /// array instance, not a copy. Each assignment must target the identifier whose clip the
        /// field names; a mismatch makes both playback and reverse lookup use the wrong clip.
        /// </summary>
        public string[] InitializeAnimationNames()
        {
            mAnimationNames[(int) AnimationId.none] = string.Empty;
            mAnimationNames[(int) AnimationId.fightingIdle] = mFightingIdle;
            mAnimationNames[(int) AnimationId.simpleIdle] = simpleIdle;
            mAnimationNames[(int) AnimationId.changedIdle] = mChangedIdleAnimationName;
            mAnimationNames[(int) AnimationId.prayIdle] = mPrayIdleAnimationName;
            mAnimationNames[(int) AnimationId.praySit] = mPraySitAnimationName;
            mAnimationNames[(int) AnimationId.prayStand] = mPrayStandAnimationName;
            mAnimationNames[(int) AnimationId.Run] = mRun;
            mAnimationNames[(int) AnimationId.Walk] = mWalkAnimationName;
            mAnimationNames[(int) AnimationId.turn] = mTurnAnimationName;
            mAnimationNames[(int) AnimationId.turnBack] = mTurnBackAnimationName;
            mAnimationNames[(int) AnimationId.enter] = mEnterAnimationName;
            mAnimationNames[(int) AnimationId.deathBack] = mDeathBackAnimationName;
            mAnimationNames[(int) AnimationId.deathForward] = mDeathForwardAnimationName;
            mAnimationNames[(int) AnimationId.deathEnd] = mDeathEndAnimationName;
            mAnimationNames[(int) AnimationId.recoveryBack] = mRecoveryBackAnimationName;
            mAnimationNames[(int) AnimationId.recoveryForward] = mRecoveryForwardAnimationName;
            mAnimationNames[(int) AnimationId.collect] = mCollectAnimationName;
            mAnimationNames[(int) AnimationId.stepBack] = mStepBackAnimationName;
            mAnimationNames[(int) AnimationId.jump] = mJumpAnimationName;
            mAnimationNames[(int) AnimationId.topHit] = mTopHitAnimationName;
            mAnimationNames[(int) AnimationId.middleHit] = mMiddleHitAnimationName;
            mAnimationNames[(int) AnimationId.strongHit] = mStrongHitAnimationName;
            mAnimationNames[(int) AnimationId.bowAttack] = mBowAttackAnimationName;
            mAnimationNames[(int) AnimationId.gunAttack] = mGunAttackAnimationName;
            mAnimationNames[(int) AnimationId.attackTopDown] = mAttackTopDownAnimationName;
            mAnimationNames[(int) AnimationId.attackDownTop] = mAttackDownTopAnimationName;
            mAnimationNames[(int) AnimationId.trustInAttack] = mTrustInAttackAnimationName;
            mAnimationNames[(int) AnimationId.shotTopKickButt] = mShotTopKickButtAnimationName;
            mAnimationNames[(int) AnimationId.shotFrontKickButt] = mShotFrontKickButtAnimationName;
            mAnimationNames[(int) AnimationId.footFrontKick] = mFootFrontKickAnimationName;
            mAnimationNames[(int) AnimationId.shieldKick] = mShieldKickAnimationName;
            mAnimationNames[(int) AnimationId.headKick] = mHeadKickAnimationName;
            mAnimationNames[(int) AnimationId.footballKick] = mFootballKickAnimationName;
            mAnimationNames[(int) AnimationId.defendTop] = mDefendTopAnimationName;
            mAnimationNames[(int) AnimationId.defendMiddle] = mDefendMiddleAnimationName;
            mAnimationNames[(int) AnimationId.defendBegin] = mDefendBeginAnimationName;
            mAnimationNames[(int) AnimationId.defendEnd] = mDefendEndAnimationName;
            mAnimationNames[(int) AnimationId.defend] = mDefendAnimationName;
            mAnimationNames[(int) AnimationId.axeKickOneHand] = mAxeKickOneHandAnimationName;
            mAnimationNames[(int) AnimationId.axeKickTwoHand] = mAxeKickTwoHandAnimationName;
            mAnimationNames[(int) AnimationId.pickAxeBlowWall] = mPickAxeBlowWallAnimationName;
            mAnimationNames[(int) AnimationId.pickAxeBlowFloor] = mPickAxeBlowFloorAnimationName;
            mAnimationNames[(int) AnimationId.hurtWalk] = mHurtWalkAnimationName;
            mAnimationNames[(int) AnimationId.walkHurd] = mWalkHurdAnimationName;
            mAnimationNames[(int) AnimationId.proudRun] = mProudRunAnimationName;
            mAnimationNames[(int) AnimationId.victoriDancing] = mVictoriDancingAnimationName;
            mAnimationNames[(int) AnimationId.sitdown] = mSitdownAnimationName;
            mAnimationNames[(int) AnimationId.sit] = mSitAnimationName;
            mAnimationNames[(int) AnimationId.standup] = mStandupAnimationName;
            return mAnimationNames;
        }

        /// <summary>
        /// The behaviour must be assigned before the table loop, because GetAnimation reads the
        /// skeleton through it. If the behaviour has no skeleton, every table entry becomes null
        /// and no callbacks are subscribed, so later SetAnimation calls return false.
        /// </summary>
        public void Initialize(ActorBehaviour theBehaviour)
        {
            soundManager = Engine.DContainer.Resolve<SoundManager>();
            mBehaviour = theBehaviour;
            InitializeAnimationNames();
            // Bounded by both the enum count and the name array length, so a shorter name array
            // could not push the loop out of range.
            for (int aCount = Math.Min((int) AnimationId.Count, mAnimationNames.Length), aIndex = 0;
                aIndex < aCount;
                ++aIndex)
                mAnimationTable[aIndex] = GetAnimation(mAnimationNames[aIndex]);
            SkeletonAnimation aAnimation = SkeletonAnimation;
            if (aAnimation == null)
                return;
            // Clears any tracks already playing before the handlers are attached.
            aAnimation.state.ClearTracks();
            aAnimation.state.End += OnAnimationStop;
            aAnimation.state.Start += OnStartAnimation;
            aAnimation.state.Complete += OnCompleteAnimation;
            aAnimation.state.Event += OnAnimationEvent;
        }

        /// <summary>
        /// Linear search that returns the first matching index. If two identifiers were given the
        /// same animation name, the callbacks always report the lower one. A name missing from the
        /// table yields none.
        /// </summary>
        public ActorAnimator.AnimationId GetAnimationId(string theAnimationName)
        {
            for (int aCount = mAnimationNames.Length, aIndex = 0; aIndex < aCount; ++aIndex)
            {
                if (mAnimationNames[aIndex] == theAnimationName)
                    return (ActorAnimator.AnimationId) aIndex;
            }

            return AnimationId.none;
        }

        /// <summary>
        /// Returns false without touching the skeleton when the animation is null or the skeleton
        /// component is missing or inactive. On success it replaces whatever plays on track 0 and
        /// applies the time scale to the new entry, so 2 plays twice as fast.
        /// </summary>
        private bool SetAnimation(Animation theAnimation, bool theLoop = false, float theTimeScale = 1f)
        {
            SkeletonAnimation aAnimation = SkeletonAnimation;
            if (theAnimation == null || aAnimation == null || !aAnimation.isActiveAndEnabled)
                return false;
            TrackEntry aTrack = aAnimation.state.SetAnimation(0, theAnimation, theLoop);
            aTrack.timeScale = theTimeScale;
            return true;
        }

        private Animation GetAnimation(string theName)
        {
            SkeletonAnimation aAnimation = SkeletonAnimation;
            // Looks the name up in the skeleton data and returns null when there is no skeleton,
            // no state, or no name.
            return aAnimation == null || aAnimation.state == null || theName == null
                ? null
                : aAnimation.state.Data.SkeletonData.FindAnimation(theName);
        }

        public Animation GetAnimation(ActorAnimator.AnimationId theAnimationId)
        {
            int aId = (int) theAnimationId;
            // Guards against identifiers outside the table, including Count itself and values cast
            // from arbitrary integers, by returning null.
            return mAnimationTable == null || aId < 0 || aId >= mAnimationTable.Length
                ? null
                : mAnimationTable[(int) theAnimationId];
        }

        /// <summary>
        /// Refuses an unresolved clip or one whose duration is not positive. The current identifier
        /// is recorded only after playback has really started, so a failed call leaves the previous
        /// identifier in place.
        /// </summary>
        public bool SetAnimation(ActorAnimator.AnimationId theAnimationId, bool theLoop = false,
            float theTimeScale = 1f)
        {
            Animation aAnimation = GetAnimation(theAnimationId);
            if (aAnimation == null || !(aAnimation.Duration > 0f) || !SetAnimation(aAnimation, theLoop, theTimeScale))
                return false;
            mCurrentAnimationId = theAnimationId;
            return true;
        }

        /// <summary>
        /// The result is truncated toward zero by the int cast. For example, a WalkSpeed of 100
        /// with an AnimSpeed of 1.25 gives 125, and stepBack with an AnimSpeed of 1.5 gives 60 ×
        /// 1.5 = 90. Identifiers that are not move animations, or a missing behaviour, actor or
        /// data, give 0.
        /// </summary>
        public int GetMoveAnimationSpeed(ActorAnimator.AnimationId theAnimationId)
        {
            if (mBehaviour == null || mBehaviour.Actor == null || mBehaviour.Actor.Data == null)
                return 0;
            Quavetro.Game.Settings.Actor aData = mBehaviour.Actor.Data;
            switch (theAnimationId)
            {
                case AnimationId.Walk:
                    return (int) (aData.WalkSpeed * aData.AnimSpeed);
                case AnimationId.Run:
                    return (int) (aData.RunSpeed * aData.AnimSpeed);
                case AnimationId.hurtWalk:
                    return (int) (aData.WalkHurtSpeed * aData.AnimSpeed);
                case AnimationId.walkHurd:
                    return (int) (aData.WalkOnWindSpeed * aData.AnimSpeed);
                case AnimationId.stepBack:
                    return (int) (60f * aData.AnimSpeed);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Lists the same five identifiers that GetMoveAnimationSpeed handles. It also decides
        /// which animations play footstep sounds on start and on each completed cycle.
        /// </summary>
        public bool IsMoveAnimation(ActorAnimator.AnimationId theAnimationId)
        {
            switch (theAnimationId)
            {
                case AnimationId.Run:
                case AnimationId.Walk:
                case AnimationId.hurtWalk:
                case AnimationId.walkHurd:
                case AnimationId.stepBack:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Avoids restarting a clip that is already playing. If track 0 shows the same animation
        /// name with the same loop flag, only a differing time scale is applied and playback
        /// continues from its current position; otherwise the clip is started from the beginning
        /// through SetAnimation.
        /// </summary>
        public bool CheckAndSetAnimation(ActorAnimator.AnimationId theAnimationId, bool theLoop = false,
            float theTimeScale = 1f)
        {
            Animation aAnimation = GetAnimation(theAnimationId);
            if (aAnimation == null || aAnimation.Duration.Equals(0f))
                return false;
            TrackEntry aCurrentTrack = CurrentTrack;
            if (aCurrentTrack != null && aCurrentTrack.Animation != null && aAnimation.Name == aCurrentTrack.Animation.Name &&
                aCurrentTrack.loop == theLoop)
            {
                TrackEntry aTrack = CurrentTrack;
                if (aTrack != null && !aTrack.timeScale.Equals(theTimeScale))
                    aTrack.timeScale = theTimeScale;
            }
            else
                SetAnimation(theAnimationId, theLoop, theTimeScale);

            // Returns true once the clip exists with a nonzero duration, whichever branch ran and
            // whatever the inner SetAnimation returned.
            return true;
        }

        /// <summary>
        /// Empties every track and marks the current identifier as none. It returns false only when
        /// there is no skeleton or state to clear.
        /// </summary>
        public bool ResetAnimation()
        {
            SkeletonAnimation aAnimation = SkeletonAnimation;
            if (aAnimation == null || aAnimation.state == null)
                return false;
            aAnimation.state.ClearTracks();
            mCurrentAnimationId = AnimationId.none;
            return true;
        }

        /// <summary>
        /// Cleaver and Pick always use the one-handed axe kick. Other melee weapons defer to
        /// GetMiliAttackAnimation and ranged weapons to GetRangedAttackAnimation. No actor, no
        /// active weapon, or any other attack type falls through to footFrontKick.
        /// </summary>
        public ActorAnimator.AnimationId GetAttackAnimation()
        {
            if (mBehaviour != null && mBehaviour.Actor != null)
            {
                Quavetro.Game.Settings.Weapon aWeapon = mBehaviour.Actor.GetActiveWeapon();
                if (aWeapon != null)
                {
                    switch (aWeapon.AttackType)
                    {
                        case Quavetro.Game.Settings.AttackType.Melee:
                            switch (aWeapon.Type)
                            {
                                case Quavetro.Game.Settings.WeaponType.Cleaver:
                                case Quavetro.Game.Settings.WeaponType.Pick:
                                    return AnimationId.axeKickOneHand;
                                default:
                                    return GetMiliAttackAnimation(aWeapon);
                            }
                        case Quavetro.Game.Settings.AttackType.Ranged:
                            return GetRangedAttackAnimation(aWeapon);
                    }
                }
            }

            return AnimationId.footFrontKick;
        }

        /// <summary>
        /// Axe and Mace pick from AxeAttackAnimations and Sword from SwordAttackAnimations through
        /// the randomizer. Any other weapon type gives headKick. The weapon must not be null.
        /// </summary>
        public AnimationId GetMiliAttackAnimation(Quavetro.Game.Settings.Weapon theWeapon)
        {
            switch (theWeapon.Type)
            {
                case Quavetro.Game.Settings.WeaponType.Axe:
                case Quavetro.Game.Settings.WeaponType.Mace:
                    return Quavetro.Game.Base.Randomizer.GetOne(AxeAttackAnimations);
                case Quavetro.Game.Settings.WeaponType.Sword:
                    return Quavetro.Game.Base.Randomizer.GetOne(SwordAttackAnimations);
                default:
                    return AnimationId.headKick;
            }
        }

        /// <summary>
        /// Only Bow and Gun have dedicated clips; any other weapon type gives headKick. The weapon
        /// must not be null.
        /// </summary>
        public ActorAnimator.AnimationId GetRangedAttackAnimation(Quavetro.Game.Settings.Weapon theWeapon)
        {
            switch (theWeapon.Type)
            {
                case Quavetro.Game.Settings.WeaponType.Bow:
                    return AnimationId.bowAttack;
                case Quavetro.Game.Settings.WeaponType.Gun:
                    return AnimationId.gunAttack;
                default:
                    return AnimationId.headKick;
            }
        }

        /// <summary>
        /// Runs for each entry that starts on the skeleton, including entries started directly on
        /// the Spine state and not through this component, which is why the identifier is recovered
        /// from the name.
        /// </summary>
        private void OnStartAnimation(TrackEntry theTrackEntry)
        {
            TrackEntry aTrackEntry = theTrackEntry;
            if (aTrackEntry == null || aTrackEntry.Animation == null)
                return;
            string aAnimationName = aTrackEntry.Animation.Name;
            AnimationId aAnimationId = GetAnimationId(aAnimationName);
            if (mStartEvent != null)
                mStartEvent(this, aAnimationId);
            // Dust follows only Walk and Run, while footsteps below follow all five move
            // animations. A stepBack therefore makes step sounds but stops the dust.
            if (aAnimationId == AnimationId.Walk || aAnimationId == AnimationId.Run)
            {
                if (mStepDust != null)
                    mStepDust.Play();
            }
            else if (mStepDust != null)
                mStepDust.Stop();

            if (IsMoveAnimation(aAnimationId))
            {
                soundManager.Play(GetStepSoundName(), false, mStepSoundVolume, transform, true);
            }

            // The previous animation's looping sound is stopped before the new one is chosen, so
            // two looping sounds never overlap.
            if (mAudioPlayer != null)
            {
                mAudioPlayer.Stop();
                mAudioPlayer = null;
            }

            // Sounds are keyed by the Spine animation name, not by the identifier. Entries with a
            // time scale of 99 or more get no sound.
            Quavetro.Game.Settings.AnimationSound aAnimationSound = Actor.Data.AnimationSounds.Get(aAnimationName);
            if (aAnimationSound != null && aTrackEntry.timeScale < 99f)
            {
                // One-shot sounds are fire-and-forget with the configured delay. Looping sounds
                // keep their player so the end handler and a later start can stop them.
                if (!aAnimationSound.Loop)
                    soundManager.PlayDelayed(aAnimationSound.SoundName, aAnimationSound.Delay, false,
                        aAnimationSound.Volume,
                        transform, true);
                else
                {
                    mAudioPlayer = soundManager.Play(aAnimationSound.SoundName, true, aAnimationSound.Volume,
                        transform,
                        true);
                    // The stop subscription lets mAudioPlayer be cleared if the sound ends by
                    // itself, so it never points at a finished player.
                    if (mAudioPlayer != null)
                        mAudioPlayer.StopEvent += OnSoundPlayerStop;
                }
            }
        }

        /// <summary>
        /// Only forwards the event name to subscribers and does nothing else with it.
        /// </summary>
        private void OnAnimationEvent(TrackEntry theTrackEntry, Event theEvent)
        {
            TrackEntry aTrackEntry = theTrackEntry;
            if (aTrackEntry == null || aTrackEntry.Animation == null)
                return;
            if (mSpineEvent != null)
                mSpineEvent(this, theTrackEntry, theEvent.Data.name);
        }

        /// <summary>
        /// For a looping track this runs at the end of every cycle, so a footstep sound plays once
        /// per cycle of a move animation.
        /// </summary>
        private void OnCompleteAnimation(TrackEntry theTrackEntry)
        {
            TrackEntry aTrackEntry = theTrackEntry;
            if (aTrackEntry == null || aTrackEntry.Animation == null)
                return;
            string aAnimationName = aTrackEntry.Animation.Name;
            AnimationId aAnimationId = GetAnimationId(aAnimationName);
            if (mCompleteEvent != null)
                mCompleteEvent(this, aAnimationId);
            if (IsMoveAnimation(aAnimationId))
                soundManager.Play(GetStepSoundName(), false, mStepSoundVolume, transform, true);
            // A non-looping track already played its one-shot sound at start, so only looping
            // tracks continue past this point.
            if (!aTrackEntry.Loop)
                return;
            Quavetro.Game.Settings.AnimationSound aAnimationSound = Actor.Data.AnimationSounds.Get(aAnimationName);
            // A looping sound is still playing from the start handler, so only a one-shot sound is
            // played again here, once per cycle.
            if (aAnimationSound == null || aAnimationSound.Loop)
                return;
            soundManager.PlayDelayed(aAnimationSound.SoundName, aAnimationSound.Delay, false, aAnimationSound.Volume,
                transform, true);
        }

        /// <summary>
        /// Runs when an entry ends on track 0, for example when SetAnimation replaces it. The stop
        /// event is raised before the looping sound is stopped.
        /// </summary>
        private void OnAnimationStop(TrackEntry theTrackEntry)
        {
            TrackEntry aTrackEntry = theTrackEntry;
            if (aTrackEntry == null || aTrackEntry.Animation == null)
                return;
            string aAnimationName = aTrackEntry.Animation.Name;
            AnimationId aAnimationId = GetAnimationId(aAnimationName);
            if (mStopEvent != null)
                mStopEvent(this, aAnimationId);
            if (mAudioPlayer == null)
                return;
            mAudioPlayer.Stop();
            mAudioPlayer = null;
        }

        /// <summary>
        /// Always unsubscribes. It clears the field only when the stopped player is still the
        /// tracked one, because a newer animation may already have replaced mAudioPlayer.
        /// </summary>
        private void OnSoundPlayerStop(AudioPlayer thePlayer)
        {
            thePlayer.StopEvent -= OnSoundPlayerStop;
            if (!(mAudioPlayer == thePlayer))
                return;
            mAudioPlayer = null;
        }

        /// <summary>
        /// Siberia, Stone, Swamp and Forest select the snow footstep, and every other location
        /// selects the hard one. The dungeon and workshop check runs after the switch and forces
        /// the hard footstep even for a location the switch mapped to snow.
        /// </summary>
        public string GetStepSoundName()
        {
            string aName = "footstep_hard_2";
            Quavetro.Game.Base.Location aLocation = Engine.DContainer.Resolve<SceneLoader>().location;
            switch (aLocation)
            {
                case Quavetro.Game.Base.Location.Siberia:
                case Quavetro.Game.Base.Location.Stone:
                case Quavetro.Game.Base.Location.Swamp:
                case Quavetro.Game.Base.Location.Forest:
                    aName = "footstep_snow_2";
                    break;
                case Quavetro.Game.Base.Location.Town:
                case Quavetro.Game.Base.Location.Arena:
                    aName = "footstep_hard_2";
                    break;
                default:
                    aName = "footstep_hard_2";
                    break;
            }
            if(Quavetro.Game.Base.Locations.IsDungeon(aLocation) || Quavetro.Game.Base.Locations.IsWorkshop(aLocation))
                aName = "footstep_hard_2";
            return aName;
        }
    }
}
