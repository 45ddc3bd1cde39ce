/*
 * Moves the bot along the x axis in a straight line. Start turns distance and speed into a
 * duration and a per-unit-time increment of a 0..1 ratio. Update advances that ratio and writes
 * the interpolated x to the bot, snapping to the end and notifying BotAi once the ratio reaches 1.
 * Stop also notifies BotAi. Dispose clears the BotAi link, after which Position reads 0 and no
 * callbacks are made.
 */
using UnityEngine;

namespace Quavetro.Game.Bot.SimpleAi
{
    public class Mover
    {        
        public delegate void MoverHandler(Mover theMover);

        protected BotAi mAi;
        protected bool mIsRun;

        protected MoverHandler mStartEvent;
        protected MoverHandler mStopEvent;

        private float mBegin;
        private float mEnd;
        private float mRatio;
        private float mSpeed;
        private float mSpeedCoef;
        private float mDuration = 0;
        
        public Mover(BotAi theAi)
        {
                mAi = theAi;
        }

        public float Speed
        {
            get { return mSpeed; }
            set { mSpeed = value; }
        }

        public bool IsRun { get { return mIsRun; } }

        public float Duration { get { return mDuration; } }
        
        public float Target { get { return mEnd; } }
        
        public float Position { get { return mAi != null && mAi.Bot != null ? mAi.Bot.Position.x : 0; } set { if (mAi != null && mAi.Bot != null) mAi.Bot.Position = new Vector2(value, mAi.Bot.Position.y); } }

        
        
        public event MoverHandler StartEvent
        {
            // The handler is removed before it is added, so subscribing the same handler twice
            // leaves one registration.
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

        
        public void Update(float theDelta)
        {
            if (!mIsRun)             {
                return;
            }

            // mSpeedCoef is the ratio gained per unit of delta, so the move finishes after
            // Duration units.
            float delta = mSpeedCoef * theDelta;
            mRatio += delta;
            if (mRatio >= 1)
            {
                mIsRun = false;
                Position = mEnd;
                if (mAi != null)
                {
                    mAi.OnMoverStop(this);
                }
            }
            else
            {
                // Linear interpolation: for begin 1, end 5 and ratio 0.25, x becomes 1 + 4 * 0.25
                // = 2.
                Position = mBegin + ((mEnd - mBegin) * mRatio);
            }
        }

        public bool MoveTo(float theX, float theSpeed = 0)
        {
            float begin = Position;
            float end = theX;
            return Start(begin, end, theSpeed);
        }

        public bool MoveDistance(float theDistance, float theSpeed = 0)
        {
            float begin = Position;
            float end = begin + theDistance;
            return Start(begin, end, theSpeed);
        }
        
        public bool Start(float theBegin, float theEnd, float theSpeed = 0)
        {
            // Rejects a new move while moving, and a zero-length move, so a MoveTo to the current
            // x starts nothing.
            if (mIsRun)
            {
                return false;
            }
            if (Mathf.Approximately(theEnd, theBegin))
            {
                return false;
            }
            float delta = Mathf.Abs(theEnd - theBegin);
            // A speed of 0 keeps the previous mSpeed for this move.
            if (!Mathf.Approximately(theSpeed, 0))
            {
                mSpeed = theSpeed;
            }
            mBegin = theBegin;
            mEnd = theEnd;
            // Distance is scaled by 100: for distance 2 and speed 50, duration is 200 / 50 = 4 and
            // the coefficient is 0.25, so four updates of 1 reach ratio 1.
            mDuration = (delta * 100) / mSpeed;
            mSpeedCoef = mSpeed / (delta * 100);
            mRatio = 0;
            mIsRun = true;
            if (mAi != null)
            {
                mAi.OnMoverStart(this);
            }
            return true;
        }

        public void Stop()
        {
            // Stopping an idle mover does nothing, so BotAi is notified only when a move is
            // actually cut short.
            if (mIsRun)
            {
                mIsRun = false;
                if (mAi != null)
                {
                    mAi.OnMoverStop(this);
                }
            }
        }

        public void Dispose()
        {
            mAi = null;
        }
    }
}
