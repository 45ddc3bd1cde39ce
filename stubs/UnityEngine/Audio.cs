// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener and AudioRolloffMode (Unity engine audio): playback is kept as state against Time.time, nothing is heard.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	public class AudioClip : Object
	{
		/** Length in seconds. */
		public float length { get; internal set; }
	}

	public class AudioListener : Behaviour
	{
	}

	/**
	 * Play starts the clip (after a delay for PlayDelayed); the source is playing until the clip's length
	 * has passed in Time.time, for ever when it loops, or until Stop/Pause. Play after Pause resumes.
	 */
	public class AudioSource : Behaviour
	{
		private enum State
		{
			Stopped,
			Playing,
			Paused
		}

		private State mState = State.Stopped;
		private float mStartTime;
		private float mPausedPosition;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

		public bool isPlaying
		{
			get
			{
				if (mState != State.Playing || clip == null) return false;
				if (loop) return true;
				if (Time.time < mStartTime + clip.length) return true;
				mState = State.Stopped;
				return false;
			}
		}

		public void Play()
		{
			if (mState == State.Paused)
			{
				mStartTime = Time.time - mPausedPosition;
				mState = State.Playing;
				return;
			}
			PlayDelayed(0f);
		}

		public void PlayDelayed(float theDelay)
		{
			if (clip == null)
			{
				Debug.LogWarning("AudioSource.Play: no clip to play on " + name);
				mState = State.Stopped;
				return;
			}
			mStartTime = Time.time + Math.Max(0f, theDelay);
			mState = State.Playing;
		}

		public void Pause()
		{
			if (!isPlaying) return;
			mPausedPosition = Time.time - mStartTime;
			mState = State.Paused;
		}

		public void Stop()
		{
			mState = State.Stopped;
		}
	}
}
