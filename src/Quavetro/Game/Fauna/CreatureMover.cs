/*
 * Moves the object along the x axis from a start to an end position over time, mirroring its scale
 * to face the direction of travel. Start, directly or through MoveTo, MoveDistance or MoveUpdate,
 * stores the endpoints and a progress rate. Each unpaused frame, Update advances a ratio from 0
 * toward 1 and shifts the position by the matching share of the distance, finishing exactly at the
 * end. Subscribers hear of start, every step, pause, resume and stop through five events.
 */
using System;
using UnityEngine;

#pragma warning disable 67


namespace Quavetro.Game.Fauna
{
    public class CreatureMover : MonoBehaviour
    {
        public bool isLeftDirectionStart = true;

        protected bool isFactingLeft = false;

        /// <summary>
        /// The setter calls Flip only when the value actually changes.
        /// </summary>
        public bool IsFacingLeft {
            get { return isFactingLeft; }
            set
            {
                if (isFactingLeft != value) Flip(value);
            }
        }

        protected MoverHandler mStartEvent = null;
        protected MoverHandler mStopEvent = null;
        protected MoverHandler mChangeEvent = null;
        protected MoverHandler mPauseEvent = null;
        protected MoverHandler mContinueEvent = null;

        public delegate void MoverHandler(CreatureMover theMover);

        /// <summary>
        /// Each add removes the handler first, so subscribing the same delegate twice still leaves
        /// one copy that runs once per event; the other four events work the same way.
        /// </summary>
        public event MoverHandler StartEvent {
            add {
                mStartEvent -= value;
                mStartEvent += value;
            }
            remove { mStartEvent -= value; }
        }

        public event MoverHandler StopEvent {
            add {
                mStopEvent -= value;
                mStopEvent += value;
            }
            remove { mStopEvent -= value; }
        }

        public event MoverHandler PauseEvent {
            add {
                mPauseEvent -= value;
                mPauseEvent += value;
            }
            remove { mPauseEvent -= value; }
        }

        public event MoverHandler ContinueEvent {
            add {
                mContinueEvent -= value;
                mContinueEvent += value;
            }
            remove { mContinueEvent -= value; }
        }

        public event MoverHandler ChangeEvent {
            add {
                mChangeEvent -= value;
                mChangeEvent += value;
            }
            remove { mChangeEvent -= value; }
        }

        protected bool mIsRun = false;

        protected bool mIsPause = false;

        private float mBegin = 0f;

        private float mEnd = 0f;

        /// <summary>
        /// Share of the current move completed, growing from 0 until it reaches or passes 1 on the
        /// last step.
        /// </summary>
        private float mRatio = 0f;

        private float mSpeed = 0f;

        public float Speed
        {
            get { return mSpeed; }
            set { mSpeed = value; }
        }

        /// <summary>
        /// Ratio gained per unit of frame delta, the inverse of mDuration.
        /// </summary>
        private float mSpeedCoef = 0f;

        private float mDuration = 0f;

        public bool IsPause { get { return mIsPause; } }

        public bool IsRun { get { return mIsRun; } }

        public float Duration { get { return mDuration; } }

        public float Target { get { return mEnd; } }

        private void Awake()
        {
           isFactingLeft = isLeftDirectionStart;
        }

        private void Start()
        {
        }

        private void Update()
        {
            if ((mIsRun == true) && (IsPause == false))
            {
               
                    Update(Time.deltaTime);
                
            }
        }

        private void OnDestroy() {
            mChangeEvent = null;
            mStartEvent = null;
            mStopEvent = null;
            mPauseEvent = null;
            mContinueEvent = null;
        }

        private void Update(float theDelta)
        {
            // A zero delta, for example while Time.timeScale is 0, moves nothing and fires no
            // events.
            if (theDelta.Equals(0f) == true)
            {
                return;
            }

            var aCoef = mSpeedCoef * theDelta;

            var aRatio = mRatio;
            mRatio += aCoef;
            if (mRatio >= 1f) {
                mIsRun = false;
                // The last step moves only what remains: with the ratio at 0.9 before this frame
                // and a 2-unit move, it adds 2 * 0.1 = 0.2, landing on mEnd if nothing else moved
                // the object.
                var aDelta = (mEnd - mBegin) * (1f - aRatio);
                transform.position += new Vector3(aDelta, 0f, 0f);

                // mIsRun is already false here, so a StopEvent handler may call Start for a new
                // move.
                if (mChangeEvent != null) {
                    mChangeEvent(this);
                }

                if (mStopEvent != null) {
                    mStopEvent(this);
                }
            } else {
                var aDelta = (mEnd - mBegin) * aCoef;
                transform.position += new Vector3(aDelta, 0f, 0f);

                if (mChangeEvent != null) {
                    mChangeEvent(this);
                }
            }
        }

        public bool MoveTo(float theX, float theSpeed = 0f)
        {
            var aBegin = transform.position.x;
            var anEnd = theX;

            return Start(aBegin, anEnd, theSpeed);
        }

        /// <summary>
        /// Redirects even in mid-move: an unchanged target is ignored; otherwise clearing both
        /// flags lets Start accept a new move from the current position, and no StopEvent or
        /// ContinueEvent fires for the move that is abandoned.
        /// </summary>
        public void MoveUpdate(float x, float speed = 0f)
        {
            if (Mathf.Approximately(mEnd, x)) return;
            
            mIsRun = false;
            mIsPause = false;
            MoveTo(x, speed);
        }

        public bool MoveDistance(float theDistance, float theSpeed = 0f)
        {
            var aBegin = transform.position.x;
            var anEnd = aBegin + theDistance;

            return Start(aBegin, anEnd, theSpeed);
        }

        /// <summary>
        /// Returns false with no changes while a move is running.
        /// </summary>
        public bool Start(float theBegin, float theEnd, float theSpeed = 0f)
        {
            if (mIsRun == true)
            {
                return false;
            }

            // A zero-length move only turns the object; no endpoints are stored and no events
            // fire.
            if (Mathf.Approximately(theEnd, theBegin))
            {
                Flip(theBegin > theEnd);
                return false;
            }
            var aDistance = Mathf.Abs(theEnd - theBegin);
            // A speed argument of 0 keeps the Speed that was set earlier.
            if (Mathf.Approximately(theSpeed, 0f) == false)
            {
                mSpeed = theSpeed;
            }
            mBegin = theBegin;
            mEnd = theEnd;
            // Example: a distance of 2 at speed 50 gives mDuration 2 * 100 / 50 = 4 and mSpeedCoef
            // 0.25, so a 0.1 delta moves 2 * 0.025 = 0.05 along x.
            mDuration = (aDistance * 100f / mSpeed);
            mSpeedCoef = mSpeed / (aDistance * 100f);

            mRatio = 0f;
            mIsRun = true;

            // Faces left when the end lies at a smaller x than the start.
            Flip(theBegin > theEnd);

            if (mStartEvent != null) {
                mStartEvent(this);
            }
            return true;
        }

        /// <summary>
        /// Continue runs first, so a paused move is unpaused and ContinueEvent fires before
        /// StopEvent; the object stays wherever the move had reached.
        /// </summary>
        public void Stop()
        {
            if (mIsRun == true)
            {
                Continue();
                mIsRun = false;

                if (mStopEvent != null) {
                    mStopEvent(this);
                }
            }
        }

        /// <summary>
        /// Sets localScale to unit magnitude: when isLeftDirectionStart is true, facing left uses x
        /// scale 1 and facing right uses -1; otherwise the signs are swapped.
        /// </summary>
        public void Flip(bool isLeft)
        {
            if (isLeftDirectionStart) {
                isFactingLeft = isLeft;

                if (isFactingLeft) {
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else { 
                    transform.localScale = new Vector3(-1, 1, 1);
                }
            }
            else {
                isFactingLeft = isLeft;
                
                if (isFactingLeft)
                {
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                { 
                    transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }

        /// <summary>
        /// Succeeds only for a running move that is not paused; while paused, Update skips frames
        /// and mRatio is kept, so Continue resumes from the same point.
        /// </summary>
        public bool Pause()
        {
            if (mIsRun == false)
            {
                return false;
            }
            if (mIsPause == true)
            {
                return false;
            }

            mIsPause = true;
            if (mPauseEvent != null) {
                mPauseEvent(this);
            }
            return true;
        }

        public bool Continue()
        {
            if (mIsRun == false)
            {
                return false;
            }
            if (mIsPause == false)
            {
                return false;
            }

            mIsPause = false;
            if (mContinueEvent != null) {
                mContinueEvent(this);
            }
            return true;
        }
    }
}
