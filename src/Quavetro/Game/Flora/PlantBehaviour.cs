/*
 * Shows a Plant in the scene by rebuilding a per-level prefab child each time the plant's level or
 * state changes, and defines three ways of harvesting it. Initialize links the plant and this
 * behaviour to each other, subscribes to the plant's events, sets up HpOwner and calls
 * ChangeLevelView. ChangeLevelView fades out the old level object, instantiates the new prefab,
 * wires its animation, trigger, fader and hit effect, then calls the virtual OnLevelChanged hook.
 * PlantCollecting harvests a level-2 plant and lowers its level so it regrows, PlantCutting shakes
 * on hits and falls at zero Hp, and PlantPicking gives loot and removes the plant. In multiplayer,
 * actions are sent as MultiplayerEvent calls instead of being applied locally.
 */
using Engine.Attributes;
using System.Collections;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Effects;
using Quavetro.Game.Base;
using Quavetro.Game.Actors;
using Quavetro.Game.Session;
using Quavetro.Game.Players;
using UnityEngine;
using Spine.Unity;
using Engine;

namespace Quavetro.Game.Flora
{
	public class PlantBehaviour : MonoBehaviour
	{
		#region Fields
        [FieldName("Hit Effect"), SerializeField]
        protected EffectSource mHitEffect;
		protected GameObject mLevelObject;
		protected PlantTrigger mTrigger;
		protected SkeletonAnimation mAnimation;
		protected Fader mFader;
		protected Plant mPlant;
		protected bool mIsDead;
		protected Actor mLastWhoHit;
		protected HpOwner mHpOwner;
		protected readonly IGameSession mGameSession;
		#endregion


		#region Properties
        public bool IsVisible
        {
            get
            {
				bool value = false;

				// False when there is no animation or renderer; otherwise Unity's isVisible, which
				// is true while any camera renders it.
				if (mAnimation != null && mAnimation.GetComponent<Renderer>() != null)
                	value = mAnimation.GetComponent<Renderer>().isVisible;

                return value;
            }
        }
		public Plant Plant
		{
			get
			{
				return mPlant;
			}
		}
		public bool Dead
		{
			get
			{
				return mPlant.Dead;
			}
		}
		public bool FadeRunning
		{
			get
			{
				return mFader != null && mFader.Running;
			}
		}
		public HpOwner HpOwner
		{
			get
			{
				return mHpOwner;
			}
		}
		public PlantTrigger Trigger
		{
			get
			{
				return mTrigger;
			}
		}
		public SkeletonAnimation Animation
		{
			get
			{
				return mAnimation;
			}
		}
		public IGameSession GameSession
		{
			get
			{
				return mGameSession;
			}
		}
		#endregion


		#region Methods
		public PlantBehaviour()
		{ 
			// Resolved at construction, so it can stay null; GetLoot returns early in that case.
			DContainer.TryResolve(out mGameSession);
		}
		private void OnDestroy()
		{ 
			// Unsubscribes and clears the plant's back-reference so the plant stops calling into a
			// destroyed behaviour.
			if(mPlant != null)
			{
				mPlant.LevelChanged -= OnPlantLevelChanged;
				mPlant.StateChanged -= OnPlantStateChanged;
				mPlant.Behaviour	= null;
			}

			mPlant = null;
			mAnimation = null;
		}
		public virtual bool Collect()
		{
			return false;
		}
		public virtual void CollectRaw()
		{
		}
		protected virtual void OnLevelChanged()
		{ 
		}
		public virtual void ChangeLevelView()
		{ 
			// At this point mFader still belongs to the old level object. It fades out only while
			// this component is active, otherwise it is destroyed at once. The object is passed as
			// fader data so OnFadeOutEnd can destroy it.
			if(mFader != null)
			{
				if(isActiveAndEnabled)
					StartFadeOut(OnFadeOutEnd, mLevelObject);
				else
					Destroy(mLevelObject);
			}

			// Cleared before loading, so a missing prefab leaves no level object or trigger, and
			// OnLevelChanged is skipped by the early return.
			mLevelObject	= null;
			mTrigger		= null;

			var aPrefab = mPlant.GetPrefab();
			if(aPrefab == null)
			{
				Debug.LogWarningFormat("Prefab for plant {0} with level {1} not found", mPlant.DataId, mPlant.Level);
				return;
			}

			mLevelObject	= Instantiate(aPrefab);
	        if(mLevelObject != null)
	        {
				// The root copies the prefab's tag so tag checks on the root match the current
				// level.
				gameObject.tag = mLevelObject.tag;

                mLevelObject.transform.parent = transform;
                mLevelObject.transform.localPosition = Vector3.zero;
                mLevelObject.name = "obj";
                mLevelObject.layer = 9;
                mLevelObject.SetActive(true);

				mAnimation = mLevelObject.GetComponentInChildren<SkeletonAnimation>(true);
				// Reuses a trigger the prefab already has, otherwise adds one.
				mTrigger = mLevelObject.GetComponent<PlantTrigger>()
							??
							mLevelObject.AddComponent<PlantTrigger>();
				// Each level object gets its own Fader, so the old fader can finish its fade-out
				// while the new one fades in.
				mFader			= mLevelObject.AddComponent<Fader>();
				mHitEffect		= mLevelObject.GetComponentInChildren<EffectSource>();

				mTrigger.Initialize(this);

				if(isActiveAndEnabled)
					StartFadeIn();
	        }

			OnLevelChanged();
		}
		public virtual void OnGetHit(IHit theHit)
		{
			// Remembered for PlantCutting, which credits this actor with experience and loot when
			// the plant falls.
			mLastWhoHit = theHit.Entity as Actor;
		}
		public virtual void OnDeath()
		{
			// Disables the collider, hides the root at once, and destroys it one second later.
			if(mLevelObject != null)
				mLevelObject.GetComponent<Collider2D>().enabled = false;

			gameObject.SetActive(false);
			Destroy(this.gameObject, 1f);
		}
		public virtual void OnVariableChanged(VariableMap theVariables, Variable theVariable)
		{ 
		}
		/// <summary>
		/// Order matters: the plant must be bound before HpOwner is initialised with it and before
		/// ChangeLevelView reads its prefab.
		/// </summary>
		public void Initialize(Plant thePlant)
		{
			mPlant = thePlant;
			if(mPlant != null)
			{
				mPlant.Behaviour = this;
				mPlant.LevelChanged += OnPlantLevelChanged;
				mPlant.StateChanged += OnPlantStateChanged;
			}

			mHpOwner = GetComponentInChildren<HpOwner>();
			if(mHpOwner != null)
				mHpOwner.Initilize(mPlant, null);

			ChangeLevelView();
		}

		/// <summary>
		/// Level and state changes both rebuild the whole view.
		/// </summary>
		private void OnPlantLevelChanged(Plant thePlant)
		{
			ChangeLevelView();
		}

		private void OnPlantStateChanged(Plant theplant)
		{
			ChangeLevelView();
		}
		/// <summary>
		/// Fills a pooled item set from the plant's loot and hands it to the local player's
		/// AddOrDrop. The set is returned to the pool straight after.
		/// </summary>
		public void GetLoot()
		{
			if(mGameSession == null)
				return;

			var aPosition = transform.position;
			var aLoot = mPlant.GetLoot();
			var aSet = Items.ItemSetPool.Singleton.Allocate();

			aSet.Fill(aLoot);
			mGameSession.Actors.Player.Behaviour.AddOrDrop(aSet);
			Items.ItemSetPool.Singleton.Free(aSet);
		}
		/// <summary>
		/// Every subclass grants Woodcutter skill experience, using the plant's GetExp.
		/// </summary>
		protected void AddExperience()
		{
			var aPlayer = mGameSession.Actors.Player;

			if(mPlant != null && aPlayer != null)
				aPlayer.Experience.AddSkillExperience(SkillType.Woodcutter, mPlant.GetExp());
		}
		/// <summary>
		/// Returns the name of the animation on track 0, or an empty string when there is no
		/// animation or the track is empty.
		/// </summary>
		protected string GetCurrentAnimation()
		{
			if(mAnimation == null)
				return string.Empty;

			var aAnimation = mAnimation.state.GetCurrent(0);
			if(aAnimation == null)
				return string.Empty;
			
			return aAnimation.Animation.Name;
		}
		/// <summary>
		/// The handler is added to EndEvent rather than replacing it, so it must unsubscribe
		/// itself, as OnFadeOutEnd does, or it runs again on later fades.
		/// </summary>
		public void StartFadeIn(Fader.EventHandler theEndAction = null, object theData = null)
		{
			if(mFader == null)
				return;

			mFader.EndEvent += theEndAction;
			mFader.Data = theData;
			mFader.StartFadeIn();
		}
		public void StartFadeOut(Fader.EventHandler theEndAction = null, object theData = null)
		{
			if(mFader == null)
				return;

			mFader.EndEvent += theEndAction;
			mFader.Data = theData;
			mFader.StartFadeOut();
		}
		protected void OnFadeOutEnd(Fader theFader)
		{
			theFader.EndEvent -= OnFadeOutEnd;
			var aLevelObject = theFader.Data as GameObject;
			
			if(aLevelObject != null)
				Destroy(aLevelObject);
		}
		#endregion
	}

	#region
	public class PlantCollecting : PlantBehaviour
	{
		#region Constructor
		public PlantCollecting() : base()
		{
		}
		#endregion


		#region Methods
		/// <summary>
		/// The action range is zero. Only level 2 shows the "Use" cursor. Other levels clear the
		/// cursor and the trigger's PostAction.
		/// </summary>
		protected override void OnLevelChanged()
		{ 
			base.OnLevelChanged();

			if(mTrigger == null)
				return;

			mTrigger.SetActionRange(0f);
			if(mPlant != null && mPlant.Level == 2)
				mTrigger.SetCursor("Use");
			else
			{
				mTrigger.SetCursor(string.Empty);
				mTrigger.PostAction = null;
			}
		}
		/// <summary>
		/// Accepts only level-2 plants and returns true once the request is sent or applied. In
		/// multiplayer it sends TryCollect instead of collecting.
		/// </summary>
		public override bool Collect()
		{
			if(mPlant == null || mPlant.Level != 2)
				return false;

			if(GM.IsMultiplayer())
				mPlant.MultiplayerEvent(PlantEvent.TryCollect);
			else
				CollectRaw();

			return true;
		}
		/// <summary>
		/// Gives loot and experience, and adds an achievement when the level prefab name contains
		/// "Grave". Offline, the level drops by one but not below 1 (for example 2 to 1), then Hp
		/// is restored and growth restarts.
		/// </summary>
		public override void CollectRaw()
		{
			var aPlayer = mGameSession.Actors.Player;
			if(aPlayer == null || mPlant == null)
				return;

			GetLoot();
			AddExperience();
			
			if(mPlant != null)
			{
				var aLevelData = mPlant.LevelData;
				if(aLevelData != null && aLevelData.NormalPrefabName.IndexOf("Grave") > -1)
				    mGameSession.Statistics.AddAchievment(aPlayer, Settings.AchievmentType.ID_6018, 1);

				if(mGameSession.IsMultiplayer)
					mPlant.MultiplayerEvent(PlantEvent.Collect);
				else
				{
					if(mPlant.Level > 1)
						mPlant.Level -= 1;
					mPlant.RestoreHp();
					mPlant.StartGrow();
				}
			}
		}
		#endregion
	}

	public class PlantCutting : PlantBehaviour
	{
		#region Fields
		protected bool mFalling;
		private const string sStandAnimationName = "stand";
		private const float sWaitDeathDuration = 10f;
		#endregion

		#region Constructor
		public PlantCutting() : base()
		{
		}
		#endregion


		#region Methods
		/// <summary>
		/// Starts the looping stand animation only when track 0 is empty and the tree is alive and
		/// not falling, so shake and fall are never overridden.
		/// </summary>
		protected void OnBecameVisible()
		{
            var aAnimation = GetCurrentAnimation();

            if(mAnimation != null && !mFalling && !Dead && string.IsNullOrEmpty(aAnimation))
                mAnimation.state.SetAnimation(0, sStandAnimationName, true);
		}
		/// <summary>
		/// Stops only the idle stand loop when off screen; shake and fall keep playing.
		/// </summary>
		protected void OnBecameInvisible() 
		{ 
            var aAnimation = GetCurrentAnimation();
			if(mAnimation != null && aAnimation == sStandAnimationName)
				mAnimation.state.ClearTracks();
		}
		/// <summary>
		/// Cutting needs the actor within 2 units. The 0.3 default mix blends changes between
		/// stand, shaking and fall.
		/// </summary>
		protected override void OnLevelChanged()
		{ 
			base.OnLevelChanged();

			if(mTrigger != null)
				mTrigger.SetActionRange(2f);

            if (mAnimation != null)
            { 
                mAnimation.skeletonDataAsset.defaultMix = 0.3f;
            }
		}
		public override bool Collect()
		{
			return false;
		}
		/// <summary>
		/// While Hp is above zero, a single player shakes the tree locally. The scene owner shakes
		/// it and broadcasts Shake only if the shake started, and other clients send TryShake.
		/// </summary>
		public override void OnGetHit(IHit theHit)
		{
			base.OnGetHit(theHit);

			if(mPlant != null && mPlant.Hp > 0)
			{
				if(!mGameSession.IsMultiplayer)
					StartShake();
				
				if(mGameSession.Multiplayer.IsSceneOwner())
				{
					if(StartShake())
						mPlant.MultiplayerEvent(PlantEvent.Shake);
				}
				else
					mPlant.MultiplayerEvent(PlantEvent.TryShake);
			}

			// The effect angle faces away from the hitter. For example, a hitter at x=5 and a tree
			// at x=3 gives 135–225 degrees, otherwise -45–45.
			if(mHitEffect != null && theHit.Entity != null)
				mHitEffect.Play((theHit.Entity.Position.x > transform.position.x)? Random.Range(135f, 225f):Random.Range(-45f, 45f));
		 }
		public override void OnVariableChanged(VariableMap theVariables, Variable theVariable)
		{
			base.OnVariableChanged(theVariables, theVariable);

			// Hp at or below zero makes the tree fall, crediting the last actor that hit it.
			if(theVariable.Type == Settings.VariableType.Hp && theVariable.Value <= 0)
				Fall(mLastWhoHit);
		}
		/// <summary>
		/// mFalling makes repeated zero-Hp updates fall only once. It returns false when already
		/// falling or when there is no animation, though the collider, experience and sound are
		/// already handled by then.
		/// </summary>
		public bool Fall(Actor theActor = null)
		{
			if(mFalling)
				return false;

			mFalling = true;
 			if(mTrigger != null)
				mTrigger.enabled = false;
			if(mLevelObject != null)
			{
				mLevelObject.GetComponent<Collider2D>().enabled = false;
				if(mLevelObject.transform.Find("shadow"))
					mLevelObject.transform.Find("shadow").gameObject.SetActive(false);
			}

			// Experience is granted offline, or when the credited actor's Id matches the local
			// network ID.
			if(!mGameSession.IsMultiplayer || (theActor != null && theActor.Id == mGameSession.Multiplayer.GetNetworkID()))
			{
				AddExperience();
			}

            Kernel.SoundManager.Play("tree_fall", false, 1f, transform, false);

            if(Animation == null)
				return false;

			var aTrackEntry = Animation.state.SetAnimation(0, "fall", false);
			if(aTrackEntry != null)
			{ 
				// Removing first keeps the handler from being registered twice on the same entry.
				aTrackEntry.Complete -= OnFallAnimationComplete;
				aTrackEntry.Complete += OnFallAnimationComplete;
			}

			return true;
		}
		public bool StartShake()
		{
			if(Animation != null && mPlant != null && mPlant.Hp > 0 && !mFalling)
			{
				Animation.state.SetAnimation(0, "shaking", false);

				return true;
			}

			return false;
		}
		private void OnFallAnimationComplete(Spine.TrackEntry theTrackEntry)
		{
			// Loot and the achievement go to the local player offline, or when that player landed
			// the last hit. The death delay starts in every case.
			if(!mGameSession.IsMultiplayer || Kernel.GameSession.Actors.Player == mLastWhoHit)
			{
				GetLoot();
				mGameSession.Statistics.AddAchievment(Kernel.GameSession.Actors.Player, Settings.AchievmentType.ID_6011, 1);
			}

			StartCoroutine(WaitDeath());
		}
		/// <summary>
		/// Waits 10 seconds, then fades out, and calls Die on the plant when the fade ends.
		/// </summary>
		private IEnumerator WaitDeath()
		{
			yield return new WaitForSeconds(sWaitDeathDuration);

			if(mFader != null)
			{
				mFader.StartFadeOut();
				mFader.EndEvent += OnDeathFadeOutEnd;
			}
		}
		private void OnDeathFadeOutEnd(Fader theFader)
		{
			theFader.EndEvent -= OnDeathFadeOutEnd;
			mPlant.Die();
		}
		#endregion
	}


	public class PlantPicking : PlantBehaviour
	{
		#region Constructor
		public PlantPicking() : base()
		{
		}
		#endregion


		#region Methods
		/// <summary>
		/// Picking needs a 0.7 range in dungeon locations and zero range elsewhere.
		/// </summary>
		protected override void OnLevelChanged() 
		{ 
			base.OnLevelChanged();

			if(mPlant != null && Base.Locations.IsDungeon(mPlant.Location))
				mTrigger.SetActionRange(0.7f);
			else
				mTrigger.SetActionRange(0f);
		}
		/// <summary>
		/// Always returns true. In multiplayer it only sends TryCollect.
		/// </summary>
		public override bool Collect()
		{
			if(mGameSession.IsMultiplayer)
				mPlant.MultiplayerEvent(PlantEvent.TryCollect);
			else
				CollectRaw();

			return true;
		}
		/// <summary>
		/// Sends Kill in every mode, but calls Die locally only offline.
		/// </summary>
		public override void CollectRaw()
		{
			if(mPlant == null)
				return;

			GetLoot();
			AddExperience();
			mPlant.MultiplayerEvent(PlantEvent.Kill);
			if(!mGameSession.IsMultiplayer)
				mPlant.Die();
		}
		#endregion
	}
	#endregion
}
