// Stand-in for DG.Tweening.Sequence (DOTween): tweens and callbacks placed on one timeline.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	/// <summary>
	/// Holds nested tweens and callbacks at positions of its own timeline. Rendering the sequence from one
	/// position to another moves every nested tween it passes to the matching place of that tween's timeline
	/// (so a nested tween reads its start value when the sequence first reaches it) and fires the callbacks passed.
	/// </summary>
	public sealed class Sequence : Tween
	{
		private sealed class Item
		{
			public Tween mTween;
			public TweenCallback mCallback;
			public float mPosition;
			public float mEndPosition;
		}

		private readonly List<Item> mItems = new List<Item>();
		private float mLastTweenInsertTime;

		internal Sequence()
		{
			mEaseType = Ease.Linear;
		}

		internal void Insert(Tween theTween, float thePosition)
		{
			TweenManager.RemoveActive(theTween);
			// A nested tween's delay becomes part of its place
			float aPosition = thePosition + theTween.mDelay;
			mLastTweenInsertTime = aPosition;
			theTween.mIsSequenced = true;
			if (theTween.mLoops < 0)
			{
				theTween.mLoops = 1;
			}
			theTween.mAutoKill = false;
			theTween.mIsPlaying = false;
			theTween.mDelay = 0f;
			theTween.mElapsedDelay = 0f;
			theTween.mDelayComplete = true;
			theTween.mSequencedPosition = aPosition;
			theTween.mSequencedEndPosition = aPosition + theTween.FullDuration;
			if (theTween.mSequencedEndPosition > mDuration)
			{
				mDuration = theTween.mSequencedEndPosition;
			}
			Item aItem = new Item();
			aItem.mTween = theTween;
			aItem.mPosition = aPosition;
			aItem.mEndPosition = theTween.mSequencedEndPosition;
			mItems.Add(aItem);
		}

		internal float LastTweenInsertTime
		{
			get { return mLastTweenInsertTime; }
		}

		internal void AppendInterval(float theInterval)
		{
			mDuration += theInterval;
		}

		internal void PrependInterval(float theInterval)
		{
			mLastTweenInsertTime = 0f;
			mDuration += theInterval;
			foreach (Item aItem in mItems)
			{
				aItem.mPosition += theInterval;
				aItem.mEndPosition += theInterval;
				if (aItem.mTween != null)
				{
					aItem.mTween.mSequencedPosition = aItem.mPosition;
					aItem.mTween.mSequencedEndPosition = aItem.mEndPosition;
				}
			}
		}

		internal void InsertCallback(TweenCallback theCallback, float thePosition)
		{
			Item aItem = new Item();
			aItem.mCallback = theCallback;
			aItem.mPosition = thePosition;
			aItem.mEndPosition = thePosition;
			mItems.Add(aItem);
			if (thePosition > mDuration)
			{
				mDuration = thePosition;
			}
		}

		internal IEnumerable<Tween> NestedTweens()
		{
			foreach (Item aItem in mItems)
			{
				if (aItem.mTween != null)
				{
					yield return aItem.mTween;
				}
			}
		}

		internal override bool Startup()
		{
			if (mItems.Count == 0 && mOnComplete == null && mOnKill == null && mOnPlay == null && mOnUpdate == null)
			{
				return false;
			}
			mStartupDone = true;
			// Stable order by position
			List<Item> aSorted = new List<Item>(mItems);
			mItems.Clear();
			while (aSorted.Count > 0)
			{
				int aFirst = 0;
				for (int i = 1; i < aSorted.Count; ++i)
				{
					if (aSorted[i].mPosition < aSorted[aFirst].mPosition)
					{
						aFirst = i;
					}
				}
				mItems.Add(aSorted[aFirst]);
				aSorted.RemoveAt(aFirst);
			}
			return true;
		}

		internal override bool ApplyTween(float thePrevElapsed, UpdateMode theMode)
		{
			if (mDuration <= 0f)
			{
				return RenderSpan(0, 0f, 0f, theMode);
			}
			int aPrevLoop = LoopIndex(thePrevElapsed);
			int aNewLoop = LoopIndex(mElapsed);
			float aPrevPosition = thePrevElapsed - aPrevLoop * mDuration;
			float aNewPosition = mElapsed - aNewLoop * mDuration;
			if (aPrevLoop == aNewLoop)
			{
				return RenderSpan(aNewLoop, aPrevPosition, aNewPosition, theMode);
			}
			if (aNewLoop > aPrevLoop)
			{
				// Finish the loop it was in, then run each following loop from its start
				if (RenderSpan(aPrevLoop, aPrevPosition, mDuration, theMode))
				{
					return true;
				}
				for (int aLoop = aPrevLoop + 1; aLoop <= aNewLoop; ++aLoop)
				{
					if (mLoopType == LoopType.Restart && RenderCycle(mDuration, 0f, UpdateMode.Goto))
					{
						return true;
					}
					if (RenderSpan(aLoop, 0f, aLoop == aNewLoop ? aNewPosition : mDuration, theMode))
					{
						return true;
					}
				}
				return false;
			}
			// Going backward: back to the start of the loop it was in, then each earlier loop from its end
			if (RenderSpan(aPrevLoop, aPrevPosition, 0f, theMode))
			{
				return true;
			}
			for (int aLoop = aPrevLoop - 1; aLoop >= aNewLoop; --aLoop)
			{
				if (mLoopType == LoopType.Restart && RenderCycle(0f, mDuration, UpdateMode.Goto))
				{
					return true;
				}
				if (RenderSpan(aLoop, mDuration, aLoop == aNewLoop ? aNewPosition : 0f, theMode))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Renders a move inside one loop, given as positions in that loop (yoyo and ease applied here).</summary>
		private bool RenderSpan(int theLoop, float theFrom, float theTo, UpdateMode theMode)
		{
			if (mLoopType == LoopType.Yoyo && theLoop % 2 != 0)
			{
				theFrom = mDuration - theFrom;
				theTo = mDuration - theTo;
			}
			if (mEaseType != Ease.Linear && mDuration > 0f)
			{
				theFrom = mDuration * EaseManager.Evaluate(mEaseType, theFrom, mDuration);
				theTo = mDuration * EaseManager.Evaluate(mEaseType, theTo, mDuration);
			}
			return RenderCycle(theFrom, theTo, theMode);
		}

		/// <summary>Moves the nested tweens from one cycle position to another and fires the callbacks passed.</summary>
		private bool RenderCycle(float theFrom, float theTo, UpdateMode theMode)
		{
			if (theTo >= theFrom)
			{
				for (int i = 0; i < mItems.Count; ++i)
				{
					if (!mActive)
					{
						return true;
					}
					Item aItem = mItems[i];
					if (aItem.mPosition > theTo ||
						(aItem.mPosition > 0f && aItem.mEndPosition <= theFrom) ||
						(aItem.mPosition <= 0f && aItem.mEndPosition < theFrom))
					{
						continue;
					}
					if (aItem.mTween == null)
					{
						if (theMode == UpdateMode.Update && (aItem.mPosition > theFrom || aItem.mPosition <= 0f))
						{
							Fire(aItem.mCallback);
						}
						continue;
					}
					Tween aTween = aItem.mTween;
					aTween.mIsBackwards = false;
					if (aTween.GotoElapsed(Math.Min(theTo - aItem.mPosition, aTween.FullDuration), theMode))
					{
						return true;
					}
				}
			}
			else
			{
				for (int i = mItems.Count - 1; i >= 0; --i)
				{
					if (!mActive)
					{
						return true;
					}
					Item aItem = mItems[i];
					if (aItem.mEndPosition < theTo || aItem.mPosition > theFrom)
					{
						continue;
					}
					if (aItem.mTween == null)
					{
						if (theMode == UpdateMode.Update && aItem.mPosition > theTo)
						{
							Fire(aItem.mCallback);
						}
						continue;
					}
					Tween aTween = aItem.mTween;
					// A tween the sequence never reached has nothing to rewind
					if (!aTween.mStartupDone)
					{
						continue;
					}
					aTween.mIsBackwards = true;
					if (aTween.GotoElapsed(Math.Max(theTo - aItem.mPosition, 0f), theMode))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
