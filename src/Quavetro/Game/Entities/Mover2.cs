/*
 * Moves its transform in a straight line at constant speed. MoveTo and MoveDistance capture the
 * current position and call the private Start, which stores the endpoints and the per-second
 * progress rate. Update then adds a slice of the offset each frame until progress reaches 1. It
 * fires change events along the way and a stop event at the end.
 */
using UnityEngine;

namespace Quavetro.Game.Entities
{
    public partial class Mover2 : MonoBehaviour
    {
        public delegate void MoverHandler(Mover2 theMover2);

        protected MoverHandler mStartEvent;
        protected MoverHandler mStopEvent;
        protected MoverHandler mChangeEvent;
        protected bool mIsRun;

        private float mRatio;
        private float mSpeed;
        private float mSpeedCoef;
        private float mDuration;

        public Mover2()
        {
            mBegin = Vector2.zero;
            mEnd = Vector2.zero;
        }

        public float Speed
        {
            get { return mSpeed; }
            set { mSpeed = value; }
        }

        public Vector2 Begin
        {
            get { return mBegin; }
        }

        public Vector2 End
        {
            get { return mEnd; }
        }

        public Vector2 Position
        {
            get { return this.transform.position; }
        }

        public bool IsRun
        {
            get { return mIsRun; }
        }

        public float Duration
        {
            get { return mDuration; }
        }

        /// <summary>
        /// Removing before adding means a handler subscribed twice is still called once.
        /// </summary>
        public event MoverHandler StartEvent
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

        public event MoverHandler StopEvent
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

        public event MoverHandler ChangeEvent
        {
            add
            {
                mChangeEvent -= value;
                mChangeEvent += value;
            }
            remove
            {
                mChangeEvent -= value;
            }
        }

        private void Start()
        {
        }

        private void OnDestroy()
        {
            mStartEvent = null;
            mStopEvent = null;
            mChangeEvent = null;
        }

        private void Update()
        {
            if (mIsRun)
            {
                Update(Time.deltaTime);
            }
        }

        /// <summary>
        /// Movement is relative: each frame adds (End - Begin) times the progress gained to the
        /// current position, so other changes to the transform carry through.
        /// </summary>
        private void Update(float theDelta)
        {
            float aRateCurrent = mSpeedCoef * theDelta;
            float aRatePrevoise = mRatio;

            mRatio += aRateCurrent;
            // The final step adds only the remaining fraction, so the total offset equals End -
            // Begin. Example: distance 10 and speed 5 give a coef of 0.5. At ratio 0.9, a 0.4 s
            // frame would reach 1.1, so the step uses 0.1 of the offset: 1 unit instead of 2.
            if (mRatio >= 1)
            {
                mIsRun = false;
                Vector2 aPosition = (mEnd - mBegin) * (1F - aRatePrevoise);
                this.transform.position += (Vector3)aPosition;

                if (mChangeEvent != null)
                {
                    mChangeEvent(this);
                }

                if (mStopEvent != null)
                {
                    mStopEvent(this);
                }
            }
            else
            {
                Vector2 aPosition = (mEnd - mBegin) * aRateCurrent;
                this.transform.position += (Vector3)aPosition;

                if (mChangeEvent != null)
                {
                    mChangeEvent(this);
                }
            }
        }

        private bool Start(Vector2 theBegin, Vector2 theEnd, float theSpeed = 0)
        {
            // A zero-length move is refused and leaves the current state untouched.
            if ((theEnd - theBegin).sqrMagnitude < float.Epsilon)
            {
                return false;
            }

            float aDistance = (theEnd - theBegin).magnitude;

            // A speed argument of 0 keeps the previously set Speed.
            if (!Mathf.Approximately(theSpeed, 0))
            {
                mSpeed = theSpeed;
            }

            mBegin = theBegin;
            mEnd = theEnd;

            // Example: distance 10 at speed 5 gives a Duration of 2 s and an mSpeedCoef of 0.5
            // progress per second.
            mDuration = aDistance / mSpeed;
            mSpeedCoef = mSpeed / aDistance;

            mRatio = 0;
            mIsRun = true;

            if (mStartEvent != null)
            {
                mStartEvent(this);
            }

            return true;
        }

        public bool MoveTo(Vector2 thePosition, float theSpeed = 0)
        {
            // The z coordinate is dropped here. The per-frame offsets have z 0, so the transform
            // keeps its depth.
            Vector2 aBegin = this.transform.position;
            Vector2 aEnd = thePosition;

            return Start(aBegin, aEnd, theSpeed);
        }

        public bool MoveDistance(float theDistance, Vector2 theDirection, float theSpeed = 0)
        {
            Vector2 aBegin = this.transform.position;
            // theDirection is not normalized, so its length scales the distance: (2, 0) with
            // distance 3 ends 6 units away.
            Vector2 aEnd = aBegin + (theDirection * theDistance);

            return Start(aBegin, aEnd, theSpeed);
        }

        public void Stop()
        {
            // Stopping early fires StopEvent but no ChangeEvent, and leaves the object where it
            // is.
            if (mIsRun)
            {
                mIsRun = false;

                if (mStopEvent != null)
                {
                    mStopEvent(this);
                }
            }
        }
    }
}
