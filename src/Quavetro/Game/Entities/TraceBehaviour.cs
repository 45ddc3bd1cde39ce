/*
 * Fades a sprite's alpha from 0 up to 1. FadeIn resets the ratio and makes the sprite fully
 * transparent, then each Update raises the alpha until it reaches 1 and the fade stops.
 */
using UnityEngine;

namespace Quavetro.Game.Entities
{
    public class TraceBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Current alpha, kept in 0..1. mRatioSpeed is how much it rises per second.
        /// </summary>
        float mRatio;
        float mRatioSpeed;

        const float sFadeDuration = 1.0f;

        private SpriteRenderer mRenderer;

        bool mFadeRun;

        void Awake()
        {
            mRenderer = GetComponent<SpriteRenderer>();
        }

        // Update is called once per frame
        void Update()
        {

            if (mFadeRun)
            {
                if (mRatio < 1.0f)
                {
                    // With speed 1 the fade takes about one second, roughly 60 frames at a 1/60 s
                    // delta. Min keeps the last step from overshooting 1.
                    mRatio += Time.deltaTime * mRatioSpeed;
                    mRatio = Mathf.Min(1.0f, mRatio);
                    SetTransparency(mRatio);
                }
                else
                {
                    // Reached on the frame after the ratio hits 1. It ends the fade and writes
                    // alpha 1 once more.
                    mFadeRun = false;
                    SetTransparency(1.0f);
                }
            }
        }

        public void FadeIn()
        {
            mFadeRun = true;
            mRatio = 0.0f;
            mRatioSpeed = 1.0f;
            SetTransparency(0.0f);
        }

        private void SetTransparency(float theAlpha)
        {
            // Without a SpriteRenderer on the object, the fade still runs but changes nothing.
            if (mRenderer == null)
            {
                return;
            }
            Color aColor = mRenderer.color;
            aColor.a = theAlpha;
            mRenderer.color = aColor;
        }
    }
}
