/*
 * Plays audio clips through pooled AudioPlayer objects and tracks the ones that are sounding so
 * that a global volume and pause state can be applied to them. Each Play, PlayDelayed, FadeIn or
 * PlaySingle call takes a player from the pool or creates one under a shared container, binds the
 * clip and subscribes to the player's events. The start event adds the player to mPlayers. The
 * stop event removes it and returns it to mPool. The destroy event drops it from both lists. The
 * string overloads resolve a clip name through the loader given to the constructor and then follow
 * the same path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Engine.Audio
{
    public class AudioManager
    {
        /// <summary>
        /// Static, so a single listener object is shared by every manager instance; InitListener
        /// creates it once.
        /// </summary>
        static GameObject audioListener = null;
        GameObject mContainer;
        bool mIsPause;
        IAudioClipLoader mLoader;
        /// <summary>
        /// Players that have raised their start event and have not yet stopped; Pause, Continue and
        /// volume changes walk this list.
        /// </summary>
        LinkedList<AudioPlayer> mPlayers = new LinkedList<AudioPlayer>();
        /// <summary>
        /// Inactive players ready for reuse; Allocate takes from the tail and Free appends to it,
        /// so the most recently freed player is reused first.
        /// </summary>
        LinkedList<AudioPlayer> mPool = new LinkedList<AudioPlayer>();
        /// <summary>
        /// Clips started through PlaySingle that are still sounding; only the keys are consulted,
        /// and an entry is removed when that clip's player stops.
        /// </summary>
        Dictionary<AudioClip, bool> mSingleSounds = new Dictionary<AudioClip, bool>();
        float mVolume = 1.0f;

        public AudioManager(IAudioClipLoader theLoader)
        {
            mLoader = theLoader;
        }

        public GameObject AudioListener { get { return audioListener; } }
        public bool IsPause { get { return mIsPause; } }
        /// <summary>
        /// Clamps to the range 0 to 1 and pushes the change to tracked players only when the value
        /// actually changes, for example 1.3 becomes 1.0.
        /// </summary>
        public float Volume { get { return mVolume; } set { var aVolume = Math.Max(0.0f, Math.Min(1.0f, value)); if (!mVolume.Equals(aVolume)) { mVolume = aVolume; UpdatePlayers(); } } }
        /// <summary>
        /// Truncates on read and clamps on write, for example 0.456 reads as 45 and writing 150
        /// stores 1.0.
        /// </summary>
        public int IntVolume { get { return (int)(Volume * 100); } set { Volume = value / 100.0f; } }

        /// <summary>
        /// Names the container object; a subclass can override it so its players sit under a
        /// differently named parent.
        /// </summary>
        protected virtual string GetManagerName()
        {
            return "BaseAudio";
        }

        public static void InitListener()
        {
            if (audioListener == null)
            {
                audioListener = new GameObject("GameAudioListener");
                audioListener.AddComponent<Quavetro.Game.Audio.GameAudioListener>();
                // Keeps the listener alive across scene loads, which is why the null check only
                // ever creates it once.
                GameObject.DontDestroyOnLoad(audioListener);
            }
        }

        /// <summary>
        /// Destroys every pooled player object. Dispose has already cleared their event handlers,
        /// so destroying them does not reach OnPlayerDestroy; the loop removes each entry from
        /// mPool itself.
        /// </summary>
        public void UnloadUnused()
        {
            while (mPool.Count > 0)
            {
                var aPlayer = mPool.Last.Value;
                mPool.RemoveLast();
                if (aPlayer != null && aPlayer.gameObject != null)
                {
                    GameObject.Destroy(aPlayer.gameObject);
                }
            }
        }

        /// <summary>
        /// Allocates a player, binds the clip and hooks the three events. The player's add
        /// accessors remove a handler before adding it, so reusing a player does not
        /// double-subscribe.
        /// </summary>
        AudioPlayer Construct(AudioClip theAudioClip)
        {
            var aPlayer = Allocate();
            aPlayer.Set(theAudioClip);
            aPlayer.StartEvent += OnPlayerStart;
            aPlayer.StopEvent += OnPlayerStop;
            aPlayer.DestroyEvent += OnPlayerDestroy;
            aPlayer.name = theAudioClip.name;
            return aPlayer;
        }

        public AudioPlayer Play(AudioClip theAudioClip, bool theLoop = false, float theVolume = 1.0f, Transform source_object = null, bool follow_source = true)
        {
            if (!theAudioClip)
            {
                return null;
            }

            var aPlayer = Construct(theAudioClip);
            if (aPlayer == null)
            {
                return null;
            }

            // If the player refuses to start, it goes straight back to the pool and the caller
            // gets null.
            if (!aPlayer.Play(theLoop, theVolume, source_object, follow_source))
            {
                Free(aPlayer);
                return null;
            }

            // AudioPlayer.Play already pauses when the manager is paused, and a second Pause
            // returns early, so this call has no further effect in that case.
            if (mIsPause)
            {
                aPlayer.Pause();
            }

            return aPlayer;
        }

        public AudioPlayer PlayDelayed(AudioClip theAudioClip, float theDelay, bool theLoop = false, float theVolume = 1.0f, Transform theSourceObject = null, bool theFollowSource = true)
        {
            if (!theAudioClip)
            {
                return null;
            }
            var aPlayer = Construct(theAudioClip);
            if (aPlayer == null)
            {
                return null;
            }
            if (!aPlayer.PlayDelayed(theDelay, theLoop, theVolume, theSourceObject, theFollowSource))
            {
                Free(aPlayer);
                return null;
            }

            if (mIsPause)
            {
                aPlayer.Pause();
            }

            return aPlayer;
        }

        public AudioPlayer FadeIn(AudioClip theAudioClip, float theFadeDuration = 3.0f, bool theLoop = false, float theVolume = 1.0f, Transform source_object = null, bool follow_source = true)
        {
            if (!theAudioClip)
            {
                return null;
            }

            var aPlayer = Construct(theAudioClip);
            if (aPlayer == null)
            {
                return null;
            }

            if (!aPlayer.FadeIn(theFadeDuration, theLoop, theVolume, source_object, follow_source))
            {
                Free(aPlayer);
                return null;
            }

            if (mIsPause)
            {
                aPlayer.Pause();
            }

            return aPlayer;
        }

        /// <summary>
        /// Skips the request and returns null while the same clip is still playing from an earlier
        /// PlaySingle call, so at most one copy of that clip runs through this path.
        /// </summary>
        public AudioPlayer PlaySingle(AudioClip theAudioClip, bool theLoop = false, float theVolume = 1.0f, Transform source_object = null, bool follow_source = true)
        {
            if (!theAudioClip)
            {
                return null;
            }


            if (mSingleSounds.ContainsKey(theAudioClip))
            {
                return null;
            }

            var aPlayer = Play(theAudioClip, theLoop, theVolume, source_object, follow_source);
            if (aPlayer == null)
            {
                return null;
            }

            // Recorded only after a successful start, so a failed Play does not block later
            // attempts.
            mSingleSounds.Add(theAudioClip, true);
            return aPlayer;
        }

        /// <summary>
        /// Returns null without a loader; otherwise the name is resolved by the loader and a null
        /// or destroyed clip is rejected by the clip overload.
        /// </summary>
        public AudioPlayer Play(string theFileName, bool theLoop = false, float theVolume = 1.0f, Transform source_object = null, bool follow_source = true)
        {
            if (mLoader == null)
            {
                return null;
            }

            return Play(mLoader.Get(theFileName), theLoop, theVolume, source_object, follow_source);
        }

        public AudioPlayer PlayDelayed(string theFileName, float theDelay, bool theLoop = false, float theVolume = 1.0f, Transform theSourceObject = null, bool theFollowSource = true)
        {
            if (mLoader == null)
            {
                return null;
            }

            return PlayDelayed(mLoader.Get(theFileName), theDelay, theLoop, theVolume, theSourceObject, theFollowSource);
        }

        public AudioPlayer FadeIn(string theFileName, float theFadeDruation = 3.0f, bool theLoop = false, float theVolume = 1.0f, Transform source_object = null, bool follow_source = true)
        {
            if (mLoader == null)
            {
                return null;
            }

            return FadeIn(mLoader.Get(theFileName), theFadeDruation, theLoop, theVolume, source_object, follow_source);
        }

        public AudioPlayer PlaySingle(string theFileName, bool theLoop = false, float theVolume = 1.0f, Transform source_object = null, bool follow_source = true)
        {
            if (mLoader == null)
            {
                return null;
            }

            return PlaySingle(mLoader.Get(theFileName), theLoop, theVolume, source_object, follow_source);
        }

        public void Pause()
        {
            // The flag guard makes repeated Pause calls no-ops. Players started while paused are
            // paused on start, so they stay in step with this flag.
            if (mIsPause)
            {
                return;
            }

            mIsPause = true;
            foreach (var aPlayer in mPlayers)
            {
                aPlayer.Pause();
            }
        }

        public void Continue()
        {
            if (!mIsPause)
            {
                return;
            }

            mIsPause = false;
            foreach (var aPlayer in mPlayers)
            {
                aPlayer.Continue();
            }
        }

        /// <summary>
        /// Raised from inside the player's Play methods, so the player is tracked before Play
        /// returns to this manager.
        /// </summary>
        void OnPlayerStart(AudioPlayer thePlayer)
        {
            mPlayers.AddLast(thePlayer);
        }

        void OnPlayerStop(AudioPlayer thePlayer)
        {
            // Read before Free because Dispose clears the source's clip and drops the source
            // reference, after which AudioClip returns null.
            var aAudioClip = thePlayer.AudioClip;
            thePlayer.StartEvent -= OnPlayerStart;
            thePlayer.StopEvent -= OnPlayerStop;
            mPlayers.Remove(thePlayer);
            // StopEvent is still being invoked when this runs; Free then clears the player's
            // handlers and deactivates its object.
            Free(thePlayer);

            // Clears the PlaySingle entry so that clip can be started again.
            if (mSingleSounds.ContainsKey(aAudioClip))
            {
                mSingleSounds.Remove(aAudioClip);
            }
        }

        void OnPlayerDestroy(AudioPlayer thePlayer)
        {
            thePlayer.StartEvent -= OnPlayerStart;
            thePlayer.StopEvent -= OnPlayerStop;
            thePlayer.DestroyEvent -= OnPlayerDestroy;
            mPlayers.Remove(thePlayer);
            // A destroyed player may still be in the pool, so both lists are cleaned.
            mPool.Remove(thePlayer);
        }

        AudioPlayer Allocate()
        {
            AudioPlayer aPlayer;
            if (mPool.Count > 0)
            {
                aPlayer = mPool.Last.Value;
                mPool.RemoveLast();
                // Reused players are reset through Expose and reactivated; new ones are created
                // with an AudioPlayer component under the shared container and bound to this
                // manager.
                aPlayer.Expose();
                aPlayer.gameObject.SetActive(true);
            }
            else
            {
                var aContainer = GetContainer();
                var aGameObject = new GameObject("sound", new Type[] { typeof(AudioPlayer) });
                aGameObject.transform.parent = aContainer.transform;
                aPlayer = aGameObject.GetComponent<AudioPlayer>();
                aPlayer.Initialize(this);
            }
            return aPlayer;
        }

        bool Free(AudioPlayer thePlayer)
        {
            // Rejects players owned by a different manager, logging a warning and returning false
            // without changing any state.
            if (!ReferenceEquals(thePlayer.Manager, this))
            {
                Debug.LogWarningFormat("Invalid Player Manager '{0}'", thePlayer.name);
                return false;
            }

            // Clears the clip and event handlers before the object is deactivated and pooled.
            thePlayer.Dispose();
            thePlayer.gameObject.SetActive(false);
            mPool.AddLast(thePlayer);
            return true;
        }

        void UpdatePlayers()
        {
            foreach (var aPlayer in mPlayers)
            {
                aPlayer.UpdateVolume();
            }
        }

        /// <summary>
        /// Created lazily on first allocation and kept across scene loads, so pooled players
        /// survive scene changes.
        /// </summary>
        GameObject GetContainer()
        {
            if (mContainer == null)
            {
                mContainer = new GameObject(GetManagerName());
                GameObject.DontDestroyOnLoad(mContainer);
            }

            return mContainer;
        }
    }
}
