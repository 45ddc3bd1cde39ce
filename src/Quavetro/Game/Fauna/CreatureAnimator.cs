/*
 * Drives a creature's Spine skeleton animation and plays the sounds and visual effects that the
 * creature's data attaches to each animation name, and it shows or hides blood attachments
 * according to a health ratio. Initialize must be called first. It resolves the sound and effect
 * managers, stores the behaviour, and hooks four handlers onto the skeleton's animation state. The
 * start, event, complete and stop handlers share two fields: at most one looping audio player and
 * one looping effect player, which later callbacks end. SetAnimation records the last name and
 * loop flag so that RestoreAnimation and the stop handler can use them.
 */
using System;
using Quavetro.Game.Audio;
using Quavetro.Game.Effects;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine.Audio;
using Spine;
using Spine.Unity;
using UnityEngine;
using IEnumerator	= System.Collections.IEnumerator;
using ArrayList		= System.Collections.ArrayList;

namespace Quavetro.Game.Fauna
{
	[Serializable]
	public class CreatureAnimator
	{
		/// <summary>
		/// The managers come from Engine.DContainer. The handlers are attached to the behaviour's
		/// SkeletonAnimation, while playback and blood use the serialized anim field. Each call
		/// adds the handlers again, so a behaviour should call this once.
		/// </summary>
		public void	Initialize(CreatureBehaviour theBehaviour)
		{
			this.soundManager = Engine.DContainer.Resolve<SoundManager>();
			this.effectManager = Engine.DContainer.Resolve<EffectManager>();
			
			this.mBehaviour = theBehaviour;
			bool isInitialized = true;
			this.name = theBehaviour.name;
			String thePrefix = DLog.enemy + "Enemy Animator(" + this.name + "):";
			// A missing anim only logs and clears the initialized flag, and the blood methods
			// check that flag. Handler subscription below still goes ahead.
			if(this.anim == null) {
				isInitialized = false;
				Debug.Log(thePrefix + " anim(SkeletonAnimation) == NULL!");
			}
			SkeletonAnimation theSkeletonAnimation = this.SkeletonAnimation;
			if(theSkeletonAnimation != null) {
				theSkeletonAnimation.state.Start	+= this.OnAnimationStart;
				theSkeletonAnimation.state.Complete	+= this.OnAnimationComplete;
				theSkeletonAnimation.state.End		+= this.OnAnimationStop;
				theSkeletonAnimation.state.Event	+= this.OnAnimationEvent;
			}
			this.isInitialize = isInitialized;
		}
		#region Behaviour
		/// <summary>
		/// Returns early while the anim component is disabled. StartEvent subscribers run before
		/// any sound or effect work.
		/// </summary>
		private void	OnAnimationStart(TrackEntry theTrackEntry) {
			if(theTrackEntry == null || theTrackEntry.Animation == null || (this.anim != null && !this.anim.enabled)) {return;}
			#region Start State
			if(mStartEvent != null) {mStartEvent(this);}			
			// Ending the previous animation's looping cues here stops them from carrying over into
			// the new animation. The audio fades out over 0.3 seconds.
			if(this.mAudioPlayer != null) {this.mAudioPlayer.FadeOut(0.3f); this.mAudioPlayer = null;}
			if(this.mEffectPlayer != null) {this.mEffectPlayer.Stop(); this.mEffectPlayer = null;}
			String theAnimationName = theTrackEntry.Animation.Name;
			
			if(this.soundManager != null && this.mBehaviour != null && this.mBehaviour.Creature != null && this.mBehaviour.Creature.Data != null) {
				AnimationSound theAnimationSound = this.mBehaviour.Creature.Data.GetAnimationSound(theAnimationName);
				if(theAnimationSound != null) {
					// One-shot sounds are delayed and left to finish on their own. A looping sound
					// is kept in mAudioPlayer, and its StopEvent hook clears the field if the
					// player stops by itself.
					if(!theAnimationSound.Loop) {this.soundManager.PlayDelayed(theAnimationSound.SoundName, theAnimationSound.Delay, false, theAnimationSound.Volume, this.mBehaviour.transform, false);}
					else {
						this.mAudioPlayer = this.soundManager.Play(theAnimationSound.SoundName, true, theAnimationSound.Volume, this.mBehaviour.transform, true);
						if(this.mAudioPlayer != null) {this.mAudioPlayer.StopEvent	+= this.OnSoundStopEvent;}
					}
				}
				AnimationEffect theAnimationEffect = this.mBehaviour.Creature.Data.GetAmimationEffect(theAnimationName);
				if(theAnimationEffect != null && this.effectManager != null) {
					EffectPlayer effect = this.effectManager.CreateEffect(theAnimationEffect.PrefabName);
					if(effect != null) {
						effect.transform.parent			= this.mBehaviour.transform;
						effect.transform.localPosition	= theAnimationEffect.Position;
						effect.transform.localScale		= Vector3.one;
						// Mirrors the angle when the behaviour's x scale is not positive. For
						// example, an Angle of 30 becomes 150 on a flipped creature.
						effect.transform.localRotation	= Quaternion.AngleAxis(this.mBehaviour.transform.localScale.x > 0.0f? theAnimationEffect.Angle: 180.0f - theAnimationEffect.Angle, Vector3.forward);
						// Only looping effects are tracked, so the next start or stop can end
						// them. One-shot effects run unattended.
						if(theAnimationEffect.Loop) {
							this.mEffectPlayer = effect;
							this.mEffectPlayer.StopEvent += this.OnEffectPlayerStop;
						}
						effect.PlayDelayed(theAnimationEffect.Delay);
					}						
				}
			}
			#endregion // Start State
		}
		/// <summary>
		/// Handles named Spine keyframe events. The raw event name goes to SpineEvent subscribers.
		/// Sound and effect entries are looked up under "e_" plus the name, so an event "step" uses
		/// the key "e_step". Unlike start and complete, this handler does not check whether anim is
		/// enabled.
		/// </summary>
		private void	OnAnimationEvent(TrackEntry theTrackEntry, Spine.Event theEvent) {
			if(theTrackEntry == null || theTrackEntry.Animation == null) {return;}
			if(this.mSpineEvent != null) {this.mSpineEvent(this, theEvent.Data.name);}
			if(this.mBehaviour != null && this.mBehaviour.Data != null) {
				String theAnimationName = "e_" + theEvent.Data.name;
				AnimationSound	theAnimationSound = this.mBehaviour.Data.GetAnimationSound(theAnimationName);
				if(theAnimationSound != null && this.soundManager != null) {this.soundManager.PlayDelayed(theAnimationSound.SoundName, theAnimationSound.Delay, false, theAnimationSound.Volume, this.mBehaviour.transform, false);}
				AnimationEffect theAnimationEffect = this.mBehaviour.Creature.Data.GetAmimationEffect(theAnimationName);
				if(theAnimationEffect != null && this.effectManager != null) {
					EffectPlayer effect = this.effectManager.CreateEffect(theAnimationEffect.PrefabName);
					if(effect != null) {
						effect.transform.parent			= this.mBehaviour.transform;
						effect.transform.localPosition	= theAnimationEffect.Position;
						effect.transform.localScale		= Vector3.one;
						effect.transform.localRotation	= Quaternion.AngleAxis(this.mBehaviour.transform.localScale.x > 0.0f? theAnimationEffect.Angle: 180.0f - theAnimationEffect.Angle, Vector3.forward);
						if(theAnimationEffect.Loop) {
							// A new looping effect replaces the tracked one, and the old one is
							// stopped first so only one loop runs.
							if(this.mEffectPlayer != null) {this.mEffectPlayer.Stop();}
							this.mEffectPlayer = effect;
							this.mEffectPlayer.StopEvent	+= this.OnEffectPlayerStop;
						}
						effect.PlayDelayed(theAnimationEffect.Delay);
					}
				}
			}
		}
		/// <summary>
		/// For a looping track this fires at the end of each cycle. Non-looping cues are replayed
		/// only when the track loops, so they sound again every cycle. Looping cues already started
		/// by OnAnimationStart are not duplicated.
		/// </summary>
		private void	OnAnimationComplete(TrackEntry theTrackEntry) {
			if(theTrackEntry == null || theTrackEntry.Animation == null || (this.anim != null && !this.anim.enabled)) {return;}
			if(this.mCompleteEvent != null) {this.mCompleteEvent(this);}
			String theAnimationName = theTrackEntry.Animation.Name;
			if(this.mBehaviour != null && this.mBehaviour.Creature != null && this.mBehaviour.Creature.Data != null) {
				AnimationSound theAnimationSound = this.mBehaviour.Creature.Data.GetAnimationSound(theAnimationName);
				if(theAnimationSound != null && this.soundManager != null && !theAnimationSound.Loop && theTrackEntry.Loop) {this.soundManager.PlayDelayed(theAnimationSound.SoundName, theAnimationSound.Delay, false, theAnimationSound.Volume, this.mBehaviour.transform, false);}
				AnimationEffect theAnimationEffect = this.mBehaviour.Creature.Data.GetAmimationEffect(theAnimationName);
				if(theAnimationEffect != null && this.effectManager != null && !theAnimationEffect.Loop && theTrackEntry.Loop) {
					EffectPlayer effect	= this.effectManager.CreateEffect(theAnimationEffect.PrefabName);
					if(effect != null) {
						effect.transform.parent			= this.mBehaviour.transform;
						effect.transform.localPosition	= theAnimationEffect.Position;
						effect.transform.localScale		= Vector3.one;
						effect.transform.localRotation	= Quaternion.AngleAxis(this.mBehaviour.transform.localScale.x > 0.0f? theAnimationEffect.Angle: 180.0f - theAnimationEffect.Angle, Vector3.forward);
						effect.PlayDelayed(theAnimationEffect.Delay);
					}
				}
			}
		}
		private void	OnAnimationStop(TrackEntry theTrackEntry) {
			if(theTrackEntry == null || theTrackEntry.Animation == null) {return;}
			if(this.mStopEvent != null) {this.mStopEvent(this);}
			// The audio fades only when the ended track's name matches the name last passed to
			// SetAnimation. The tracked effect is stopped in every case.
			if(this.mAudioPlayer != null && theTrackEntry.animation.Name == this.mAnimationName) {this.mAudioPlayer.FadeOut(0.3f); this.mAudioPlayer = null;}
			if(this.mEffectPlayer != null) {this.mEffectPlayer.Stop(); this.mEffectPlayer = null;}
		}
		/// <summary>
		/// Unsubscribes itself, and clears the field only if this player is still the tracked one,
		/// so a stale player stopping leaves a newer one in place.
		/// </summary>
		private void	OnSoundStopEvent(AudioPlayer thePlayer) {thePlayer.StopEvent -= this.OnSoundStopEvent; if(this.mAudioPlayer == thePlayer) {this.mAudioPlayer	= null;}}
		private void	OnEffectPlayerStop(EffectPlayer thePlayer) {thePlayer.StopEvent -= this.OnEffectPlayerStop; if(this.mEffectPlayer == thePlayer) {this.mEffectPlayer	= null;}}
		#endregion // Behaviour

		#region Blood State
		/// <summary>
		/// Expects isActive to have at least as many entries as nameBlood, index for index. Each
		/// name is used as both the slot and the attachment name, and null hides the slot.
		/// </summary>
		public void	SetActiveBlood(String[] nameBlood, bool[] isActive)
		{
			if(!this.isInitialize) {return;}
			for(int i = 0; i < nameBlood.Length; i++) {
				if(isActive[i]) {
					this.anim.skeleton.SetAttachment(nameBlood[i], nameBlood[i]);
				}else {
					this.anim.skeleton.SetAttachment(nameBlood[i], null);
				}
			}
		}
		/// <summary>
		/// Обновляет отображение крови на анимации.
		/// </summary>
		/// <param name="theRatio">Отношение состояния человека к его максимальному состоянию(от 0 до 1)</param>
		public void	RefreshBlood(float theRatio)
		{
			if(!this.isInitialize) {return;}
			theRatio = Math.Min(1.0f, theRatio);
			theRatio = Math.Max(0.0f, theRatio);
			// определяем максимальное количество отображаемой крови , относительно о состояния человека
			int theAttachmentCount = (int)((float)this.blood.Length * theRatio);
			for(int i = 0; i < this.blood.Length; i++) {
				String theAttachment = this.GetBloodAttachment(i);
				this.anim.skeleton.SetAttachment(theAttachment, i < theAttachmentCount? theAttachment: null);
			}
		}
		public String	GetBloodAttachment(int theIndex)
		{
			// Returns an empty string instead of throwing for a null array or an index out of
			// range.
			if(this.blood == null || theIndex < 0 || theIndex >= this.blood.Length) {return String.Empty;}
			return this.blood[theIndex];
		}
		#endregion // Blood State
		
		#region Animations
		#region Animation Names
		/// <summary>
		/// The name of the appear animation.
		/// </summary>
		public const string AppearAnimationName = "appear";
		/// <summary>
		/// The name of the lurk animation.
		/// </summary>
		public const string LurkAnimationName = "disappear";
		/// <summary>
		/// The name of the howl stand animation.
		/// </summary>
		public const string HowlStandAnimationName = "howl_stand";
		/// <summary>
		/// The name of the howl sit animation.
		/// </summary>
		public const string HowlSitAnimationName = "howl_sit";
		public const string SitdownAnimationName = "sit";
		public const string StandupAnimationName = "standup";
		public const string StandAnimationName = "stand";
		public const string SitAnimationName = "sitting";
		public const string RisingAnimationName = "death_2";
		public const string BeginDefenceAnimationName	= "idle_3";
		public const string DefenceAnimationName		= "idle_4";
		public const string EndDefenceAnimationName	= "idle_5";
		#endregion // Animation Names
		
		/// <summary>
		/// Sets the animation.
		/// </summary>
		/// <param name="theAnimationName">The animation name.</param>
		/// <param name="theLoop">If set to <c>true</c> animation loop.</param>
		public void	SetAnimation(String theAnimationName, bool theLoop = true)
		{
			// Plays on track 0 and replaces whatever is there. A name not found in the skeleton
			// data, or a null anim, changes nothing, including the recorded name and loop flag.
			Spine.Animation anim = this.GetAnimation(theAnimationName);
			if(anim != null && this.anim != null) {
				this.mAnimationName = theAnimationName;
				this.mAnimationLoop = theLoop;
				this.anim.state.SetAnimation(0, anim, theLoop);
			}
		}
		public void	RestoreAnimation()
		{
			// Replays the last animation that was set successfully. If none was set yet, it clears
			// all tracks.
			if(!String.IsNullOrEmpty(this.mAnimationName)) {this.SetAnimation(this.mAnimationName, this.mAnimationLoop);}
			else {this.ResetAnimation();}
		}
		/// <summary>
		/// Gets the animation.
		/// </summary>
		/// <returns>The animation.</returns>
		/// <param name="theName">The name.</param>
		public Spine.Animation	GetAnimation(String theName)
		{
			// Looks the name up in the skeleton data of the anim field. Returns null when anim,
			// its state or the name is missing.
			return (this.anim != null && this.anim.state != null) && theName != null? this.anim.state.Data.SkeletonData.FindAnimation(theName): null;
		}
		public bool CheckAndSetAnimation(String theAnimation, bool theLoop)
		{
			Spine.TrackEntry theTrack = this.CurrentTrack;
			// Skips the restart when track 0 already plays the same animation with the same loop
			// flag, so a looping animation is not reset to its first frame. Returns true whether
			// or not it switched.
			if(theTrack != null && theTrack.Animation != null && theTrack.Animation.Name == theAnimation && theTrack.loop == theLoop) {return true;}
			this.SetAnimation(theAnimation, theLoop);
			return true;
		}

		/// <summary>
		/// Gets the name of the current animation.
		/// </summary>
		/// <returns>The current animation name.</returns>
		public String	GetCurrentAnimationName()	{return this.mAnimationName;}
		/// <summary>
		/// Gets a value indicating whether this <see cref="Quavetro.Game.Fauna.CreatureAnimator"/> has current animation loop.
		/// </summary>
		/// <returns><c>true</c> if has current animation loop; otherwise, <c>false</c>.</returns>
		public bool	GetCurrentAnimationLoop()	{return this.mAnimationLoop;}
		/// <summary>
		/// Resets the animation.
		/// </summary>
		/// <returns><c>true</c>, if animation was reseted, <c>false</c> otherwise.</returns>
		public bool	ResetAnimation()
		{
			// Uses the behaviour's SkeletonAnimation rather than anim. Returns false when there is
			// no state to clear.
			SkeletonAnimation anim = this.SkeletonAnimation;
			if(anim == null || anim.state == null) {return false;}
			anim.state.ClearTracks();
			return true;
		}
		#endregion // Animations
		/// <summary>
		/// Sets the blood.
		/// </summary>
		/// <param name="theRatio">The ratio.</param>
		public void	SetBlood (float theRatio)
		{
			// Guards RefreshBlood, which would otherwise index a null or empty blood array.
			if(this.blood != null && this.blood.Length > 0) {this.RefreshBlood(theRatio);}
		}

		/// <summary>
		/// Only the tracked looping audio player is stopped. The effect player and the state
		/// subscriptions are left as they are.
		/// </summary>
		public void	Dispose() {this.StopAudioPlayer();}
		/// <summary>
		/// Stops the audio player.
		/// </summary>
		public void	StopAudioPlayer() {if(this.mAudioPlayer != null) {Debug.Log(this.name + ".Stop( " + this.mAudioPlayer.name + " )"); this.mAudioPlayer.Stop();}}
		public Spine.TrackEntry	CurrentTrack {
			get {
				SkeletonAnimation animation = this.SkeletonAnimation;
				// Reads track 0, the same track SetAnimation writes.
				return animation != null && animation.state != null? animation.state.GetCurrent(0): null;
			}
		}
		public SkeletonAnimation	SkeletonAnimation {get {return this.mBehaviour != null? this.mBehaviour.SkeletonAnimation: null;}}
		public bool	IsInitialize {get {return this.isInitialize;}}
		/// <summary>
		/// The order of blood entries sets which attachments appear first as the ratio rises, since
		/// RefreshBlood shows a prefix of this array.
		/// </summary>
		public string[] blood;
		public string[] runAnimaton;
		public string[] idleAnimaton;
		public string[] attackAnimation;
		public string[] hitAnimation;
		public string waitAnimation;
		public string dieAnimation;
		public SkeletonAnimation anim;
		public bool	isLeftDirectionStart;
		public string	endState = String.Empty;
		
		private CreatureBehaviour	mBehaviour;
		/// <summary>
		/// The name and loop flag set by the last successful SetAnimation call; RestoreAnimation,
		/// GetCurrentAnimationName and OnAnimationStop read them.
		/// </summary>
		private String	mAnimationName;
		private bool	mAnimationLoop;
		/// <summary>
		/// True only when the anim field was set at Initialize; the blood methods do nothing while
		/// it is false.
		/// </summary>
		private bool	isInitialize = false;
		private string	name = "noName";
		private AudioPlayer	mAudioPlayer;
		private EffectPlayer mEffectPlayer;
		private SoundManager		soundManager;
		private EffectManager		effectManager;

		#region Events
		/// <summary>
		/// Occurs when [event animator].
		/// </summary>
		public delegate void	EventHandler(CreatureAnimator theAnimator);
		public event EventHandler StartEvent {
			// Removing before adding means a handler subscribed twice is still called once per
			// event. Removing a handler that is not subscribed has no effect.
			add{this.mStartEvent -= value; this.mStartEvent += value;}
			remove{this.mStartEvent -= value;}
		}
		private EventHandler	mStartEvent;
		/// <summary>
		/// Occurs when [event spine event].
		/// </summary>
		public delegate void	SpineEventHandler(CreatureAnimator theAnimator, String theEvent);
		public event SpineEventHandler SpineEvent {
            add { this.mSpineEvent -= value; this.mSpineEvent += value; }
            remove { this.mSpineEvent -= value; }
        }
		private SpineEventHandler	mSpineEvent;
		/// <summary>
		/// Occurs when [event complete].
		/// </summary>
		public event EventHandler	CompleteEvent		{add{this.mCompleteEvent -= value;this.mCompleteEvent += value;}	remove{this.mCompleteEvent -= value;}}
		private EventHandler		mCompleteEvent;
		/// <summary>
		/// Occurs when [event stop].
		/// </summary>
		public event EventHandler	StopEvent			{add{this.mStopEvent -= value;this.mStopEvent += value;}			remove{this.mStopEvent -= value;}}
		private EventHandler		mStopEvent;
		#endregion		
	}
}
