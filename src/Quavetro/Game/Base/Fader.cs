/*
 * Fades an object in or out over 0.7 seconds of unscaled time. It writes one alpha value to every
 * child SpriteRenderer and, when a child SkeletonAnimation exists, to the "_Light" float of a
 * material built with a custom shader. Awake finds the shader and collects the renderers.
 * StartFade installs the material and applies the starting alpha, and Update advances the fade
 * each frame. When the fade reaches 1, the fader raises EndEvent and then restores the skeleton's
 * default material. Because the time is unscaled, fades keep running when Time.timeScale is 0.
 */
using Engine.Components.Extenstions;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Base
{
    public class Fader : MonoBehaviour
    {
        public delegate void EventHandler(Fader theFader);

        public bool Running
        {
            get { return mRunning; }
        }

        public object Data
        {
            get { return mData; }
            set { mData = value; }
        }

        public FaderMode Mode
        {
            get { return mMode; }
        }

        public SkeletonAnimation Animation
        {
            get { return mAnimation; }
        }

        public Shader AnimationShader
        {
            get { return mAnimationShader; }
            set { mAnimationShader = value; }
        }

        public event Fader.EventHandler EndEvent
        {
            // Removing before adding means a handler is registered at most once, so it runs once
            // per finished fade however often it is added.
            add { this.mEndEvent -= value; this.mEndEvent += value; }
            remove { this.mEndEvent -= value; }
        }

        protected List<SpriteRenderer> mRenderers = new List<SpriteRenderer>();

        protected SkeletonAnimation mAnimation;
        protected Shader mAnimationShader;
        protected Material mAnimationMaterial;

        protected bool mRunning;

        protected FaderMode mMode;
        /// <summary>
        /// Fade progress from 0 to 1; mRatioSpeed is its growth per second, 1 / 0.7 ≈ 1.43.
        /// </summary>
        protected float mRatio;
        protected float mRatioSpeed;

        protected object mData;
        protected Fader.EventHandler mEndEvent;

        protected const float sFadeDuration = 0.7f; // Время затухания невидимок

        protected void Awake()
        {
            // The shader is found before Initialize runs; the AnimationShader setter can replace
            // it before a fade starts.
            mAnimationShader = Shader.Find("_Quavetro/BurnSkeleton");
            Initialize();
        }

        protected void OnDestroy()
        {
            mAnimationShader = null;
            mAnimation = null;
            mEndEvent = null;
            mData = null;
            mRenderers.Clear();
        }

        // Update is called once per frame
        protected void Update()
        {
            UpdateFade(Time.unscaledDeltaTime);
        }

        public void Initialize()
        {
            // Only renderers present when this runs are faded; children added later keep their own
            // alpha.
            mRenderers.AddRange(GetComponentsInChildren<SpriteRenderer>());

            // Получаем аниматор
            mAnimation = GetComponentInChildren<SkeletonAnimation>();
        }
        
        private void UpdateFade(float theDelta)
        {
            if (mRunning == false)
            {
                return;
            }

            // Example: at 60 frames per second a step is about 0.0167 × 1.43 ≈ 0.024, so the ratio
            // reaches 1 after about 42 frames.
            mRatio += theDelta * mRatioSpeed;
            mRatio = Math.Min(mRatio, 1.0f);

            UpdateState();

            if (mRatio >= 1.0f)
            {
                // EndEvent fires before StopFade, so handlers still see Running as true and the
                // fade mode still set, and a StartFade call made from a handler returns false.
                OnFadeEnd();
                StopFade();
            }
        }

        public bool StartFade(FaderMode theMode)
        {
            // A running fade must end or be stopped first; None is rejected because UpdateState
            // has no alpha rule for it.
            if (mRunning || theMode == FaderMode.None)
            {
                return false;
            }

            mRatioSpeed = 1.0f / sFadeDuration;
            mRatio = 0.0f;

            mRunning = true;
            mMode = theMode;

            if (mAnimation != null)
            {
                mAnimationMaterial = mAnimation.SetCustomShader(0, mAnimationShader);
            }
            else
            {
                mAnimationMaterial = null;
            }

            // Applying the state at once sets alpha 0 for a fade-in, or 1 for a fade-out, before
            // the first Update.
            UpdateState();
            return true;
        }

        public bool StopFade()
        {
            if (mRunning == false)
            {
                return false;
            }

            // Stopping early raises no EndEvent and leaves the alpha wherever the fade had
            // reached.
            OnFadeStop();
            return true;
        }

        void OnFadeEnd()
        {
            if (mEndEvent != null)
            {
                mEndEvent(this);
            }
        }

        void OnFadeStop()
        {
            mRunning = false;
            mMode = FaderMode.None;

            if (mAnimation != null)
            {
                mAnimation.RestoreDefaultMatterial(0);
            }
        }

        public void UpdateState()
        {
            switch (mMode)
            {
                case FaderMode.FadeIn:
                    {
                        SetAlpha(mRatio);
                        break;
                    }
                case FaderMode.FadeOut:
                    {
                        SetAlpha(1.0f - mRatio);
                        break;
                    }
            }
        }

        protected void SetAlpha(float theAlpha)
        {
            // Обновляем для всех спрайтов 
            foreach (SpriteRenderer renderer in mRenderers)
            {
                Color clr;

                clr = renderer.color;
                // Only alpha changes; each sprite keeps its own RGB.
                clr.a = theAlpha;
                renderer.color = clr;
            }

            // Обновляем для аниматора угли
            if(mAnimationMaterial != null)
            {
                mAnimationMaterial.SetFloat("_Light", theAlpha);
            }
        }

        public bool StartFadeIn()
        {
            return StartFade(FaderMode.FadeIn);
        }

        public bool StartFadeOut()
        {
            return StartFade(FaderMode.FadeOut);
        }
    }
}
