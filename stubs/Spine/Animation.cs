// Stand-in for Spine.Animation, Timeline, EventTimeline, Event and EventData (Spine runtime): named animations with a duration and timed events.
using System;

namespace Spine
{
	public interface Timeline
	{
	}

	// Events keyed on animation time; AnimationState fires them as a track passes their time.
	public class EventTimeline : Timeline
	{
		private readonly float[] mFrames;
		private readonly Event[] mEvents;

		public EventTimeline(int theFrameCount)
		{
			mFrames = new float[theFrameCount];
			mEvents = new Event[theFrameCount];
		}

		public float[] Frames { get { return mFrames; } }
		public Event[] Events { get { return mEvents; } }
		public int FrameCount { get { return mFrames.Length; } }

		public void SetFrame(int theFrameIndex, Event theEvent)
		{
			mFrames[theFrameIndex] = theEvent.Time;
			mEvents[theFrameIndex] = theEvent;
		}
	}

	public class Animation
	{
		private readonly string mName;
		private readonly ExposedList<Timeline> mTimelines;
		private readonly float mDuration;

		public Animation(string theName, ExposedList<Timeline> theTimelines, float theDuration)
		{
			if (theName == null)
				throw new ArgumentNullException("theName", "name cannot be null.");
			mName = theName;
			mTimelines = theTimelines ?? new ExposedList<Timeline>();
			mDuration = theDuration;
		}

		public string Name { get { return mName; } }
		public string name { get { return mName; } }
		public ExposedList<Timeline> Timelines { get { return mTimelines; } }
		public float Duration { get { return mDuration; } }

		public override string ToString()
		{
			return mName;
		}
	}

	public class EventData
	{
		private readonly string mName;

		public EventData(string theName)
		{
			if (theName == null)
				throw new ArgumentNullException("theName", "name cannot be null.");
			mName = theName;
		}

		public string Name { get { return mName; } }
		public string name { get { return mName; } }

		public override string ToString()
		{
			return mName;
		}
	}

	public class Event
	{
		private readonly EventData mData;
		private readonly float mTime;

		public Event(float theTime, EventData theData)
		{
			if (theData == null)
				throw new ArgumentNullException("theData", "data cannot be null.");
			mTime = theTime;
			mData = theData;
		}

		public EventData Data { get { return mData; } }
		public float Time { get { return mTime; } }

		public override string ToString()
		{
			return mData.Name;
		}
	}
}
