/*
 * Plays a Timeline of keys against accumulated time and raises KeyEvent as each key's time is
 * reached. Play picks the starting key, either by index or through FindRange on the start time,
 * and reads that key's time. Update then adds frame deltas and fires the due key. When it moves
 * past the last key, or when Stop is called, StopEvent is raised. Only the server advances
 * playback in multiplayer.
 */
using System;

using UnityEngine;

using Engine.Common;
using Engine.Storage;

using Quavetro.Game.Bot.Evolution;

namespace Quavetro.Game.Bot.Evolution
{
    public class TimelinePlayer
    {
        public delegate void EventHandler(TimelinePlayer thePlayer);
        public delegate void KeyEventHandler(TimelinePlayer thePlayer, Key theKey);


        protected double mTime;
        protected Timeline mTimeline;
        /// <summary>
        /// Index of the key that fires next. It stays -1 until Play succeeds.
        /// </summary>
        protected int mNextKeyIndex = -1;
        /// <summary>
        /// Trigger time of the key at mNextKeyIndex, taken from its Range when that key becomes
        /// next.
        /// </summary>
        protected int mNextKeyTime;
        protected bool mRun;
        protected KeyEventHandler mKeyEvent;
        protected EventHandler mStopEvent;

        public TimelinePlayer()
        {
        }

        public double Time
        {
            get { return mTime; }
        }

        public int NextKeyIndex
        {
            get { return mNextKeyIndex; }
        }

        public event KeyEventHandler KeyEvent
        {
            add
            {
                // Removing before adding keeps a handler from being registered twice, so each
                // subscriber receives each key once.
                mKeyEvent -= value;
                mKeyEvent += value;
            }

            remove
            {
                mKeyEvent -= value;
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

        public int KeyCount
        {
            // Like GetKey and GetKeyIndex, this needs a timeline, which is only set by Play.
            get { return mTimeline.Count; }
        }

        public void Update(float theDelta)
        {
            if(GM.IsMultiplayer()
           && !Kernel.Multiplayers.IsServer())
                return;
            
            if (!mRun || mTimeline == null)
            {
                return;
            }

            mTime += theDelta;
            // At most one key fires per call, so keys that are already overdue fire on the
            // following updates. Example: with mTime at 4.9, a delta of 0.2 and a next key time of
            // 5, mTime becomes 5.1 and that key fires.
            if (mTime >= mNextKeyTime)
            {
                if (mKeyEvent != null)
                    mKeyEvent(this, mTimeline[mNextKeyIndex]);

                mNextKeyIndex++;
                if(mNextKeyIndex >= mTimeline.Count)
                {
                    // Running past the last key ends playback the same way Stop does, including
                    // the stop notification.
                    mRun = false;
                    if (mStopEvent != null)
                        mStopEvent(this);
                }
                else
                {
                    mNextKeyTime = mTimeline[mNextKeyIndex].Range.GetValue();
                }
            }
        }

        public bool Play(Timeline theTimeline, double theTime, int theIndex = -1)
        {
            if (theTimeline == null)
            {
                return false;
            }
            mTimeline = theTimeline;

            // An index of -1 means starting from a time. The key that fires next is the upper
            // index FindRange gives for the time truncated to an int.
            if (theIndex == -1)
            {
                int under;
                int upper;
                if (!mTimeline.FindRange((int)theTime, out under, out upper))
                {
                    return false;
                }

                if (upper < 0)
                {
                    return false;
                }
                mNextKeyIndex = upper;
            }
            else
            {
                // Only the upper bound is checked here.
                if (theIndex >= mTimeline.Count)
                {
                    return false;
                }
                mNextKeyIndex = theIndex;
            }

            // Time restarts at the given value even when an explicit index was passed, so that key
            // fires once this time reaches its Range value.
            mTime = theTime;
            mNextKeyTime = mTimeline[mNextKeyIndex].Range.GetValue();

            mRun = true;

            return true;
        }

        public bool Stop()
        {
            // Returns false and raises no event when nothing is playing.
            if (!mRun)
            {
                return false;
            }
            mRun = false;

            if (mStopEvent != null)
                mStopEvent(this);

            return true;
        }

        public Key GetKey(int key_index)
        {
            return mTimeline[key_index];
        }

        public int GetKeyIndex(Key key)
        {
            return mTimeline.GetKeyIndex(key);
        }
    }
}
