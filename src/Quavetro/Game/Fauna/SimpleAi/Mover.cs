/*
 * Moves the owning creature's x coordinate linearly from a start point to an end point. A progress
 * ratio grows from 0 to 1 by a per-second coefficient derived from distance and speed. Start and
 * stop are reported to the owning CreatureAi, which ties the movement to the current action's
 * lifetime. A move ends either by arrival in Update or by an explicit Stop.
 */
using Quavetro.Game.Rpgs;
using UnityEngine;

namespace Quavetro.Game.Fauna.SimpleAi
{
    #region Mover
    [RequireComponent(typeof(Transform))]
    public class Mover
    {
        private float mBegin;
        private float mEnd;
        /// <summary>
        /// Progress from 0 at the start point to 1 at the end point.
        /// </summary>
        private float mRatio;
        private float mSpeed;
        /// <summary>
        /// Fraction of the distance covered per unit of time.
        /// </summary>
        private float mSpeedCoef;
        private float mDuration;

        protected bool isFactingLeft;
        protected CreatureAi mAi;
        protected bool mIsRun;

        public Mover(CreatureAi theAi)
        {
            mAi = theAi;
        }

        public float Speed { get { return mSpeed; } set { mSpeed = value; } }
        public bool IsRun { get { return mIsRun; } }
        public float Duration { get { return mDuration; } }
        public float Target { get { return mEnd; } }

        public float Position
        {
            get
            {
                return mAi != null && mAi.Creature != null ? mAi.Creature.Position.x : 0.0f;
            }
            set
            {
                if (mAi != null && mAi.Creature != null)
                {
                    mAi.Creature.Position = new Vector2(value, mAi.Creature.Position.y);
                }
            }
        }

        public void Update(float theDelta)
        {
            if (!mIsRun)
            {
                return;
            }
            var delta = mSpeedCoef * theDelta;
            mRatio += delta;
            // On arrival the position snaps exactly to the end point before the AI is told.
            if (mRatio >= 1.0f)
            {
                mIsRun = false;
                Position = mEnd;
                if (mAi != null) mAi.OnMoverStop(this);
            }
            else
            {
                Position = mBegin + (mEnd - mBegin) * mRatio;
            }
        }

        /// <summary>
        /// Both helpers measure from the creature's current x.
        /// </summary>
        public bool MoveTo(float theX, float theSpeed = 0.0f) { var begin = Position; var end = theX; return Start(begin, end, theSpeed); }

        public bool MoveDistance(float theDistance, float theSpeed = 0.0f) { var begin = Position; var end = begin + theDistance; return Start(begin, end, theSpeed); }

        public bool Start(float theBegin, float theEnd, float theSpeed = 0.0f)
        {
            if (mIsRun)
            {
                return false;
            }
            // Zero-length moves are refused, so MoveTo and the AI's action both report false.
            if (Mathf.Approximately(theEnd, theBegin))
            {
                return false;
            }
            var distance = Mathf.Abs(theEnd - theBegin);
            // A zero speed argument keeps the previously set Speed.
            if (!Mathf.Approximately(theSpeed, 0.0f))
            {
                mSpeed = theSpeed;
            }
            mBegin = theBegin;
            mEnd = theEnd;
            // Distance is scaled by 100 against speed. For example, a distance of 5 at speed 100
            // gives a duration of 5 and a coefficient of 0.2, so the ratio reaches 1 after 5 time
            // units.
            mDuration = (distance * 100) / mSpeed;
            mSpeedCoef = mSpeed / (distance * 100);
            mRatio = 0.0f;
            mIsRun = true;
            if (mAi != null) mAi.OnMoverStart(this);
            return true;
        }

        public void Stop()
        {
            if (mIsRun)
            {
                mIsRun = false;
                if (mAi != null) mAi.OnMoverStop(this);
            }
        }

        /// <summary>
        /// Detaches the AI, so no further callbacks fire and Position reads 0.
        /// </summary>
        public void Dispose() { mAi = null; }
    };
    #endregion
}
