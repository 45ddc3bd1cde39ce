/*
 * Moves a bullet in a straight line from a start point to an end point, one fixed step per frame,
 * and notifies listeners once it passes the end. Run picks the sprite, sets the path, rotation and
 * per-frame ratio step, then starts the motion. Update advances the ratio until it exceeds 1, then
 * fires StopEvent once and clears it. OnExpose returns the motion state to idle, and OnDispose
 * drops all subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Engine.Attributes;
using Engine.Components;

namespace Quavetro.Game.Entities
{
    public partial class BulletBehaviour : ResettableComponent
    {
        [FormerlySerializedAs("speed")]
        [SerializeField]
        [FieldName("Speed")]
        private float mSpeed = 0.1F;

        [SerializeField]
        [FieldName("Bullet Sprites")]
        [FormerlySerializedAs("bulletSprites")]
        private Sprite[] mBulletSprites;

        private float mRatio;
        private float mRatioSpeed;
        private bool mRun;

        public delegate void EventHandler(BulletBehaviour theBehaviour);

        /// <summary>
        /// Removing the handler before adding it keeps the same handler from being subscribed
        /// twice.
        /// </summary>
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

        private EventHandler mStopEvent;

        public BulletBehaviour()
        {
            mSpeed = 0.1F;
            mStartPosition = Vector2.zero;
            mEndPosition = Vector2.zero;
        }

        protected override void OnExpose()
        {
            base.OnExpose();

            mStartPosition = Vector2.zero;
            mEndPosition = Vector2.zero;
            mRatio = 0;
            mRatioSpeed = 0;
            mRun = false;
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            mStopEvent = null;
        }

        /// <summary>
        /// The step is not scaled by frame time, so the bullet moves mSpeed world units per frame.
        /// </summary>
        protected virtual void Update()
        {
            if (!mRun)
            {
                return;
            }

            mRatio += mRatioSpeed;
            if (mRatio <= 1f)
            {
                this.transform.position = Vector2.Lerp(mStartPosition, mEndPosition, mRatio);
            }
            else
            {
                // The bullet stays at its last interpolated position and is not snapped to the end
                // point when the ratio overshoots.
                mRun = false;

                if (mStopEvent != null)
                {
                    mStopEvent(this);
                    // Listeners are cleared after firing, so they must subscribe again for each
                    // Run.
                    mStopEvent = null;
                }
            }
        }

        public bool Run(string theId, Vector2 theStartPosition, Vector2 theEndPosition, float theSpeed = 0)
        {
            var aSpriteRenderer = this.GetComponent<SpriteRenderer>();
            if (aSpriteRenderer != null)
            {
                aSpriteRenderer.sprite = GetSprite(theId);
            }

            // A speed of 0 keeps the current mSpeed.
            if (!theSpeed.Equals(0))
            {
                mSpeed = theSpeed;
            }

            mStartPosition = theStartPosition;
            mEndPosition = theEndPosition;

            var aDirection = (Vector3)(mEndPosition - mStartPosition);
            this.transform.rotation = Quaternion.FromToRotation(Vector3.right, aDirection);

            float aMagnitude = aDirection.magnitude;
            // Dividing by the distance turns mSpeed into a per-frame ratio step. For example, a
            // speed of 0.1 over 5 units gives 0.02, so the ratio reaches 1 around frame 50. With
            // zero distance the step is 1, so the first frame lands on the end.
            if (!Mathf.Approximately(0, aMagnitude))
            {
                mRatioSpeed = mSpeed / aMagnitude;
            }
            else
            {
                mRatioSpeed = 1f;
            }

            mRatio = 0;
            mRun = true;

            return true;
        }

        private Sprite GetSprite(string theId)
        {
            // Sprites are matched by name with the "Bullet_" prefix; with no match the renderer's
            // sprite becomes null.
            theId = "Bullet_" + theId;
            if ((mBulletSprites != null) && (mBulletSprites.Length > 0))
            {
                foreach (var aChild in mBulletSprites)
                {
                    if (aChild.name == theId)
                    {
                        return aChild;
                    }
                }
            }

            return null;
        }
    }
}
