/*
 * Tints the scene camera's ShadowsMidtonesHighlights post-effect by blending a night color set
 * into a day color set, following the day cycle clock. While the current land is in drought, it
 * also shifts the day set toward drought colors. OnExpose resolves the services and subscribes to
 * timer ticks and, through UpdateLand, to the land's drought events. It also builds two paused
 * sequences: one fades the day colors to the drought set, the other back to Translucent. Timer
 * ticks and running fades invalidate state, and OnUpdateState then enables the effect and writes
 * the blended colors.
 */
using System;
using UnityEngine;
using Engine;
using Engine.Components;
using Engine.Attributes;
using Quavetro.Game.Utils;
using Quavetro.Game.Lands;
using DG.Tweening;
using Colorful;

namespace Quavetro.Game.Components
{
    public class DayCycleEffect : StateComponent
    {
        public const float DroughtFadeDuration = 5;

        /// <summary>
        /// Default for every color slot: white at half alpha. The drought fade-out also returns the
        /// day colors to this value.
        /// </summary>
        public static readonly Color Translucent = new Color(1, 1, 1, 0.5F);

        [SerializeField]
        [FieldName("Night Shadows Color")]
        private Color mNightShadowsColor = Translucent;

        [SerializeField]
        [FieldName("Night Midtones Color")]
        private Color mNightMidtonesColor = Translucent;

        [SerializeField]
        [FieldName("Night Highlights Color")]
        private Color mNightHighlightsColor = Translucent;

        [SerializeField]
        [FieldName("Drought Shadows Color")]
        private Color mDroughtShadowsColor = Translucent;

        [SerializeField]
        [FieldName("Drought Midtones Color")]
        private Color mDroughtMidtonesColor = Translucent;

        [SerializeField]
        [FieldName("Drought Highlights Color")]
        private Color mDroughtHighlightsColor = Translucent;

        /// <summary>
        /// Day end of the blend. It is not serialized, because Start and the drought sequences
        /// overwrite it at run time through the accessors below.
        /// </summary>
        private Color mDayShadowsColor = Translucent;

        private Color mDayMidtonesColor = Translucent;

        private Color mDayHighlightsColor = Translucent;

        /// <summary>
        /// Last blend factor from GetTimeRatio, 0 for full night and 1 for full day, cached so that
        /// ticks with no change skip invalidation.
        /// </summary>
        private float mTimeRatio;
        private Tween mDrougthFadeOutTween;
        private Tween mDrougthFadeInTween;

        private SceneLoader mSceneLoader;
        private DayCycleManager mGameTimer;
        private Camera mSceneCamera;
        private LandManager mLands;
        private LandGroup mLand;
        private ShadowsMidtonesHighlights mPostEffect;

        /// <summary>
        /// Hours spent ramping between night and day; 1 when no DayCycleManager was resolved.
        /// </summary>
        public float TransitionDuration
        {
            get
            {
                return (mGameTimer != null) ?
                    mGameTimer.Settings.DayNightTransitionDuration : 1;
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();

            // Each TryResolve leaves its field null when the service is missing, and the code
            // below checks for null before use.
            DContainer.TryResolve<SceneLoader>(out mSceneLoader);
            DContainer.TryResolve<DayCycleManager>(out mGameTimer);
            DContainer.TryResolve<LandManager>(out mLands);
            DContainer.TryResolveNamed<Camera>("SceneCamera", out mSceneCamera);

            if (mGameTimer != null)
            {
                mGameTimer.OnUpdate += OnGameTimerUpdate;
            }

            UpdateLand();

            if (mSceneCamera != null)
            {
                mPostEffect = mSceneCamera.GetComponent<ShadowsMidtonesHighlights>();

                if (mPostEffect != null)
                {
                    // Target colors are passed by value, so later edits to the drought fields do
                    // not reach these sequences. SetAutoKill(false) keeps each sequence alive for
                    // repeated Restart calls, Pause keeps it idle until a drought event, and
                    // OnUpdate(InvalidateState) reapplies the colors on every animated frame.
                    mDrougthFadeOutTween = DOTween.Sequence()
                        .Append(DOTween.To(GetDayShadows, SetDayShadows, Translucent, DroughtFadeDuration))
                        .Join(DOTween.To(GetDayMidtones, SetDayMidtones, Translucent, DroughtFadeDuration))
                        .Join(DOTween.To(GetDayHighlights, SetDayHighlights, Translucent, DroughtFadeDuration))
                        .OnUpdate(InvalidateState)
                        .SetAutoKill(false)
                        .Pause();

                    mDrougthFadeInTween = DOTween.Sequence()
                        .Append(DOTween.To(GetDayShadows, SetDayShadows, mDroughtShadowsColor, DroughtFadeDuration))
                        .Join(DOTween.To(GetDayMidtones, SetDayMidtones, mDroughtMidtonesColor, DroughtFadeDuration))
                        .Join(DOTween.To(GetDayHighlights, SetDayHighlights, mDroughtHighlightsColor, DroughtFadeDuration))
                        .OnUpdate(InvalidateState)
                        .SetAutoKill(false)
                        .Pause();
                }
            }
        }

        protected override void OnDispose()
        {
            // Unsubscribing from the timer and the land stops the handlers from running on a
            // disposed component, and disabling the post-effect removes the tint from the camera.
            mSceneLoader = null;

            if (mGameTimer != null)
            {
                mGameTimer.OnUpdate -= OnGameTimerUpdate;
                mGameTimer = null;
            }

            mLands = null;

            if (mLand != null)
            {
                mLand.DroughtStartEvent -= OnLandDroughtStart;
                mLand.DroughtStopEvent -= OnLandDroughtStop;
                mLand = null;
            }

            mSceneCamera = null;

            if (mPostEffect != null)
            {
                mPostEffect.enabled = false;
                mPostEffect = null;
            }

            if (mDrougthFadeOutTween != null)
            {
                mDrougthFadeOutTween.Kill();
                mDrougthFadeOutTween = null;
            }

            if (mDrougthFadeInTween != null)
            {
                mDrougthFadeInTween.Kill();
                mDrougthFadeInTween = null;
            }

            base.OnDispose();
        }

        protected virtual void Start()
        {
            // If the land is already in drought at start, the day colors jump straight to the
            // drought set without the fade. With no land they keep their current values.
            mDayShadowsColor = (mLand == null || !mLand.Drought) ?
                mDayShadowsColor : mDroughtShadowsColor;
            mDayMidtonesColor = (mLand == null || !mLand.Drought) ?
                mDayMidtonesColor : mDroughtMidtonesColor;
            mDayHighlightsColor = (mLand == null || !mLand.Drought) ?
                mDayHighlightsColor : mDroughtHighlightsColor;

            // Seeds the cached ratio so the first state update uses the current hour rather than
            // the default 0.
            mTimeRatio = GetTimeRatio();
            InvalidateState();
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();

            // The effect is switched on lazily at the first state update, once colors are being
            // computed.
            if (mPostEffect != null && !mPostEffect.enabled)
            {
                mPostEffect.enabled = true;
            }

            UpdateEffectColors();
        }

        private void OnGameTimerUpdate(DayCycleManager theGameTimer, float theDelta)
        {
            float aRatio = GetTimeRatio();
            // Uses an exact comparison: any change to the ratio, or a drought fade still playing,
            // triggers a repaint. In steady day or night with no fade, nothing is invalidated.
            if (!mTimeRatio.Equals(aRatio) ||
                ((mDrougthFadeOutTween != null) && mDrougthFadeOutTween.IsPlaying()) ||
                ((mDrougthFadeInTween != null) && mDrougthFadeInTween.IsPlaying()))
            {
                mTimeRatio = aRatio;
                InvalidateState();
            }
        }

        private void OnLandDroughtStart(LandGroup theLand)
        {
            // Pausing the opposite sequence first keeps both from writing the same day color
            // fields at once. The fade-in then restarts from its beginning, including any delay.
            if (mDrougthFadeOutTween != null)
            {
                mDrougthFadeOutTween.Pause();
            }

            if (mDrougthFadeInTween != null)
            {
                mDrougthFadeInTween.Restart(true, -1);
            }
        }

        private void OnLandDroughtStop(LandGroup theLand)
        {
            // Mirror of drought start: stop the fade-in, then replay the fade-out toward
            // Translucent.
            if (mDrougthFadeInTween != null)
            {
                mDrougthFadeInTween.Pause();
            }

            if (mDrougthFadeOutTween != null)
            {
                mDrougthFadeOutTween.Restart(true, -1);
            }
        }

        public void UpdateLand()
        {
            // Without a LandManager no land is tracked, and drought events never arrive.
            if (mLands == null)
            {
                return;
            }

            // Returns early when the tracked group already belongs to the scene loader's current
            // land, so its events are not subscribed a second time.
            if ((mLand != null) && (mLand.Land == mSceneLoader.CurrentLand))
            {
                return;
            }

            // Detaches from the previous group so its drought events no longer reach this
            // component.
            if (mLand != null)
            {
                mLand.DroughtStartEvent -= OnLandDroughtStart;
                mLand.DroughtStopEvent -= OnLandDroughtStop;
            }

            // When Get returns null, no drought events are subscribed until the next call.
            mLand = mLands.Get(mSceneLoader.CurrentLand);

            if (mLand != null)
            {
                mLand.DroughtStartEvent += OnLandDroughtStart;
                mLand.DroughtStopEvent += OnLandDroughtStop;
            }
        }

        public void UpdateEffectColors()
        {
            // Color.Lerp clamps the factor to 0..1. At mTimeRatio 0.25, each channel is 75% night
            // color plus 25% day color. Each property is written only when the value differs.
            Color aShadowsColor = Color.Lerp(mNightShadowsColor,
                mDayShadowsColor, mTimeRatio);
            if ((mPostEffect != null) && (aShadowsColor != mPostEffect.Shadows))
            {
                mPostEffect.Shadows = aShadowsColor;
            }

            Color aMidtonesColor = Color.Lerp(mNightMidtonesColor,
                mDayMidtonesColor, mTimeRatio);
            if ((mPostEffect != null) && (aMidtonesColor != mPostEffect.Midtones))
            {
                mPostEffect.Midtones = aMidtonesColor;
            }

            Color aHighlightsColor = Color.Lerp(mNightHighlightsColor,
                mDayHighlightsColor, mTimeRatio);
            if ((mPostEffect != null) && (aHighlightsColor != mPostEffect.Highlights))
            {
                mPostEffect.Highlights = aHighlightsColor;
            }
        }

        private float GetTimeRatio()
        {
            // Without a timer the ratio is 1, so the effect shows the day colors.
            if (mGameTimer == null)
            {
                return 1;
            }

            float aTime = mGameTimer.DayHour;
            // Dawn ramp: with TransitionDuration 2, DayHour 1 gives 1 / 2 = 0.5, rising to 1 at
            // hour 2.
            if ((aTime >= 0) && (aTime <= TransitionDuration))
            {
                return Mathf.Clamp01(aTime / TransitionDuration);
            }
            else if ((aTime >= mGameTimer.DayHourCount) &&
                (aTime <= (mGameTimer.DayHourCount + TransitionDuration)))
            {
                // Dusk ramp mirrors dawn: with DayHourCount 12 and TransitionDuration 2, DayHour
                // 13 gives 1 - (13 - 12) / 2 = 0.5, and hour 14 gives 0.
                return 1 - Mathf.Clamp01((aTime - mGameTimer.DayHourCount) / TransitionDuration);
            }

            // Outside both ramps, the ratio snaps to 1 in daytime and to 0 otherwise.
            return mGameTimer.IsDaytime ? 1 : 0;
        }

        /// <summary>
        /// These accessor pairs give the DOTween sequences read and write access to the day color
        /// fields.
        /// </summary>
        private Color GetDayShadows()
        {
            return mDayShadowsColor;
        }

        private void SetDayShadows(Color theColor)
        {
            mDayShadowsColor = theColor;
        }

        private Color GetDayMidtones()
        {
            return mDayMidtonesColor;
        }

        private void SetDayMidtones(Color theColor)
        {
            mDayMidtonesColor = theColor;
        }

        private Color GetDayHighlights()
        {
            return mDayHighlightsColor;
        }

        private void SetDayHighlights(Color theColor)
        {
            mDayHighlightsColor = theColor;
        }
    }
}
