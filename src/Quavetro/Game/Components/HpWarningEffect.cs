/*
 * Darkens a vignette on the UI camera and makes it pulse while the player's HP ratio is below a
 * threshold. A looping yoyo tween drives mFlashingRatio between 0 and 1 over mFlashingPeriod and
 * calls OnUpdateState on each step. OnUpdateState sets the vignette darkness from HP and that
 * ratio. Start and every HP change call UpdateFlashingTween, which starts or pauses the tween and
 * switches the vignette on or off.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Engine;
using Engine.Components;
using Engine.Attributes;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using Colorful;

namespace Quavetro.Game.Components
{
    public class HpWarningEffect : StateComponent
    {
        [SerializeField]
        [FieldName("Threshold Hp Ratio")]
        private float mThresholdHpRatio = 0.75F;

        [SerializeField]
        [FieldName("Darkness for Hp Min")]
        private float mDarknessMin = 15;

        [SerializeField]
        [FieldName("Darkness for Hp Max")]
        private float mDarknessMax = 25;

        /// <summary>
        /// Fraction of the darkness removed at the peak of a flash: 0.5 halves it when
        /// mFlashingRatio reaches 1.
        /// </summary>
        [SerializeField]
        [FieldName("Flashing Range (0..1)")]
        private float mFlashingRange = 0.5F;

        [SerializeField]
        [FieldName("Flashing Period")]
        private float mFlashingPeriod = 1;

        private float mFlashingRatio;
        private Tween mFlashingTween;

        private IGameSession mGameSession;
        private Player mPlayer;
        private FastVignette mPostEffect;

        public float HpRatio
        {
            get
            {
                // With no player the ratio is 1, which stays above the default threshold of 0.75,
                // so no warning shows.
                return mPlayer != null ? mPlayer.HpRatio : 1;
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();

            DContainer.TryResolve<IGameSession>(out mGameSession);

            Camera aUiCamera = null;
            DContainer.TryResolveNamed<Camera>("UICamera", out aUiCamera);
            if (aUiCamera != null)
            {
                mPostEffect = aUiCamera.GetComponent<FastVignette>();
            }

            if (mGameSession != null)
            {
                mPlayer = mGameSession.Actors.Player;

                if (mPlayer != null)
                {
                    mPlayer.HpChanged += OnPlayerHpChanged;
                }
            }

            // Loops -1 repeats forever, and Yoyo runs from 0 to 1 and back. SetAutoKill(false)
            // keeps the tween reusable after Pause.
            mFlashingTween = DOTween.To(GetFlashingRatio, SetFlashingRatio, 1, mFlashingPeriod)
                .SetEase(Ease.InCubic)
                .SetLoops(-1, LoopType.Yoyo)
                .OnUpdate(OnUpdateState)
                .SetAutoKill(false)
                .Pause();
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            mGameSession = null;

            if (mPostEffect != null)
            {
                mPostEffect.enabled = false;
                mPostEffect = null;
            }

            if (mPlayer != null)
            {
                mPlayer.HpChanged -= OnPlayerHpChanged;
                mPlayer = null;
            }

            if (mFlashingTween != null)
            {
                mFlashingTween.Kill();
                mFlashingTween = null;
            }
        }

        protected virtual void Start()
        {
            UpdateFlashingTween();
            InvalidateState();
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();
            
            // Darkness is written only while the tween plays, so a paused tween leaves the last
            // value in place.
            if ((mPostEffect != null) && mPostEffect.enabled &&
                mFlashingTween.IsPlaying())
            {
                // Lower HP gives more darkness. With min 15, max 25 and HpRatio 0.5, the base is
                // 20. At flashing ratio 1 and range 0.5, it drops to 20 * (1 - 0.5) = 10.
                mPostEffect.Darkness = Mathf.Lerp(mDarknessMax, mDarknessMin, HpRatio) *
                    (1 - mFlashingRange * mFlashingRatio);
            }
        }

        private void OnPlayerHpChanged(Actor theActor)
        {
            UpdateFlashingTween();
        }

        private void UpdateFlashingTween()
        {
            if (HpRatio < mThresholdHpRatio)
            {
                // Restarting only when idle keeps repeated HP changes below the threshold from
                // resetting the pulse. The ratio is zeroed so each restart begins from full
                // darkness.
                if (!mFlashingTween.IsPlaying())
                {
                    mFlashingRatio = 0;
                    mFlashingTween.Restart(true, -1);
                }

                if ((mPostEffect != null) && !mPostEffect.enabled)
                {
                    mPostEffect.enabled = true;
                }
            }
            else
            {
                if (mFlashingTween.IsPlaying())
                {
                    mFlashingTween.Pause();
                }

                if ((mPostEffect != null) && mPostEffect.enabled)
                {
                    mPostEffect.enabled = false;
                }
            }
        }

        /// <summary>
        /// Folds a ratio in 0..2 into a triangle wave: 0.5 stays 0.5, 1.5 gives 1 - 0.5 = 0.5, and
        /// values past 2 clamp to 0.
        /// </summary>
        private float GetFlashingOscilation()
        {
            if (mFlashingRatio < 1)
            {
                return Mathf.Clamp01(mFlashingRatio);
            }

            return Mathf.Clamp01(1 - (mFlashingRatio - 1));
        }

        private float GetFlashingRatio()
        {
            return mFlashingRatio;
        }

        private void SetFlashingRatio(float theValue)
        {
            mFlashingRatio = theValue;
        }
    }
}
