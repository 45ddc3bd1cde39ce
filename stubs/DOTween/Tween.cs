// Stand-in for DG.Tweening.Tween and Tweener (DOTween): the timeline, loops, delay and callbacks of one animation.
using System;
using UnityEngine;

namespace DG.Tweening
{
	internal enum UpdateMode
	{
		// A frame of the update loop: every callback may fire
		Update,
		// A jump (Goto, Rewind): OnPlay does not fire
		Goto,
		// A jump that fires neither OnPlay nor OnUpdate
		IgnoreOnUpdate
	}

	/// <summary>
	/// A tween keeps its place on its own timeline as an elapsed time in [0, duration * loops]
	/// (loops = -1 repeats for ever). Each frame moves it forward (or backward) and renders the values there.
	/// </summary>
	public abstract class Tween
	{
		// Settings
		internal object mTarget;
		internal bool mAutoKill = true;
		internal bool mIsIndependentUpdate;
		internal Ease mEaseType = Ease.OutQuad;
		internal int mLoops = 1;
		internal LoopType mLoopType = LoopType.Restart;
		internal float mDelay;
		internal bool mIsRelative;
		internal TweenCallback mOnPlay;
		internal TweenCallback mOnUpdate;
		internal TweenCallback mOnComplete;
		internal TweenCallback mOnKill;

		// Place inside a sequence
		internal bool mIsSequenced;
		internal float mSequencedPosition;
		internal float mSequencedEndPosition;

		// State
		internal bool mActive = true;
		internal bool mIsPlaying = true;
		internal bool mIsBackwards;
		internal bool mIsComplete;
		internal bool mStartupDone;
		internal bool mPlayedOnce;
		internal bool mDelayComplete = true;
		internal float mElapsedDelay;
		internal float mElapsed;
		internal float mDuration;

		internal Tween()
		{
		}

		/// <summary>Length of all the loops (infinite for endless loops).</summary>
		internal float FullDuration
		{
			get { return mLoops < 0 ? float.PositiveInfinity : mDuration * mLoops; }
		}

		/// <summary>Prepares the tween the first time it is rendered; false if it cannot run.</summary>
		internal abstract bool Startup();

		/// <summary>Renders the values for the move from thePrevElapsed to mElapsed; true if the tween must be killed.</summary>
		internal abstract bool ApplyTween(float thePrevElapsed, UpdateMode theMode);

		/// <summary>Index of the loop that holds the elapsed time (the end of a loop belongs to it).</summary>
		internal int LoopIndex(float theElapsed)
		{
			if (mDuration <= 0f)
			{
				return 0;
			}
			if (mLoops >= 0 && theElapsed >= FullDuration)
			{
				return mLoops - 1;
			}
			return (int)Math.Floor(theElapsed / mDuration);
		}

		/// <summary>Position inside the given loop, yoyo loops running back on odd indices.</summary>
		internal float LoopPosition(float theElapsed, int theLoop)
		{
			float aPosition = theElapsed - theLoop * mDuration;
			if (aPosition < 0f)
			{
				aPosition = 0f;
			}
			else if (aPosition > mDuration)
			{
				aPosition = mDuration;
			}
			if (mLoopType == LoopType.Yoyo && theLoop % 2 != 0)
			{
				aPosition = mDuration - aPosition;
			}
			return aPosition;
		}

		/// <summary>Counts the delay; returns the time left over once the delay is through, else 0.</summary>
		internal float UpdateDelay(float theElapsedDelay)
		{
			if (theElapsedDelay >= mDelay)
			{
				mElapsedDelay = mDelay;
				mDelayComplete = true;
				return theElapsedDelay - mDelay;
			}
			mElapsedDelay = theElapsedDelay;
			return 0f;
		}

		/// <summary>
		/// Moves the tween to the elapsed time, renders it and fires its callbacks.
		/// Returns true if the tween must be killed (auto-kill at completion, or a failure).
		/// </summary>
		internal bool GotoElapsed(float theElapsed, UpdateMode theMode)
		{
			if (!mStartupDone && !Startup())
			{
				return true;
			}
			if (!mPlayedOnce && theMode == UpdateMode.Update)
			{
				mPlayedOnce = true;
				if (mOnPlay != null)
				{
					Fire(mOnPlay);
					if (!mActive)
					{
						return true;
					}
				}
			}
			float aPrevElapsed = mElapsed;
			bool aWasComplete = mIsComplete;
			float aFullDuration = FullDuration;
			mElapsed = theElapsed < 0f ? 0f : (theElapsed > aFullDuration ? aFullDuration : theElapsed);
			mIsComplete = mLoops >= 0 && mElapsed >= aFullDuration;
			if (mIsPlaying)
			{
				mIsPlaying = mIsBackwards ? mElapsed > 0f : !mIsComplete;
			}
			if (ApplyTween(aPrevElapsed, theMode) || !mActive)
			{
				return true;
			}
			if (mOnUpdate != null && theMode != UpdateMode.IgnoreOnUpdate)
			{
				Fire(mOnUpdate);
				if (!mActive)
				{
					return true;
				}
			}
			if (mIsComplete && !aWasComplete && mOnComplete != null)
			{
				Fire(mOnComplete);
				if (!mActive)
				{
					return true;
				}
			}
			// Endless loops: drop whole yoyo pairs so the elapsed time keeps its precision
			if (mLoops < 0 && mDuration > 0f && mElapsed > 2000f * mDuration)
			{
				mElapsed -= 2f * mDuration * (float)Math.Floor(mElapsed / (2f * mDuration) - 1f);
			}
			return mAutoKill && mIsComplete;
		}

		/// <summary>Calls a user callback; an exception is logged and does not break the update loop.</summary>
		internal void Fire(TweenCallback theCallback)
		{
			try
			{
				theCallback();
			}
			catch (Exception aException)
			{
				Debug.LogWarning("DOTween callback error: " + aException);
			}
		}
	}

	/// <summary>A tween that drives one value from a start to an end.</summary>
	public abstract class Tweener : Tween
	{
		internal bool mIsFrom;

		internal Tweener()
		{
		}

		/// <summary>Sets a new start value (and duration when positive), then rewinds.</summary>
		public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1f);

		/// <summary>Sets a new end value (and duration when positive), then rewinds.</summary>
		public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false);

		/// <summary>Makes the given end value the start: the target jumps there now and tweens back to its current value.</summary>
		internal abstract void SetFrom();
	}
}
