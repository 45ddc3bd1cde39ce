/*
 * Binds a Creature data object to its Unity game object, wires up the object's child components
 * and keeps the two in step for the creature's lifetime. Initialize must run first: it attaches
 * itself to the creature, subscribes to the creature's status events, snaps the object onto the
 * ground, and sets up the fader, handler, HpOwner, Spine skeleton, collision bound, trigger,
 * mover, AI and boss behaviour before choosing shaders and starting or parking the AI. Each frame,
 * Update switches animation on or off by camera range and, in multiplayer, gives AI and physics
 * only to the scene owner. Hits, deaths, rewards and loot flow through OnGetHit, OnDeath and
 * DropLoot. UpdatePawn and UpdateFromPawn copy movement, animation and visibility state into and
 * out of the creature.
 */
using System;
using DG.Tweening;
using Engine;
using Engine.Attributes;
using Engine.Components.Extenstions;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Effects;
using Quavetro.Game.Entities;
using Quavetro.Game.FlyingTexts;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Serialization;
using Actor = Quavetro.Game.Actors.Actor;
using Entity = Quavetro.Game.Rpgs.Entity;
using Variable = Quavetro.Game.Rpgs.Variable;

namespace Quavetro.Game.Fauna
{
    public class CreatureBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Created with the behaviour; Initialize binds it to this component and OnDestroy disposes
        /// it.
        /// </summary>
        public CreatureAnimator animator = new ();

        /// <summary>
        /// Shader set used by SetShaders: the dungeon and world shaders go on the skeleton, and the
        /// matching burn shader (the lit one in dungeons) goes to the fader. Both skeleton shaders
        /// must be assigned, or none are applied.
        /// </summary>
        [FieldName("Dungeon Shader")] [FormerlySerializedAs("dungeonShader")] [SerializeField] protected Shader mDungeonShader;
        [FieldName("World Shader")] [FormerlySerializedAs("worldShader")] [SerializeField] protected Shader mUpworldShader;
        [FieldName("Burn Shader")] [FormerlySerializedAs("burnShader")] [SerializeField] protected Shader mBurnShader;
        [FieldName("Burn Shader Lit")] [FormerlySerializedAs("burnShaderLit")] [SerializeField] protected Shader mBurnShaderLit;
        /// <summary>
        /// Status visuals that UpdateEffectsState plays or stops to match the creature's stun,
        /// bleed, poison and burning flags; any left unassigned is skipped.
        /// </summary>
        [FieldName("Hit Effect")] [SerializeField] protected EffectSource mHitEffect;
        [FieldName("Stun Effect")] [SerializeField] protected EffectSource mStunEffect;
        [FieldName("Bleed Effect")] [SerializeField] protected EffectSource mBleedEffect;
        [FieldName("Poison Effect")] [SerializeField] protected EffectSource mPoisonEffect;
        [FieldName("Burning Effect")] [SerializeField] protected EffectSource mBurningEffect;
        /// <summary>
        /// Text sources for damage numbers and for the localized name of a newly applied effect,
        /// both driven by OnGetHit.
        /// </summary>
        [FieldName("Hit Flying Text")] [SerializeField] protected FlyingTextSource mHitFlyingText;
        [FieldName("Effect Flying Text")] [SerializeField] protected FlyingTextSource mEffectFlyingText;

        protected CreatureTrigger mTrigger;
        protected HpOwner mHpOwner;
        protected CreatureAI mAi;
        protected CreatureMover mMover;
        protected CreatureHandler mHandler;
        protected SkeletonAnimation mSkeletonAnimation;
        /// <summary>
        /// The collision detector's object, switched active by UpdateComponentState; its layer is
        /// synced through the pawn.
        /// </summary>
        protected GameObject mBound;
        protected GameObject mTriggerObject;
        /// <summary>
        /// Whether animation is currently switched on. Only a change of this flag calls
        /// OnAnimationEnable or OnAnimationDisable, so the skeleton is not toggled every frame.
        /// </summary>
        protected bool mInActiveArea;
        protected BossBehaviour mBossBehaviour;
        protected Fader mFader;
        /// <summary>
        /// Last Actor that hit this creature, which receives the kill, experience, gold and
        /// achievements. It is null when the latest hitter was not an Actor.
        /// </summary>
        protected Actor mLastWhoHit;
        /// <summary>
        /// Seconds accumulated since the last pawn write in UpdatePawn.
        /// </summary>
        protected float mPawnTime;

        protected Creature mCreature;
        /// <summary>
        /// Backing flag for Hidden; the property must be used when the collider, HpOwner and
        /// renderer should follow it.
        /// </summary>
        protected bool mHidden = false;
        protected bool mVisible = false;
        protected bool mOutgoing = false;
        protected readonly SceneCamera mSceneCamera;
        protected readonly IGameSession mGameSession;
        protected readonly GameBalance mGameBalance;
        protected readonly SceneLoader SceneLoader;

        /// <summary>
        /// Services are fetched from DContainer when the component is constructed, before any Unity
        /// callback runs. UpdateAnimationState and DropLoot check the scene camera for null before
        /// using it.
        /// </summary>
        public CreatureBehaviour()
        {
            DContainer.TryResolve(out mSceneCamera);
            DContainer.TryResolve(out mGameSession);
            DContainer.TryResolve(out mGameBalance);
            DContainer.TryResolve(out SceneLoader);
        }

        public CreatureAI Ai => mAi;
        /// <summary>
        /// Null when there is no skeleton, so callers must check before using the Spine state.
        /// </summary>
        public Spine.AnimationState AnimationState => mSkeletonAnimation != null ? mSkeletonAnimation.state : null;
        public SkeletonAnimation SkeletonAnimation => mSkeletonAnimation;
        /// <summary>
        /// The skeleton is disabled during Initialize and is switched on only when the creature
        /// enters the camera's active area or, in multiplayer, when this client owns the scene.
        /// </summary>
        public bool SkeletonAnimationEnabled
        {
            get => SkeletonAnimation != null && SkeletonAnimation.enabled;
            set
            {
                if (SkeletonAnimation != null) SkeletonAnimation.enabled = value;
            }
        }

        public CreatureMover Mover => mMover;
        public Creature Creature => mCreature;
        public Troop Troop => mCreature != null ? mCreature.Parent : null;
        /// <summary>
        /// Troop and Data come from the creature and are null until a creature is bound.
        /// </summary>
        public Settings.Creature Data => mCreature != null ? mCreature.Data : null;
        public GameObject Bound => mBound;
        public CreatureTrigger Trigger => mTrigger;
        public GameObject TriggerObject => mTriggerObject;
        public Fader Fader => mFader;
        public HpOwner HpOwner => mHpOwner;

        /// <summary>
        /// With no creature bound, Dead and SilentDeath read true, Alive reads false and Hp reads
        /// 0, so an uninitialized or detached behaviour counts as dead; the Hp setter is then
        /// ignored.
        /// </summary>
        public bool Dead => mCreature == null || mCreature.Dead;
        public int Hp { get => mCreature != null ? mCreature.Hp : 0; set { if (mCreature != null) mCreature.Hp = value; } }
        public bool Alive => mCreature != null && mCreature.Alive;
        public bool SilentDeath => mCreature == null || mCreature.SilentDeath;

        /// <summary>
        /// The getter also requires the trigger object to be active and to carry a Collider2D; the
        /// setter writes only when the value differs.
        /// </summary>
        public bool TriggerColliderEnabled
        {
            get => mTriggerObject != null && mTriggerObject.GetComponent<Collider2D>() != null && mTriggerObject.activeSelf && mTriggerObject.GetComponent<Collider2D>().enabled;
            set
            {
                if (mTriggerObject != null && mTriggerObject.GetComponent<Collider2D>().enabled != value) mTriggerObject.GetComponent<Collider2D>().enabled = value;
            }
        }
        public bool RendererEnabled
        {
            get => GetComponent<Renderer>() != null && GetComponent<Renderer>().enabled;
            set
            {
                if (GetComponent<Renderer>() != null) GetComponent<Renderer>().enabled = value;
            }
        }
        /// <summary>
        /// Gates hit handling by enabling or disabling the HpOwner component, not a collider.
        /// </summary>
        public bool TriggerEnabled
        {
            get => mHpOwner != null && mHpOwner.enabled;
            set
            {
                if (mHpOwner != null) mHpOwner.enabled = value;
            }
        }

        /// <summary>
        /// Reads and writes the creature's data position, which is separate from the transform
        /// position; UpdatePawn and UpdateFromPawn move values between the two.
        /// </summary>
        public Vector2 Position { get => mCreature != null ? mCreature.Position : Vector2.zero; set { if (mCreature != null) mCreature.Position = value; } }
        /// <summary>
        /// These defaults apply only without a creature: an attack distance of 2 units and a speed
        /// of 100.
        /// </summary>
        public float AttackDistance => mCreature != null ? mCreature.AttackDistance : 2.0f;
        /// <summary>
        /// Hiding switches off the trigger collider, HpOwner and renderer together, and showing
        /// switches them back on; the AI and mover are left untouched.
        /// </summary>
        [HideInInspector] public bool Hidden
        {
            get => mHidden;
            set { mHidden = value; TriggerColliderEnabled = !mHidden; TriggerEnabled = !mHidden; RendererEnabled = !mHidden; }
        }

        public int WalkSpeed => mCreature != null ? mCreature.WalkSpeed : 100;
        public int RunSpeed => mCreature != null ? mCreature.RunSpeed : 100;
        public bool Dying => mCreature != null && mCreature.Dying;
        public bool Boss => mCreature != null && mCreature.Boss;
        public bool Visible => mVisible;
        public bool IsStunned => mCreature.IsStunned;
        public bool Outgoing { get => mOutgoing; set => mOutgoing = value; }
        public IGameSession GameSession => mGameSession;
        public GameBalance GameBalance => mGameBalance;
        public Actor LastWhoHit => mLastWhoHit;

        /// <summary>
        /// UpdateEffectsState stops running effects whenever the component is not active and
        /// enabled. Re-syncing here lets effects resume after reactivation.
        /// </summary>
        protected void OnEnable()
        {
            UpdateEffectsState();
        }

        protected void OnDisable()
        {
            UpdateEffectsState();
            animator.StopAudioPlayer();
        }

        /// <summary>
        /// Detaches from the creature and drops every status subscription, so the creature's events
        /// no longer reach a destroyed component. It then disposes the animator.
        /// </summary>
        protected void OnDestroy()
        {
            if (mCreature != null)
            {
                mCreature.SetBehaviour(null);
                mCreature.StunningStartEvent -= OnStunningStartEvent;
                mCreature.StunningStopEvent -= OnStunningStopEvent;
                mCreature.BleedStartEvent -= OnBleedStartEvent;
                mCreature.BleedStopEvent -= OnBleedStopEvent;
                mCreature.PoisonStartEvent -= OnPoisonStartEvent;
                mCreature.PoisonStopEvent -= OnPoisonStopEvent;
                mCreature.BurningStartEvent -= OnBurningStartEvent;
                mCreature.BurningStopEvent -= OnBurningStopEvent;
                mCreature = null;
            }

            animator?.Dispose();
        }

        /// <summary>
        /// In single player, animation follows the camera's active area. In multiplayer with an AI,
        /// ownership of the creature's floor decides each frame: non-owners keep camera-driven
        /// animation but stop the AI, and in dungeons they also turn physics off. The owner forces
        /// animation on once and runs the AI and physics.
        /// </summary>
        private void Update()
        {
            if (!GM.IsMultiplayer())
            {
                UpdateAnimationState();
            }
            else if (mAi != null)
            {
                // This is -1 outside a dungeon scene, so the physics toggles below apply only in
                // dungeons.
                int dungeon_floor = GetDungeonFloor();

                bool is_scene_owner = Kernel.Multiplayers.IsSceneOwner(dungeon_floor);
                if (!is_scene_owner)
                {
                    UpdateAnimationState();
                    mAi.StopAi();

                    if (dungeon_floor >= 0)
                    {
                        mAi.TogglePhysics(false);
                    }
                }
                else
                {
                    // The owner path never calls UpdateAnimationState, so once animation is
                    // enabled here it stays on while this client remains owner, regardless of
                    // camera range.
                    if (!mInActiveArea)
                    {
                        mInActiveArea = true;
                        OnAnimationEnable();
                    }

                    mAi.StartAi();

                    if (dungeon_floor >= 0)
                    {
                        mAi.TogglePhysics(true);
                    }
                }
            }
        }

        /// <summary>
        /// Must run before the behaviour is used: most properties and handlers depend on the
        /// creature and on the components found here.
        /// </summary>
        public virtual void Initialize(Creature theCreature)
        {
            mCreature = theCreature;
            if (mCreature != null)
            {
                // Registers this behaviour with the creature and commits its position before
                // subscribing to the status events; OnDestroy undoes each of these steps.
                mCreature.SetBehaviour(this);
                mCreature.CommitPosition();
                mCreature.StunningStartEvent += OnStunningStartEvent;
                mCreature.StunningStopEvent += OnStunningStopEvent;
                mCreature.BleedStartEvent += OnBleedStartEvent;
                mCreature.BleedStopEvent += OnBleedStopEvent;
                mCreature.PoisonStartEvent += OnPoisonStartEvent;
                mCreature.PoisonStopEvent += OnPoisonStopEvent;
                mCreature.BurningStartEvent += OnBurningStartEvent;
                mCreature.BurningStopEvent += OnBurningStopEvent;
            }

            // Casts down from one unit above the object on the Ground layer and places the object
            // 0.1 units above the hit point. For example, an object at y 3.0 over ground at y 1.0
            // moves to y 1.1. A correction larger than 5 units is logged with the object's name,
            // and with no ground below the position is kept.
            var raycast_hit = Physics2D.Raycast(transform.position + Vector3.up, -Vector2.up, float.MaxValue, LayerMask.GetMask("Ground"));
            if (raycast_hit.collider != null)
            {
                float delta = Mathf.Abs(transform.position.y - (raycast_hit.point + new Vector2(0.0f, 0.1f)).y);
                if (delta > 5.0f)
                {
                    Debug.Log($"{name} - {(delta)}");
                }

                transform.position = raycast_hit.point + new Vector2(0.0f, 0.1f);
            }

            // A fresh fader is added on each Initialize. OnFaderEnd destroys the game object when
            // a fade-out ends, which is how OnDeath finally removes the creature.
            mFader = gameObject.AddComponent<Fader>();
            if (mFader != null)
            {
                mFader.Initialize();
                mFader.EndEvent += OnFaderEnd;
            }

            mHandler = GetComponentInChildren<CreatureHandler>();
            if (mHandler != null)
            {
                mHandler.Initialize(this);
            }

            mHpOwner = GetComponent<HpOwner>();
            if (mHpOwner != null)
            {
                mHpOwner.Initilize(theCreature);
            }

            // The collision bound and trigger are searched only beneath the skeleton, so a
            // creature without a SkeletonAnimation has neither and keeps mBound and mTriggerObject
            // null.
            mSkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            if (mSkeletonAnimation != null)
            {
                CreatureCollisionDetector collision_detector = mSkeletonAnimation.GetComponentInChildren<CreatureCollisionDetector>();
                if (collision_detector != null)
                {
                    collision_detector.Initialize(this);
                    mBound = collision_detector.gameObject;
                }

                mTrigger = mSkeletonAnimation.GetComponentInChildren<CreatureTrigger>();
                if (mTrigger != null)
                {
                    mTrigger.Initialize(this);
                    // The trigger range is taken from AttackDistance at setup time; this class
                    // does not refresh it later.
                    mTrigger.SetActionRange(AttackDistance);
                    mTriggerObject = mTrigger.gameObject;
                }
            }

            // Animation starts off. mInActiveArea is still false, so UpdateAnimationState below,
            // or the multiplayer owner path in Update, switches it on only when appropriate.
            animator?.Initialize(this);
            SkeletonAnimationEnabled = false;

            // Reuses a CreatureMover already on the object or adds one. Mover changes push the new
            // position into the creature through OnMoverChanged.
            mMover = GetComponent<CreatureMover>() ?? gameObject.AddComponent<CreatureMover>();
            if (mMover != null)
            {
                mMover.ChangeEvent += OnMoverChanged;
            }

            mAi = GetComponent<CreatureAI>();
            if (mAi != null)
            {
                mAi.Initialize(this);
            }

            mBossBehaviour = GetComponent<BossBehaviour>();
            if (mBossBehaviour != null)
            {
                mBossBehaviour.Initialize(this);
            }

            // Shaders need the fader created above, and blood and effects need the creature and
            // animator bound. UpdateAnimationState may enable the skeleton straight away if the
            // creature spawns inside the camera's active area.
            SetShaders();
            RefreshBlood();
            UpdateAnimationState();
            UpdateEffectsState();

            // Decides whether the AI runs from the start. On a dungeon floor in single player, AI
            // and physics stay on only within two floors of the player: a player on floor 3 and a
            // troop on floor 5 gives 2, so the AI is active, while floor 6 gives 3, so it is
            // parked with physics off. In multiplayer, ownership of the floor decides instead.
            // Outside dungeons the AI starts for single player or the owner, and physics is left
            // as it is.
            if (mAi != null)
            {
                if (Troop.DungeonFloor >= 0)
                {
                    bool in_active_dungeon_zone = GM.IsMultiplayer() ? Kernel.Multiplayers.IsSceneOwner(GetDungeonFloor()) : Mathf.Abs(GetPlayerDungeonFloor() - Troop.DungeonFloor) <= 2;
                    if (in_active_dungeon_zone)
                    {
                        mAi.StartAi();
                        mAi.TogglePhysics(true);
                    }
                    else
                    {
                        mAi.StopAi();
                        mAi.TogglePhysics(false);
                    }
                }
                else if (!GM.IsMultiplayer() || Kernel.Multiplayers.IsSceneOwner(GetDungeonFloor()))
                {
                    mAi.StartAi();
                }

                // Runs once whether or not the AI was started.
                mAi.UpdateAction();
            }
        }

        /// <summary>
        /// Every status start or stop re-syncs all four effects against the creature's current
        /// flags.
        /// </summary>
        private void OnStunningStartEvent(Entity theEntity)
        {
            UpdateEffectsState();
        }
        private void OnStunningStopEvent(Entity theEntity)
        {
            UpdateEffectsState();
        }

        private void OnBleedStartEvent(Entity theEntity)
        {
            UpdateEffectsState();
        }
        private void OnBleedStopEvent(Entity theentity)
        {
            UpdateEffectsState();
        }

        private void OnPoisonStartEvent(Entity theEntity)
        {
            UpdateEffectsState();
        }
        private void OnPoisonStopEvent(Entity theEntity)
        {
            UpdateEffectsState();
        }

        private void OnBurningStartEvent(Entity theEntity)
        {
            UpdateEffectsState();
        }
        private void OnBurningStopEvent(Entity theEntity)
        {
            UpdateEffectsState();
        }

        /// <summary>
        /// Visual teardown comes first: the fade-out ends in OnFaderEnd destroying the object, and
        /// the AI and audio are stopped before the colliders, bound and HpOwner are updated from
        /// Dead. Rewards follow only when the death is not silent, an Actor landed the last hit and
        /// statistics exist. A boss hands its loot to its BossBehaviour instead of DropLoot.
        /// </summary>
        public virtual void OnDeath()
        {
            if (mBossBehaviour != null)
            {
                mBossBehaviour.OnDeath();
            }

            if (mFader != null)
            {
                mFader.StartFadeOut();
            }

            if (mAi != null)
            {
                mAi.OnDeath();
                mAi.StopAi();
            }
            animator.StopAudioPlayer();

            UpdateComponentState();

            if (mCreature.SilentDeath == false && mLastWhoHit != null && mGameSession.Statistics != null)
            {
                mGameSession.Statistics.AddKill(mCreature.CreatureType, mLastWhoHit.Id);
                AddExperience();
                AddKillStatistics();
                if (mBossBehaviour != null)
                {
                    mBossBehaviour.DropLoot();
                }
                else
                {
                    DropLoot();
                }
            }
        }

        /// <summary>
        /// Credits the last hitter with the creature's gold plus a bonus percentage, using integer
        /// maths; with bonus at 0, a gold value of 40 credits exactly 40. Loot items are dropped at
        /// the object's position only when a scene camera was resolved and a creature is bound.
        /// </summary>
        public virtual void DropLoot()
        {
            if (Data == null) return;

            if (mLastWhoHit != null)
            {
                int bonus = 0;
                int gold = Data.Gold.GetValue();
                mLastWhoHit.Money += (gold + gold * bonus / 100);
            }

            if (mSceneCamera != null && mCreature != null)
            {
                mGameSession.Loots.Drop(mCreature.Level, mCreature.Location, Data.LootItems, transform.position, 0, 9);
            }
        }

        /// <summary>
        /// A boss killed in a dungeon grants one achievement and skips the per-type table.
        /// Otherwise Bizon, Spider and Bear each grant one, Skeleton grants two and other types
        /// grant none, all credited to mLastWhoHit.
        /// </summary>
        protected void AddKillStatistics()
        {
            if (mCreature == null) return;

            if (mCreature.Boss && Locations.IsDungeon(mCreature.Location))
            {
                mGameSession.Statistics.AddAchievment(mLastWhoHit, AchievmentType.ID_6006);
            }
            else
            {
                switch (mCreature.CreatureType)
                {
                    case CreatureType.Bizon:
                        mGameSession.Statistics.AddAchievment(mLastWhoHit, AchievmentType.ID_6003);
                        break;
                    case CreatureType.Spider:
                        mGameSession.Statistics.AddAchievment(mLastWhoHit, AchievmentType.ID_6007);
                        break;
                    case CreatureType.Skeleton:
                        mGameSession.Statistics.AddAchievment(mLastWhoHit, AchievmentType.ID_6014);
                        mGameSession.Statistics.AddAchievment(mLastWhoHit, AchievmentType.ID_6025);
                        break;
                    case CreatureType.Bear:
                        mGameSession.Statistics.AddAchievment(mLastWhoHit, AchievmentType.ID_6024);
                        break;
                }
            }
        }

        /// <summary>
        /// Blood is refreshed only for HP changes, but any variable change while HP is 0 or below
        /// stops the AI's current action if the AI allows it.
        /// </summary>
        public void OnVariableChanged(VariableMap theVariables, Variable theVariable)
        {
            VariableType type = theVariable.Type;
            if (type == VariableType.Hp)
            {
                RefreshBlood();
            }

            if (Hp <= 0 && mAi != null && mAi.CanStopAction())
            {
                mAi.StopAction();
            }
        }

        /// <summary>
        /// The skeleton is enabled before the animation is restored; on disable, the animation is
        /// reset before the skeleton is switched off.
        /// </summary>
        private void OnAnimationEnable()
        {
            SkeletonAnimationEnabled = true;
            animator?.RestoreAnimation();
        }

        private void OnAnimationDisable()
        {
            animator?.ResetAnimation();
            SkeletonAnimationEnabled = false;
        }

        /// <summary>
        /// These flags are set from outside and only reported back through Visible.
        /// </summary>
        public void OnMobBecameVisible() { mVisible = true; }
        public void OnMobBecameInvisible() { mVisible = false; }
        /// <summary>
        /// Keeps the creature's data position in step whenever the mover reports a change.
        /// </summary>
        private void OnMoverChanged(CreatureMover theMover)
        {
            if (mCreature != null) mCreature.UpdatePosition();
        }

        /// <summary>
        /// Does nothing without a scene camera. The state changes only on crossing the area's edge,
        /// so the animation is restored or reset once per crossing rather than every frame.
        /// </summary>
        private void UpdateAnimationState()
        {
            if (mSceneCamera == null) return;

            if (!mInActiveArea && mSceneCamera.InActiveArea(transform.position))
            {
                mInActiveArea = true;
                OnAnimationEnable();
            }
            else if (mInActiveArea && !mSceneCamera.InActiveArea(transform.position))
            {
                mInActiveArea = false;
                OnAnimationDisable();
            }
        }

        /// <summary>
        /// Shows damage above 0 as flying text, yellow for criticals and white otherwise. It then
        /// records the hitter, lets a running AI react, nudges the creature, plays the hit effect
        /// and announces any effect the hit applied.
        /// </summary>
        public void OnGetHit(IHit theHit)
        {
            if (theHit.Damage > 0 && mHitFlyingText != null)
            {
                mHitFlyingText.FlyText(theHit.Damage.ToString(), theHit.IsCritical ? Color.yellow : Color.white);
            }

            // Set on every hit, so a hit from a non-Actor entity clears the previous hitter; if
            // that was the final hit, the kill goes unrewarded.
            mLastWhoHit = theHit.Entity as Actor;

            if (mAi != null && mAi.IsRun)
            {
                mAi.OnGetHit(theHit);
            }

            // Pushes the creature 0.1 units away from an attacker closer than AttackDistance minus
            // 0.2. With AttackDistance 2 the threshold is 1.8: an attacker at x 5 and a creature
            // at x 4 are 1 apart, so the creature moves to x 3.9.
            if (mCreature != null && theHit.Entity != null)
            {
                if (Mathf.Abs(theHit.Entity.Position.x - mCreature.Position.x) < AttackDistance - 0.2f)
                {
                    if (theHit.Entity.Position.x > mCreature.Position.x)
                    {
                        mCreature.Position -= new Vector2(0.1f, 0.0f);
                    }
                    else
                    {
                        mCreature.Position += new Vector2(0.1f, 0.0f);
                    }
                }
            }

            // The random angle comes from the band around 180 degrees when the attacker is to the
            // right, and from the band around 0 degrees otherwise.
            if (mHitEffect != null && theHit.Entity != null && mCreature != null)
            {
                mHitEffect.Play(theHit.Entity.Position.x > mCreature.Position.x ? UnityEngine.Random.Range(135.0f, 225.0f) : UnityEngine.Random.Range(-45.0f, 45.0f));
            }

            // Only the four listed effect types have a localized name; any other type passes an
            // empty id to the text source.
            if (theHit.IsEffectAdded && theHit.EffectType != EffectType.Unknown && mEffectFlyingText != null)
            {
                string eff_name = string.Empty;
                switch (theHit.EffectType)
                {
                    case EffectType.Bleed: eff_name = Kernel.Config.Localization.BleedEffect; break;
                    case EffectType.Burning: eff_name = Kernel.Config.Localization.BurningEffect; break;
                    case EffectType.Poison: eff_name = Kernel.Config.Localization.PoisonEffect; break;
                    case EffectType.Stunning: eff_name = Kernel.Config.Localization.StunnedEffect; break;
                }

                mEffectFlyingText.FlyTextId(eff_name, Color.white);
            }
        }

        /// <summary>
        /// Destroys the creature's object after any fade-out, including those started by OnDeath
        /// and DiePassive; fade-ins are ignored.
        /// </summary>
        private void OnFaderEnd(Fader theFader)
        {
            if (theFader.Mode == FaderMode.FadeOut)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Gives the creature's experience, in its configured skill type, to the last hitter;
        /// nothing happens without a hitter or creature data.
        /// </summary>
        protected void AddExperience()
        {
            if (mLastWhoHit != null && Data != null)
            {
                mLastWhoHit.Experience.AddSkillExperience(Data.ExpType, Data.Exp.GetValue());
            }
        }

        /// <summary>
        /// Both skeleton shaders must be assigned, or a message is logged and the skeleton keeps
        /// its current material. In a dungeon the skeleton also moves to a local z of 4.5 and the
        /// fader uses the lit burn shader; elsewhere the fader uses the unlit one.
        /// </summary>
        protected void SetShaders()
        {
            if (mSkeletonAnimation != null)
            {
                if (mDungeonShader != null && mUpworldShader != null)
                {
                    if (Locations.IsDungeon(SceneLoader.location))
                    {
                        if (mFader != null)
                        {
                            mFader.AnimationShader = mBurnShaderLit;
                        }

                        mSkeletonAnimation.SetCustomShader(0, mDungeonShader);
                        mSkeletonAnimation.transform.localPosition = new Vector3(0, 0, 4.5f);
                    }
                    else
                    {
                        if (mFader != null)
                        {
                            mFader.AnimationShader = mBurnShader;
                        }

                        mSkeletonAnimation.SetCustomShader(0, mUpworldShader);
                    }
                }
                else
                {
                    string debug_msg_header = $"{DLog.enemy}Enemy Behaviour({name}):";
                    Debug.Log($"{debug_msg_header}Shaders == NULL!");
                }
            }
        }

        /// <summary>
        /// Each of the four effects follows the same rule. While the component is active and
        /// enabled, the effect plays when the creature has the status and stops when it does not;
        /// while inactive, a running effect is stopped. A missing effect or creature skips that
        /// block, and Play is always given 0.
        /// </summary>
        public void UpdateEffectsState()
        {
            if (mStunEffect != null && mCreature != null)
            {
                if (isActiveAndEnabled && mStunEffect.IsRun != mCreature.IsStunned)
                {
                    if (mCreature.IsStunned && mStunEffect.IsRun == false)
                    {
                        mStunEffect.Play(0.0f);
                    }
                    else if (mCreature.IsStunned == false && mStunEffect.IsRun)
                    {
                        mStunEffect.Stop();
                    }
                }
                if (isActiveAndEnabled == false && mStunEffect.IsRun)
                {
                    mStunEffect.Stop();
                }
            }

            if (mBleedEffect != null && mCreature != null)
            {
                if (isActiveAndEnabled && mBleedEffect.IsRun != mCreature.IsBleeding)
                {
                    if (mCreature.IsBleeding && !mBleedEffect.IsRun)
                    {
                        mBleedEffect.Play(0.0f);
                    }
                    else if (mCreature.IsBleeding == false && mBleedEffect.IsRun)
                    {
                        mBleedEffect.Stop();
                    }
                }
                else if (isActiveAndEnabled == false && mBleedEffect.IsRun)
                {
                    mBleedEffect.Stop();
                }
            }

            if (mPoisonEffect != null && mCreature != null)
            {
                if (isActiveAndEnabled && mPoisonEffect.IsRun != mCreature.IsPoisoned)
                {
                    if (mCreature.IsPoisoned && !mPoisonEffect.IsRun && isActiveAndEnabled)
                    {
                        mPoisonEffect.Play(0.0f);
                    }
                    else if (mCreature.IsPoisoned == false && mPoisonEffect.IsRun)
                    {
                        mPoisonEffect.Stop();
                    }
                }
                else if (isActiveAndEnabled == false && mPoisonEffect.IsRun)
                {
                    mPoisonEffect.Stop();
                }
            }

            if (mBurningEffect != null && mCreature != null)
            {
                if (isActiveAndEnabled && mBurningEffect.IsRun != mCreature.IsBurning)
                {
                    if (mCreature.IsBurning && !mBurningEffect.IsRun && isActiveAndEnabled)
                    {
                        mBurningEffect.Play(0.0f);
                    }
                    else if (mCreature.IsBurning == false && mBurningEffect.IsRun)
                    {
                        mBurningEffect.Stop();
                    }
                }
                else if (isActiveAndEnabled == false && mBurningEffect.IsRun)
                {
                    mBurningEffect.Stop();
                }
            }
        }

        /// <summary>
        /// Blood grows as HP falls: with an HpRatio of 0.25 the animator receives 0.75, and at full
        /// HP it receives 0.
        /// </summary>
        public void RefreshBlood()
        {
            if (mCreature != null && mCreature.Data != null)
            {
                animator.SetBlood(1.0f - mCreature.HpRatio);
            }
        }

        /// <summary>
        /// Fails for a missing target or one without a living HpOwner. Otherwise it faces the
        /// target, hits its entity, and steps 0.1 units away when the target's x is within
        /// AttackDistance minus 0.2 of the creature's data position, as OnGetHit does.
        /// </summary>
        public bool AttackTarget(GameObject theTarget)
        {
            if (theTarget == null) return false;

            HpOwner hp_provider = theTarget.GetComponent<HpOwner>();
            if (hp_provider == null || hp_provider.Alive == false) return false;

            LookAtTarget(theTarget);
            Creature.Hit(hp_provider.Entity);

            if (Mathf.Abs(hp_provider.transform.position.x - Position.x) < AttackDistance - 0.2f)
            {
                if (hp_provider.transform.position.x > Position.x)
                {
                    Position -= new Vector2(0.1f, 0.0f);
                }
                else
                {
                    Position += new Vector2(0.1f, 0.0f);
                }
            }


            return true;
        }

        /// <summary>
        /// Flips the mover to face left when the target is left of this object; returns false when
        /// there is no mover.
        /// </summary>
        public bool LookAtTarget(GameObject theTarget)
        {
            if (theTarget == null || (theTarget.transform == null || mMover == null)) return false;

            mMover.Flip(theTarget.transform.position.x < transform.position.x);

            return true;
        }

        /// <summary>
        /// Dead is true without a creature, so past the first check the creature is always bound.
        /// The object is destroyed at once, with no fade-out, AI shutdown or rewards.
        /// </summary>
        public bool SilentDie()
        {
            if (Dead) return false;

            if (mCreature != null)
            {
                mCreature.SilentDie();
                Destroy(gameObject);
            }

            return true;
        }

        /// <summary>
        /// Unlike OnDeath, the creature itself is told to die only when the fade-out finishes,
        /// through a handler added on each call. OnFaderEnd, subscribed in Initialize, also
        /// destroys the object on that same fade-out. The AI is notified only if it is running, and
        /// no rewards are given.
        /// </summary>
        public bool DiePassive()
        {
            if (Dead) return false;

            if (mFader != null)
            {
                mFader.EndEvent += (Fader theFader) =>
                {
                    if (mCreature != null && theFader.Mode == FaderMode.FadeOut)
                    {
                        mCreature.Die();
                    }
                };
                mFader.StartFadeOut();
            }

            if (mAi != null && mAi.IsRun)
            {
                mAi.OnDeath();
            }
            animator.StopAudioPlayer();

            UpdateComponentState();

            return true;
        }

        /// <summary>
        /// Enables the trigger collider, the bound and the HpOwner while the creature is not dead,
        /// and disables them once Dead is true. The collider and bound are touched only when their
        /// state differs.
        /// </summary>
        public void UpdateComponentState()
        {
            bool enabled = !Dead;

            if (mTriggerObject != null)
            {
                if (mTriggerObject.GetComponent<Collider2D>() && mTriggerObject.GetComponent<Collider2D>().enabled != enabled)
                {
                    mTriggerObject.GetComponent<Collider2D>().enabled = enabled;
                }
            }

            if (mBound != null && mBound.gameObject.activeSelf != enabled)
            {
                mBound.gameObject.SetActive(enabled);
            }

            if (mHpOwner != null)
            {
                mHpOwner.enabled = !Dead;
            }
        }

        /// <summary>
        /// Returns -1 outside a dungeon scene or without a creature, otherwise the creature's
        /// floor; callers treat -1 as not in a dungeon.
        /// </summary>
        public int GetDungeonFloor()
        {
            return !Locations.IsDungeon(Kernel.SceneLoader.location) || mCreature == null ? -1 : mCreature.DungeonFloor;
        }

        /// <summary>
        /// Returns -1 when the session has no player.
        /// </summary>
        public int GetPlayerDungeonFloor()
        {
            Player owner = mGameSession.Actors.Player;
            return owner?.Floor ?? -1;
        }

        /// <summary>
        /// Writes the local object's state into the creature when more than one second has
        /// accumulated, or at once when forced. It copies position, mover speed, facing and target,
        /// animation id and loop, bound layer, mover animation index and the hidden flag, then
        /// resets the timer.
        /// </summary>
        public void UpdatePawn(bool force_update = false)
        {
            mPawnTime += Time.deltaTime;
            if (mPawnTime > 1.0f || force_update)
            {
                mPawnTime = 0.0f;
                if (mCreature != null)
                {
                    mCreature.Position = transform.position;

                    if (Mover != null)
                    {
                        mCreature.MoverSpeed = Mover.Speed;
                        mCreature.FacingLeft = Mover.IsFacingLeft;
                        if (Mover.IsRun)
                        {
                            mCreature.MoverTargetPosition = Mover.Target;
                        }
                        else
                        {
                            // When the mover is idle, the target is the current x, so whatever
                            // reads the pawn holds still.
                            mCreature.MoverTargetPosition = mCreature.Position.x;
                        }
                    }

                    if (animator != null)
                    {
                        // Animation names are mapped to ids through the balance table;
                        // UpdateFromPawn maps them back to names.
                        mCreature.AnimationId = GameBalance.CreatureAnimations.GetAnimationId(animator.GetCurrentAnimationName());
                        mCreature.AnimationLoop = animator.GetCurrentAnimationLoop();
                    }

                    if (Bound != null)
                    {
                        mCreature.BoundLayer = Bound.layer;
                    }

                    if (mAi != null)
                    {
                        mCreature.MoverAnimationIndex = mAi.MoverAnimationIndex;
                    }

                    mCreature.Hidden = mHidden;
                }
            }
        }

        /// <summary>
        /// Applies pawn state written by UpdatePawn: hidden flag, animation, mover animation index,
        /// position, mover target and bound layer.
        /// </summary>
        public void UpdateFromPawn()
        {
            if (mCreature != null)
            {
                if (mHidden != mCreature.Hidden)
                {
                    // Goes through the Hidden property so the collider, HpOwner and renderer
                    // follow.
                    Hidden = mCreature.Hidden;
                }

                if (animator != null)
                {
                    string animation_name = Kernel.GameBalance.CreatureAnimations.GetAnimationName(mCreature.AnimationId);
                    bool animation_loop = mCreature.AnimationLoop;
                    if (animation_name != null)
                    {
                        string current_animation_name = animator.GetCurrentAnimationName();
                        // Because && binds tighter than ||, any animation other than the die
                        // animation and disappear is always passed on. Those two are passed only
                        // when not already current: a pawn reporting the die animation while it is
                        // playing is skipped.
                        if (animation_name != animator.dieAnimation && animation_name != "disappear" || animation_name != current_animation_name)
                        {
                            animator.CheckAndSetAnimation(animation_name, animation_loop);
                        }
                    }
                }

                if (mAi != null)
                {
                    mAi.MoverAnimationIndex = mCreature.MoverAnimationIndex;
                }

                if (Mover != null)
                {
                    // Snaps the transform only when it has drifted more than 1 unit on either
                    // axis, leaving smaller gaps to the mover. At a local x of 10, a pawn x of
                    // 11.5 snaps while 10.6 does not; z is kept.
                    if (Mathf.Abs(transform.position.y - mCreature.Position.y) > 1.0f || Mathf.Abs(transform.position.x - mCreature.Position.x) > 1.0f)
                    {
                        Vector3 position = transform.position;
                        position.x = mCreature.Position.x;
                        position.y = mCreature.Position.y;
                        transform.position = position;
                    }

                    // Movement is driven only while the creature is visible and not playing the
                    // die animation.
                    if (animator != null && mHidden == false)
                    {
                        string current_animation_name = animator.GetCurrentAnimationName();
                        if (current_animation_name != animator.dieAnimation)
                        {
                            Mover.MoveUpdate(mCreature.MoverTargetPosition, 0.0f);
                            Mover.Speed = mCreature.MoverSpeed;
                            Mover.IsFacingLeft = mCreature.FacingLeft;
                        }
                    }
                }

                if (Bound != null)
                {
                    Bound.layer = mCreature.BoundLayer;
                }
            }
        }
    }
}
