/*
 * Moves the attached object horizontally from one x value to another at a constant rate. The
 * object also faces along its path by mirroring its local x scale. MoveTo, MoveDistance or Start
 * record the two endpoints and a per-second progress rate. Unity's Update then advances a 0 to 1
 * ratio each frame and shifts the position by the matching share of the distance until the ratio
 * reaches 1. Start, Stop, Change and Flip events report progress, and Stop can end a run early.
 */
using UnityEngine;

namespace Quavetro.Game.Actors
{
    public class ActorMover : MonoBehaviour
    {
        public delegate void MoverHandler(ActorMover theMover);
        public delegate void MoverFlipHandler(ActorMover theMover, bool flipLeft);
        /// <summary>
        /// Marks the unscaled art as facing left, which reverses how a scale.x sign maps to a
        /// facing in Flip and IsFactingLeft.
        /// </summary>
        public bool isLeftDirectionStart;
        protected bool mIsRun;
        protected bool mIsPause;
        protected bool mLookForward;
        float mSpeed = 200;
        float mBegin;
        float mEnd;
        float mRatio;
        float mSpeedCoef;
        float mDuration;
        protected MoverHandler mStartEvent;
        protected MoverHandler mStopEvent;
        protected MoverHandler mChangeEvent;
        protected MoverFlipHandler mFlipEvent;

        public bool IsFactingLeft
        {
            get { return isLeftDirectionStart ? transform.localScale.x > 0 : transform.localScale.x < 0; }
        }

        public float Speed
        {
            get { return mSpeed; }
            set
            {
                mSpeed = value;
            }
        }

        public bool IsPause
        {
            get { return mIsPause; }
        }

        public bool IsRun
        {
            get { return mIsRun; }
        }

        public float Begin
        {
            get { return mBegin; }
        }

        public float End
        {
            get { return mEnd; }
        }

        public float Duration
        {
            get { return mDuration; }
        }

        public Vector2 Position
        {
            get { return transform.position; }
        }

        /// <summary>
        /// Compares only the stored endpoints, not the current position, so it is true before any
        /// run, when both are zero.
        /// </summary>
        public bool InTarget
        {
            get { return Mathf.Approximately(mBegin, mEnd); }
        }

        /// <summary>
        /// Removing before adding keeps each handler registered at most once, however many times it
        /// is subscribed.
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

        public event MoverFlipHandler FlipEvent
        {
            add
            {
                mFlipEvent -= value;
                mFlipEvent += value;
            }
            remove
            {
                mFlipEvent -= value;
            }
        }

        /// <summary>
        /// Both values of isLeftDirectionStart give a coefficient of 1 in Flip, so the object
        /// starts at scale.x = 1, in its authored facing.
        /// </summary>
        void Awake()
        {
            Flip(isLeftDirectionStart);
        }

        void Start()
        {
        }

        void OnDestroy()
        {
            mStartEvent = null;
            mStopEvent = null;
            mChangeEvent = null;
            mFlipEvent = null;
        }

        /// <summary>
        /// Frames advance the run only while it is running and not paused; Stop or arrival clears
        /// mIsRun.
        /// </summary>
        void Update()
        {
            if (mIsRun && !mIsPause)
                Update(Time.deltaTime);
        }

        public void SetPosition(Vector2 pos)
        {
            transform.position = new Vector3(pos.x, pos.y, 0);
        }

        /// <summary>
        /// Replaces the whole local scale with (±1, 1, 1), so any other scale on this transform is
        /// lost, and fires FlipEvent only when the scale actually changes.
        /// </summary>
        public void Flip(bool isLeft)
        {
            int coef = (isLeftDirectionStart ? 1 : -1) * (isLeft ? 1 : -1);
            var scale = new Vector3(coef, 1, 1);
            if (transform.localScale != scale)
            {
                transform.localScale = new Vector3(coef, 1, 1);
                if (mFlipEvent != null)
                    mFlipEvent(this, isLeft);
            }
        }

        /// <summary>
        /// Moves by deltas added to the current position rather than setting begin + ratio ×
        /// distance. Example: begin 0, end 400, speed 200 gives a rate of 0.005 per second, so a
        /// 0.5 s frame adds 0.0025 to the ratio and moves 400 × 0.0025 = 1 unit.
        /// </summary>
        void Update(float theDelta)
        {
            float dx = mSpeedCoef * theDelta;
            float p = mRatio;
            mRatio += dx;
            if (mRatio >= 1)
            {
                mIsRun = false;
                // On the last frame, only the remaining share (1 − previous ratio) is applied, so
                // the run ends at the full distance instead of overshooting.
                float d = (mEnd - mBegin) * (1 - p);
                transform.position += new Vector3(d, 0, 0);
                if (mChangeEvent != null)
                    mChangeEvent(this);
                if (mStopEvent != null)
                    mStopEvent(this);
            }
            else
            {
                float d = (mEnd - mBegin) * (dx);
                transform.position += new Vector3(d, 0, 0);
                if (mChangeEvent != null)
                    mChangeEvent(this);
            }
        }

        public bool MoveTo(float theX, bool theLookForward = true)
        {
            float begin = transform.position.x;
            float end = theX;
            mLookForward = theLookForward;
            return Start(begin, end);
        }

        public bool MoveDistance(float theDistance, bool theLookForward = true)
        {
            float begin = transform.position.x;
            float end = begin + theDistance;
            mLookForward = theLookForward;
            return Start(begin, end);
        }

        /// <summary>
        /// Returns false without changing state or raising events when a run is active or the
        /// endpoints are nearly equal. The second check also keeps distance from being zero in the
        /// divisions below.
        /// </summary>
        public bool Start(float theBegin, float theEnd)
        {
            if (mIsRun)
                return false;
            if (Mathf.Approximately(theEnd, theBegin))
                return false;
            float distance = Mathf.Abs(theEnd - theBegin);
            mBegin = theBegin;
            mEnd = theEnd;
            // Duration and rate are reciprocal: distance 400 at speed 200 gives a duration of 200
            // and a rate of 0.005, and 0.005 × 200 = 1. The position therefore moves at speed ×
            // 0.01 units per second.
            mDuration = distance * 100 / mSpeed;
            mSpeedCoef = mSpeed * 0.01f / distance;
            mRatio = 0;
            mIsRun = true;
            UpdateLookDirection();
            if (mStartEvent != null)
                mStartEvent(this);
            return true;
        }

        /// <summary>
        /// When looking forward the object faces left if it is moving left (begin &gt; end);
        /// otherwise it faces away from its direction of travel.
        /// </summary>
        public void UpdateLookDirection()
        {
            Flip(mLookForward ? mBegin > mEnd : mBegin < mEnd);
        }

        /// <summary>
        /// True when the facing matches the side the target is on. At equal x the target does not
        /// count as being to the left, so only a right-facing object looks on it.
        /// </summary>
        public bool IsLookOnTarget(GameObject theTarget)
        {
            if (theTarget == null)
                return false;
            return IsFactingLeft == transform.position.x > theTarget.transform.position.x;
        }

        public bool IsLookOnTarget(float target_position_x)
        {
            return IsFactingLeft == transform.position.x > target_position_x;
        }


        /// <summary>
        /// Ends the run where it stands without moving to the end point; StopEvent fires only if a
        /// run was active.
        /// </summary>
        public void Stop()
        {
            if (mIsRun)
            {
                mIsRun = false;
                if (mStopEvent != null)
                    mStopEvent(this);
            }
        }
    }
}
