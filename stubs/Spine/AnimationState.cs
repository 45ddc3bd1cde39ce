// Stand-in for Spine.AnimationState, AnimationStateData and TrackEntry (Spine runtime): tracks of animations advanced by time, with start/complete/end/event callbacks.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class AnimationStateData
	{
		private readonly SkeletonData mSkeletonData;

		public AnimationStateData(SkeletonData theSkeletonData)
		{
			if (theSkeletonData == null)
				throw new ArgumentNullException("theSkeletonData", "skeletonData cannot be null.");
			mSkeletonData = theSkeletonData;
		}

		public SkeletonData SkeletonData { get { return mSkeletonData; } }
		public float DefaultMix { get; set; }
	}

	public class TrackEntry
	{
		private readonly Animation mAnimation;
		private bool mLoop;
		private float mTimeScale = 1f;

		internal float mLastTime = -1f;
		internal bool mEnded;
		internal bool mLooped;

		public TrackEntry(int theTrackIndex, Animation theAnimation, bool theLoop)
		{
			TrackIndex = theTrackIndex;
			mAnimation = theAnimation;
			mLoop = theLoop;
		}

		public int TrackIndex { get; private set; }
		public Animation Animation { get { return mAnimation; } }
		public Animation animation { get { return mAnimation; } }
		public bool Loop { get { return mLoop; } set { mLoop = value; } }
		public bool loop { get { return mLoop; } set { mLoop = value; } }
		public float TimeScale { get { return mTimeScale; } set { mTimeScale = value; } }
		public float timeScale { get { return mTimeScale; } set { mTimeScale = value; } }
		// Seconds before this entry starts playing (for a queued entry: after the start of the previous one).
		public float Delay { get; set; }
		public float TrackTime { get; set; }
		public TrackEntry Next { get; internal set; }

		public event AnimationState.TrackEntryDelegate Start;
		public event AnimationState.TrackEntryDelegate End;
		public event AnimationState.TrackEntryDelegate Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		internal void OnStart() { if (Start != null) Start(this); }
		internal void OnEnd() { if (End != null) End(this); }
		internal void OnComplete() { if (Complete != null) Complete(this); }
		internal void OnEvent(Event theEvent) { if (Event != null) Event(this, theEvent); }

		public override string ToString()
		{
			return mAnimation == null ? "<none>" : mAnimation.Name;
		}
	}

	// Callbacks fire on the entry first, then on the state. A replaced or cleared entry gets End
	// before its successor gets Start; a finished non-looping entry stays current (holding its
	// last pose) until it is replaced or cleared, as in the runtime.
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry theTrackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry theTrackEntry, Event theEvent);

		private readonly AnimationStateData mData;
		private readonly List<TrackEntry> mTracks = new List<TrackEntry>();
		private float mTimeScale = 1f;

		public AnimationState(AnimationStateData theData)
		{
			if (theData == null)
				throw new ArgumentNullException("theData", "data cannot be null.");
			mData = theData;
		}

		public event TrackEntryDelegate Start;
		public event TrackEntryDelegate End;
		public event TrackEntryDelegate Complete;
		public event TrackEntryEventDelegate Event;

		public AnimationStateData Data { get { return mData; } }
		public float TimeScale { get { return mTimeScale; } set { mTimeScale = value; } }

		public TrackEntry GetCurrent(int theTrackIndex)
		{
			return theTrackIndex >= 0 && theTrackIndex < mTracks.Count ? mTracks[theTrackIndex] : null;
		}

		public TrackEntry SetAnimation(int theTrackIndex, string theAnimationName, bool theLoop)
		{
			return SetAnimation(theTrackIndex, FindAnimation(theAnimationName), theLoop);
		}

		public TrackEntry SetAnimation(int theTrackIndex, Animation theAnimation, bool theLoop)
		{
			if (theAnimation == null)
				throw new ArgumentNullException("theAnimation", "animation cannot be null.");
			TrackEntry aEntry = new TrackEntry(theTrackIndex, theAnimation, theLoop);
			SetCurrent(theTrackIndex, aEntry);
			return aEntry;
		}

		public TrackEntry AddAnimation(int theTrackIndex, string theAnimationName, bool theLoop, float theDelay)
		{
			return AddAnimation(theTrackIndex, FindAnimation(theAnimationName), theLoop, theDelay);
		}

		public TrackEntry AddAnimation(int theTrackIndex, Animation theAnimation, bool theLoop, float theDelay)
		{
			if (theAnimation == null)
				throw new ArgumentNullException("theAnimation", "animation cannot be null.");
			TrackEntry aLast = GetCurrent(theTrackIndex);
			if (aLast == null)
			{
				TrackEntry aFirst = SetAnimation(theTrackIndex, theAnimation, theLoop);
				aFirst.Delay = Math.Max(theDelay, 0f);
				return aFirst;
			}
			while (aLast.Next != null)
				aLast = aLast.Next;
			TrackEntry aEntry = new TrackEntry(theTrackIndex, theAnimation, theLoop);
			if (theDelay <= 0f)
			{
				// Relative to the end of the previous entry (its last loop for a looping one).
				float aDuration = aLast.Animation.Duration;
				if (aDuration != 0f)
				{
					if (aLast.Loop)
						theDelay += aDuration * (1 + (int)(aLast.TrackTime / aDuration));
					else
						theDelay += Math.Max(aDuration, aLast.TrackTime);
				}
				else
					theDelay = aLast.TrackTime;
				theDelay = Math.Max(theDelay, 0f);
			}
			aEntry.Delay = theDelay;
			aLast.Next = aEntry;
			return aEntry;
		}

		public void ClearTracks()
		{
			TrackEntry[] aEntries = mTracks.ToArray();
			mTracks.Clear();
			for (int i = 0; i < aEntries.Length; i++)
			{
				if (aEntries[i] != null)
					FireEnd(aEntries[i]);
			}
		}

		public void ClearTrack(int theTrackIndex)
		{
			TrackEntry aCurrent = GetCurrent(theTrackIndex);
			if (aCurrent == null)
				return;
			mTracks[theTrackIndex] = null;
			FireEnd(aCurrent);
		}

		// Advances every track by theDelta seconds (scaled by TimeScale and each entry's TimeScale).
		public void Update(float theDelta)
		{
			theDelta *= mTimeScale;
			for (int i = 0; i < mTracks.Count; i++)
			{
				TrackEntry aCurrent = mTracks[i];
				if (aCurrent == null)
					continue;
				float aDelta = theDelta * aCurrent.TimeScale;
				if (aCurrent.Delay > 0f)
				{
					aCurrent.Delay -= aDelta;
					if (aCurrent.Delay > 0f)
						continue;
					aDelta = -aCurrent.Delay;
					aCurrent.Delay = 0f;
				}
				aCurrent.TrackTime += aDelta;
				Advance(aCurrent, aCurrent.mLastTime, aCurrent.TrackTime);
				aCurrent.mLastTime = aCurrent.TrackTime;
				if (GetCurrent(i) != aCurrent)
					continue;
				TrackEntry aNext = aCurrent.Next;
				if (aNext != null && aCurrent.TrackTime >= aNext.Delay)
				{
					float aOver = aCurrent.TrackTime - aNext.Delay;
					aNext.Delay = 0f;
					aNext.TrackTime = aOver * aNext.TimeScale;
					aCurrent.Next = null;
					SetCurrent(i, aNext);
					if (GetCurrent(i) == aNext && aNext.TrackTime > 0f)
					{
						Advance(aNext, -1f, aNext.TrackTime);
						aNext.mLastTime = aNext.TrackTime;
					}
				}
			}
		}

		private Animation FindAnimation(string theAnimationName)
		{
			Animation aAnimation = mData.SkeletonData.FindAnimation(theAnimationName);
			if (aAnimation == null)
				throw new ArgumentException("Animation not found: " + theAnimationName, "theAnimationName");
			return aAnimation;
		}

		private void SetCurrent(int theTrackIndex, TrackEntry theEntry)
		{
			while (mTracks.Count <= theTrackIndex)
				mTracks.Add(null);
			TrackEntry aFrom = mTracks[theTrackIndex];
			mTracks[theTrackIndex] = theEntry;
			if (aFrom != null)
			{
				aFrom.Next = null;
				FireEnd(aFrom);
			}
			if (mTracks[theTrackIndex] != theEntry)
				return;
			theEntry.OnStart();
			if (Start != null)
				Start(theEntry);
		}

		private void FireEnd(TrackEntry theEntry)
		{
			if (theEntry.mEnded)
				return;
			theEntry.mEnded = true;
			theEntry.OnEnd();
			if (End != null)
				End(theEntry);
		}

		// Fires the events in (theFrom, theTo] of track time and Complete at each end of the
		// animation (every loop for a looping entry, once for a non-looping one).
		private void Advance(TrackEntry theEntry, float theFrom, float theTo)
		{
			float aDuration = theEntry.Animation.Duration;
			if (aDuration <= 0f)
			{
				FireEvents(theEntry, theFrom, theTo, 0f);
				if (theFrom < 0f && !theEntry.mEnded)
					FireComplete(theEntry);
				return;
			}
			if (!theEntry.Loop)
			{
				if (theFrom >= aDuration)
				{
					// A looping entry made non-looping holds at its animation's end: it completes once, at the next update
					if (!theEntry.mLooped)
						return;
					theEntry.mLooped = false;
					FireEvents(theEntry, theFrom % aDuration, aDuration, 0f);
					if (IsCurrent(theEntry))
						FireComplete(theEntry);
					return;
				}
				FireEvents(theEntry, theFrom, Math.Min(theTo, aDuration), 0f);
				if (theTo >= aDuration && IsCurrent(theEntry))
					FireComplete(theEntry);
				return;
			}
			theEntry.mLooped = true;
			int aLoop = theFrom < 0f ? 0 : (int)(theFrom / aDuration);
			int aLastLoop = (int)(theTo / aDuration);
			for (; aLoop <= aLastLoop && IsCurrent(theEntry); aLoop++)
			{
				float aStart = aLoop * aDuration;
				FireEvents(theEntry, theFrom, Math.Min(theTo, aStart + aDuration), aStart);
				if (aLoop < aLastLoop && IsCurrent(theEntry))
					FireComplete(theEntry);
			}
		}

		private void FireEvents(TrackEntry theEntry, float theFrom, float theTo, float theLoopStart)
		{
			ExposedList<Timeline> aTimelines = theEntry.Animation.Timelines;
			for (int t = 0; t < aTimelines.Count; t++)
			{
				EventTimeline aTimeline = aTimelines[t] as EventTimeline;
				if (aTimeline == null)
					continue;
				for (int f = 0; f < aTimeline.FrameCount && IsCurrent(theEntry); f++)
				{
					float aTime = theLoopStart + aTimeline.Frames[f];
					if (aTime > theFrom && aTime <= theTo)
					{
						Event aEvent = aTimeline.Events[f];
						theEntry.OnEvent(aEvent);
						if (Event != null)
							Event(theEntry, aEvent);
					}
				}
			}
		}

		private void FireComplete(TrackEntry theEntry)
		{
			theEntry.OnComplete();
			if (Complete != null)
				Complete(theEntry);
		}

		private bool IsCurrent(TrackEntry theEntry)
		{
			return !theEntry.mEnded && GetCurrent(theEntry.TrackIndex) == theEntry;
		}
	}
}
