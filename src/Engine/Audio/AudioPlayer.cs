/*
 * A pooled component that wraps a single AudioSource for playing one clip at a time, with optional
 * fading and optional 3D positioning at a source transform. The owning manager binds a clip with
 * Set and starts it with Play, PlayDelayed or FadeIn, which raise the start event. Each frame,
 * Update compares the source's real playing state with the active flag. It raises the stop event
 * when a clip ends on its own, follows the source transform and steps any fade. Output volume is
 * always the product of the player volume, the manager volume and the fade factor. OnExpose and
 * OnDispose reset the player when it leaves or enters the pool.
 */
using Engine.Components;
using UnityEngine;

namespace Engine.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioPlayer : ResettableComponent
    {
        protected enum State
        {
            Normal,
            FadeIn,
            FadeOut,
        }

        public delegate void EventHandler(AudioPlayer thePlayer);

        /// <summary>
        /// Distance at which linear rolloff reaches silence for positioned sounds.
        /// </summary>
        public const float MaxDistance = 20.0f;

        protected AudioManager mManager;
        protected AudioSource mAudio;
        protected float mVolume = 1.0f;
        /// <summary>
        /// Fade factor from 0 to 1, multiplied into the output volume; it is 1 outside of fades.
        /// </summary>
        protected float mFadeVolume = 1.0f;
        protected bool mIsActive;
        protected bool mIsPaused;
        /// <summary>
        /// Set while the application is paused so Update does not mistake the stopped source for a
        /// finished clip.
        /// </summary>
        protected bool mIsAppPause;
        protected State mState;
        protected object mTag;
        protected float mFadeTime;
        protected float mFadeDuration;
        protected EventHandler mStartEvent;
        protected EventHandler mStopEvent;
        protected EventHandler mDestroyEvent;
        protected Transform mSourceObject;

        /// <summary>
        /// Clamped to the range 0 to 1, for example -0.2 becomes 0, and applied to the source only
        /// when the value changes.
        /// </summary>
        public float Volume { get { return mVolume; } set { var aVolume = System.Math.Max(System.Math.Min(1.0f, value), 0.0f); if (!mVolume.Equals(aVolume)) { mVolume = aVolume; UpdateVolume(); } } }
        public float Duration { get { var aAudioClip = AudioClip; return aAudioClip != null ? aAudioClip.length : 0.0f; } }

        #region 事件
        /// <summary>
        /// Each add removes the handler first, so the same handler is never attached twice. The
        /// other two events use the same pattern.
        /// </summary>
        public event EventHandler StartEvent
        {
            add
            {
                mStartEvent -= value;
                mStartEvent += value;
            }
            remove
            {
                mStartEvent -= value;
            }
        }
        public event EventHandler StopEvent
        {
            add
            {
                mStopEvent -= value;
                mStopEvent += value;
            }
            remove
            {
                mStopEvent -= value;
            }
        }

        public event EventHandler DestroyEvent
        {
            add
            {
                mDestroyEvent -= value;
                mDestroyEvent += value;
            }
            remove
            {
                mDestroyEvent -= value;
            }
        }
        #endregion

        public AudioClip AudioClip { get { return mAudio != null ? mAudio.clip : null; } }
        public bool IsActive { get { return mIsActive; } }
        public bool IsPaused { get { return mIsPaused; } }
        public AudioManager Manager { get { return mManager; } }
        public object Tag { get { return mTag; } set { mTag = value; } }

        void Update()
        {
            if (mAudio != null)
            {
                // A clip that finished on its own while active and not paused raises the stop
                // event here, which returns the player to its manager's pool.
                if (!mAudio.isPlaying && mIsActive && !mIsPaused && !mIsAppPause)
                {
                    OnStop();
                }
                else if (mAudio.isPlaying && !mIsActive)
                {
                    OnStart();
                }

                if (mIsActive && !mIsPaused)
                {
                    if (mSourceObject != null)
                    {
                        var aPosition = mSourceObject.position;
                        // The followed position keeps z at 0, as when play started.
                        aPosition.z = 0.0f;
                        mAudio.transform.position = aPosition;
                    }

                    switch (mState)
                    {
                        case State.FadeIn:
                            {
                                mFadeTime += Time.deltaTime;
                                // Fade factor grows linearly with elapsed time; with a 2 second
                                // duration and 0.5 second frames it is 0.25, 0.5 and 0.75, then
                                // clamps to 1 on the fourth frame and returns to Normal.
                                mFadeVolume = mFadeTime / mFadeDuration;
                                if (mFadeVolume >= 1.0f)
                                {
                                    mFadeVolume = 1.0f;
                                    mState = State.Normal;
                                }
                                UpdateVolume();
                                break;
                            }
                        case State.FadeOut:
                            {
                                mFadeTime += Time.deltaTime;
                                // With a 2 second duration, 0.5 seconds in gives 0.75. On reaching
                                // 0 it stops the clip, which raises the stop event.
                                mFadeVolume = 1.0f - (mFadeTime / mFadeDuration);
                                if (mFadeVolume <= 0.0f)
                                {
                                    mFadeVolume = 0.0f;
                                    mState = State.Normal;
                                    Stop();
                                }
                                UpdateVolume();
                                break;
                            }
                    }
                }
            }
        }

        void OnApplicationPause(bool thePause)
        {
            mIsAppPause = thePause;
        }

        /// <summary>
        /// Restores the default state for a reused player and fetches the AudioSource again,
        /// because OnDispose drops the reference.
        /// </summary>
        protected override void OnExpose()
        {
            base.OnExpose();
            mVolume = 1.0f;
            mFadeVolume = 1.0f;
            mIsActive = false;
            mIsPaused = false;
            mIsAppPause = false;
            mState = State.Normal;
            mTag = null;
            mFadeTime = 0.0f;
            mFadeDuration = 0.0f;

            mAudio = GetComponent<AudioSource>();
            if (mAudio != null)
            {
                mAudio.playOnAwake = false;
            }

            // Positions are reset so a non-positioned reuse does not keep a stale location.
            transform.position = Vector3.zero;
        }

        protected override void OnDispose()
        {
            if (mAudio != null)
            {
                mAudio.clip = null;
                mAudio = null;
            }

            // Clearing the handlers detaches the pooled player from its manager until Construct
            // subscribes again.
            mStartEvent = null;
            mStopEvent = null;
            mDestroyEvent = null;
            mSourceObject = null;
            base.OnDispose();
        }

        /// <summary>
        /// Lets the manager remove a destroyed player from its lists; handlers are cleared while
        /// pooled, so only players that are in use report this.
        /// </summary>
        protected override void OnDestroy()
        {
            if (mDestroyEvent != null)
                mDestroyEvent.Invoke(this);
            base.OnDestroy();
        }

        public void Initialize(AudioManager theManager)
        {
            mManager = theManager;
        }

        /// <summary>
        /// Fails while the source is missing or still playing, so a sounding clip is never
        /// replaced.
        /// </summary>
        public bool Set(AudioClip theClip)
        {
            if (mAudio == null || mAudio.isPlaying)
            {
                return false;
            }

            mAudio.clip = theClip;
            return true;
        }

        public bool Play(bool theLoop = false, float theVolue = 1.0f, Transform theSourceObject = null, bool theFollowSource = true)
        {
            // Fails if already active, so a player that is in use cannot be restarted until it
            // stops.
            if (mAudio == null || mIsActive)
            {
                return false;
            }

            mState = State.Normal;
            mVolume = theVolue;
            mFadeVolume = 1.0f;
            // Applied before playback starts, so the first audible frame already uses the combined
            // volume.
            UpdateVolume();
            mAudio.loop = theLoop;

            if (theSourceObject != null)
            {
                var aPosition = theSourceObject.position;
                aPosition.z = 0.0f;
                transform.position = aPosition;

                // Full 3D blend with linear rolloff to MaxDistance; without a source transform the
                // sound is 2D and placed at the origin.
                mAudio.spatialBlend = 1.0f;
                mAudio.maxDistance = MaxDistance;
                mAudio.rolloffMode = AudioRolloffMode.Linear;

                // When following is off, the position is set once here and is not updated later.
                if (theFollowSource)
                {
                    mSourceObject = theSourceObject;
                }
            }
            else
            {
                transform.position = Vector3.zero;
                mAudio.spatialBlend = 0.0f;
            }

            mAudio.Play();

            // A player started while its manager is paused is paused immediately, so it stays
            // silent until Continue.
            if (mManager != null && mManager.IsPause)
            {
                Pause();
            }

            // Taken from the source rather than set to true, so a source that is not yet audible
            // stays inactive until Update sees it playing.
            mIsActive = mAudio.isPlaying;
            if (mStartEvent != null)
            {
                mStartEvent.Invoke(this);
            }

            return true;
        }

        public bool PlayDelayed(float theDelay, bool theLoop = false, float theVolue = 1.0f, Transform theSourceObject = null, bool theFollowSource = true)
        {
            if (mAudio == null || mIsActive)
            {
                return false;
            }

            mState = State.Normal;
            mVolume = theVolue;
            mFadeVolume = 1.0f;
            UpdateVolume();
            mAudio.loop = theLoop;

            if (theSourceObject != null)
            {
                var aPosition = theSourceObject.position;
                aPosition.z = 0.0f;
                transform.position = aPosition;

                mAudio.spatialBlend = 1.0f;
                mAudio.maxDistance = MaxDistance;
                mAudio.rolloffMode = AudioRolloffMode.Linear;

                if (theFollowSource)
                {
                    mSourceObject = theSourceObject;
                }
            }
            else
            {
                transform.position = Vector3.zero;
                mAudio.spatialBlend = 0.0f;
            }

            if (theFollowSource)
            {
                mSourceObject = theSourceObject;
            }

            mAudio.PlayDelayed(theDelay);
            if (mManager != null && mManager.IsPause)
            {
                Pause();
            }

            mIsActive = mAudio.isPlaying;
            if (mStartEvent != null)
            {
                mStartEvent.Invoke(this);
            }

            return true;
        }

        public bool FadeIn(float theFadeDuration = 2.0f, bool theLoop = false, float theVolue = 1.0f, Transform theSourceObject = null, bool theFollowSource = true)
        {
            if (mAudio == null || mIsActive)
            {
                return false;
            }

            // Starts at fade factor 0 so the clip begins silent and Update ramps it up over
            // theFadeDuration.
            mState = State.FadeIn;
            mFadeTime = 0.0f;
            mFadeDuration = theFadeDuration;
            mVolume = theVolue;
            mFadeVolume = 0.0f;
            UpdateVolume();
            mAudio.loop = theLoop;

            if (theSourceObject != null)
            {
                var aPosition = theSourceObject.position;
                aPosition.z = 0.0f;
                transform.position = aPosition;

                mAudio.spatialBlend = 1.0f;
                mAudio.maxDistance = MaxDistance;
                mAudio.rolloffMode = AudioRolloffMode.Linear;

                if (theFollowSource)
                {
                    mSourceObject = theSourceObject;
                }
            }
            else
            {
                transform.position = Vector3.zero;
                mAudio.spatialBlend = 0.0f;
            }

            mAudio.Play();
            if (mManager != null && mManager.IsPause)
            {
                Pause();
            }
            mIsActive = mAudio.isPlaying;
            if (mStartEvent != null)
            {
                mStartEvent.Invoke(this);
            }

            return true;
        }

        public bool FadeOut(float theFadeDuration = 2.0f)
        {
            if (mAudio == null)
            {
                return false;
            }

            // Leaves the player volume unchanged and ramps only the fade factor from 1 down, so
            // the clip is stopped by Update when the factor reaches 0.
            mState = State.FadeOut;
            mFadeTime = 0.0f;
            mFadeDuration = theFadeDuration;
            mFadeVolume = 1.0f;
            UpdateVolume();

            return true;
        }

        public bool Stop()
        {
            if (mAudio == null)
            {
                return false;
            }

            if (mAudio.isPlaying)
            {
                mAudio.Stop();
            }

            // Clears the pause flag and raises the stop event even if the source had already
            // stopped, so calling Stop always hands the player back to its manager.
            mIsPaused = false;
            OnStop();
            return true;
        }

        public bool Pause()
        {
            if (mAudio == null || mIsPaused)
            {
                return false;
            }

            // The paused flag is set even when nothing is playing, so Update does not report the
            // clip as finished while paused.
            if (mAudio.isPlaying)
            {
                mAudio.Pause();
            }
            mIsPaused = true;
            return true;
        }

        public bool Continue()
        {
            if (mAudio == null || !mIsPaused)
            {
                return false;
            }

            // Calls Play on the source only when it is not currently playing, then clears the
            // paused flag.
            if (!mAudio.isPlaying)
            {
                mAudio.Play();
            }
            mIsPaused = false;
            return true;
        }

        public void UpdateVolume()
        {
            if (mAudio != null)
            {
                if (mManager != null)
                {
                    // For example, a player volume of 0.8, a manager volume of 0.5 and a fade
                    // factor of 0.25 give a source volume of 0.1.
                    mAudio.volume = mVolume * mManager.Volume * mFadeVolume;
                }
                else
                {
                    mAudio.volume = mVolume * mFadeVolume;
                }
            }
        }

        public void OnStart()
        {
            mIsActive = true;
        }

        /// <summary>
        /// Clears the active flag before raising the stop event, whose manager handler pools the
        /// player.
        /// </summary>
        public void OnStop()
        {
            mIsActive = false;
            if (mStopEvent != null)
            {
                mStopEvent.Invoke(this);
            }
        }
    }
}
