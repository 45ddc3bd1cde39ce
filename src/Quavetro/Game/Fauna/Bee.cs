/*
 * Moves a bee between random points around its parent's position and targets offered by its hive,
 * one straight-line flight at a time. Start begins the first swarm flight, and each frame Update
 * first advances the current flight and then runs Decisionmaking. When a flight ends, OnStopMove
 * copies mState into mPrevState and sets mState to Undefined. Decisionmaking reacts only to that
 * Undefined state and picks the next flight from the previous one. After an attack the bee returns
 * to the swarm, and after a swarm flight it asks the hive for a target and attacks it if one is
 * returned.
 */
using UnityEngine;
using Quavetro.Game.Entities;

namespace Quavetro.Game.Fauna
{
    public partial class Bee : MonoBehaviour
    {
        /// <summary>
        /// Values are stored as bytes in mState and mPrevState; Undefined means the last flight has
        /// finished and a new one must be chosen.
        /// </summary>
        public enum State
        {
            Undefined = 0,
            FlyInSwamp = 1,
            AttackTarget = 2,
        }

        protected Beehive mBeehive;
        protected bool mRun;
        /// <summary>
        /// Progress along the current flight, from 0 at mBegin to 1 at mEnd.
        /// </summary>
        protected float mRatio;
        /// <summary>
        /// Fraction of the flight covered per second, that is speed divided by distance; for speed
        /// 2 over distance 4 it is 0.5, so the flight lasts 2 seconds.
        /// </summary>
        protected float mRatioSpeed;
        protected byte mState;
        protected byte mPrevState;
        protected Transform mTarget;

        #region MonoBehaviour
        
        private void Start()
        {
            FlyInSwarm();
        }

        private void Update()
        {
            UpdateMove(Time.deltaTime);
            // Runs after the move step so a flight that ended this frame gets a successor in the
            // same frame.
            Decisionmaking();
        }
        #endregion

        public void SetBeehive(Beehive theBeehive)
        {
            mBeehive = theBeehive;
        }

        #region Decision making

        protected void Decisionmaking()
        {
            if (mState == (byte)State.Undefined)
            {
                // Undefined has no case here, so a bee that never started a flight stays idle.
                switch ((State)mPrevState)
                {
                    case State.AttackTarget:
                        FlyInSwarm();
                        break;
                    case State.FlyInSwamp:
                        // Without a hive, or when the hive returns no target, the bee keeps flying
                        // in the swarm.
                        if (mBeehive != null)
                        {
                            mTarget = mBeehive.GetBeeTarget();
                            if (mTarget != null)
                            {
                                AttackTarget();
                                break;
                            }
                        }
                        FlyInSwarm();
                        break;
                }
            }
        }

        #endregion Decision making

        #region Moving

        protected bool StartMoveTo(Vector2 theTarget, float theSpeed)
        {
            // A running flight is never replaced; the false result makes callers leave mState
            // unchanged.
            if (mRun)
                return false;

            mRun = true;
            mBegin = transform.position;
            mEnd = theTarget;
            // If the target is the current position the distance is zero and the ratio speed
            // becomes infinite, so a positive frame delta ends the flight on the next update.
            mRatioSpeed = theSpeed / Vector2.Distance(mBegin, mEnd);
            mRatio = 0f;

            return true;
        }

        protected void UpdateMove(float theDelta)
        {
            if (mRun)
            {
                mRatio += mRatioSpeed * theDelta;
                if (mRatio >= 1f)
                {
                    mRun = false;
                    // Clamped so the bee lands exactly on mEnd instead of overshooting.
                    mRatio = 1f;
                }
                transform.position = Vector2.Lerp(mBegin, mEnd, mRatio);
                if (!mRun)
                {
                    // Called after the final position is set, so the next decision starts from the
                    // end point.
                    OnStopMove();
                }
            }
        }
        protected void OnStopMove()
        {
            mPrevState = mState;
            mState = (byte)State.Undefined;
        }

        #endregion Moving

        #region States

        /// <summary>
        /// Move in the scope of the swarm.
        /// </summary>
        protected void FlyInSwarm()
        {
            float anAngle = Random.Range(0, 2f * Mathf.PI);
            float aRadius = 1f;
            if (mBeehive != null)
            {
                aRadius = mBeehive.SwampRadius;
            }
            // A uniform random radius places more points near the centre than a uniform spread
            // over the disc would.
            aRadius = Random.Range(0, aRadius);
            // The circle is centred on the parent transform, which must exist, not on the hive;
            // for radius 2 and angle 0 the target is 2 units right of the parent.
            Vector2 aTarget = (Vector2)transform.parent.transform.position + new Vector2(aRadius * Mathf.Cos(anAngle),
                aRadius * Mathf.Sin(anAngle));
            // Swarm flights use speed 1 to 2, while attacks use the faster range 2 to 3.
            float aSpeed = Random.Range(1f, 2f);
            if (StartMoveTo(aTarget, aSpeed))
            {
                mState = (byte)State.FlyInSwamp;
            }
        }
        /// <summary>
        /// Attack target.
        /// </summary>
        protected void AttackTarget()
        {
            if (mTarget == null)
                return;
            // Aims 1.6 units above the target's position, a fixed offset that does not follow the
            // target while the bee is in flight.
            Vector2 aTarget = (Vector2)mTarget.position + new Vector2(0f, 1.6f);
            float aSpeed = Random.Range(2f, 3f);
            if (StartMoveTo(aTarget, aSpeed))
            {
                mState = (byte)State.AttackTarget;
            }
        }

        #endregion States
    }
}
