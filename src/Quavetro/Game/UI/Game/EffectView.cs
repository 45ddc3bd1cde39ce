/*
 * Groups stacked effects that share one DataId into a single icon view with a count, a progress
 * fill and a tooltip. AddEffect accepts an effect only when the view is empty or the DataId
 * matches, subscribes to its StopEvent and fades the view in. Each stop removes that effect. Once
 * the list is empty, the view fades out and raises StopEvent when the fade completes, or raises it
 * at once if there is no EffectFader. OnUpdateState redraws from the most recently added effect,
 * while a TimeQuant advanced in Update refreshes only the progress fill. OnExpose resets the index
 * and id and hooks the quant and fader; OnDispose unhooks them.
 */
using Quavetro.Game.Rpgs;
using Engine;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.Graphics;
using Engine.UI;
using Engine.UI.Components;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Quavetro.Game.UI.Components;

namespace Quavetro.Game.UI.Game
{
    public class EffectView : StateComponent
    {
        public delegate void EventHandler(EffectView theEffectView);

        [HideInInspector]
        public int Index = -1;

        /// <summary>
        /// Not reset when the last effect stops, so EffectDataId keeps reporting the old id until
        /// the next OnExpose or accepted effect.
        /// </summary>
        string mEffectDataId = "NULL";
        List<Effect> mEffects = new List<Effect>();
        [FieldName("Icon Image")]
        [SerializeField]
        Image mIconImage;

        [SerializeField]
        [FieldName("Amount Label")]
        TextLabel mAmountLabel;
        [SerializeField]
        [FieldName("Progress Image")]
        Image mProgressImage;
        [SerializeField]
        [FieldName("Default Effect Sprite")]
        Sprite mDefaultEffectSprite;
        [SerializeField]
        [FieldName("Tooltip Owner")]
        TooltipOwner mTooltipOwner;

        TimeQuant mQuant = new TimeQuant(1f, true);
        EffectFader mEffectFader;
        event EventHandler mStopEvent;

        protected SpriteContainer mSprites;

        public EffectView()
        {
            // Resolved once in the constructor; if nothing is returned, GetEffectSprite falls back
            // to the default sprite.
            mSprites = DContainer.ResolveNamed<SpriteContainer>("EffectSprites");
        }

        public string EffectDataId
        {
            get
            {
                return mEffectDataId;
            }
        }


        public Effect LastEffect
        {
            get
            {
                // The newest effect still in the list drives the icon, the progress fill and the
                // tooltip.
                return mEffects.Count > 0 ? mEffects[mEffects.Count - 1] : null;
            }
        }


        public event EventHandler StopEvent
        {
            add
            {
                // Removing before adding keeps each handler registered at most once, even if it is
                // subscribed repeatedly.
                mStopEvent -= value;
                mStopEvent += value;
            }
            remove
            {
                mStopEvent -= value;
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            Index = -1;
            mQuant.QuantEvent += OnQuant;

            mEffectDataId = "NULL";
            mEffectFader = GetComponent<EffectFader>();
            if (mEffectFader != null)
            {
                mEffectFader.FadeOutCompleteEvent += OnFadeOutCompleted;
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            RemoveAllEffect();
            mQuant.QuantEvent -= OnQuant;
            if (mEffectFader != null)
            {
                mEffectFader.FadeOutCompleteEvent -= OnFadeOutCompleted;
                mEffectFader = null;
            }
        }

        protected override void Update()
        {
            mQuant.Update(Time.deltaTime);
            base.Update();
        }

        protected override void OnUpdateState()
        {
            if (mAmountLabel != null)
            {
                // Three stacked effects show "x3"; an empty view shows no text.
                mAmountLabel.Text = mEffects.Count > 0 ? "x" + mEffects.Count.ToString() : string.Empty;
            }
            var lEffect = LastEffect;
            if (mIconImage != null)
            {
                // The icon is replaced only when a sprite is found, so with no effects the
                // previous icon stays in place.
                var lSprite = GetEffectSprite();
                if (lSprite != null)
                {
                    mIconImage.sprite = GetEffectSprite();
                    mIconImage.SetNativeSize();
                }
            }

            if (mProgressImage != null)
            {
                mProgressImage.fillAmount = lEffect != null ? lEffect.Ratio : 0f;
            }
            if (mTooltipOwner != null)
            {
                // The pooled builder is returned right after use; with no effect or no data, the
                // tooltip becomes an empty string.
                var lStringBuilder = StringBuilderPool.Singleton.Allocate();
                if (lEffect != null && lEffect.Data != null)
                {
                    lEffect.Data.FormatDescription(lStringBuilder);
                }
                mTooltipOwner.Text = lStringBuilder.ToString();
                StringBuilderPool.Singleton.Free(lStringBuilder);
            }
        }

        public bool AddEffect(Effect theEffect)
        {
            // An empty view accepts any effect and adopts its id. A view holding effects with
            // DataId A rejects one with B but stacks another A.
            if (theEffect == null || (theEffect.DataId != mEffectDataId && mEffects.Count > 0))
            {
                return false;
            }
            mEffectDataId = theEffect.DataId;

            // This subscription lets OnEffectStop remove the effect; both OnEffectStop and
            // RemoveAllEffect detach it again.
            theEffect.StopEvent += OnEffectStop;
            mEffects.Add(theEffect);
            InvalidateState();
            if (mEffectFader != null)
            {
                mEffectFader.FadeIn();
            }
            return true;
        }

        public void RemoveAllEffect()
        {
            // Only detaches and clears; it does not invalidate the state, start a fade or raise
            // StopEvent.
            for (int i = 0; i < mEffects.Count; i++)
            {
                Effect lEffect = mEffects[i];
                if (lEffect != null)
                {
                    lEffect.StopEvent -= OnEffectStop;
                }
            }
            mEffects.Clear();
        }


        public Sprite GetEffectSprite(string theIconName)
        {
            // Either a missing container or a missing sprite name yields mDefaultEffectSprite.
            Sprite lSprite = mSprites != null ? mSprites.GetSprite(theIconName) : mDefaultEffectSprite;
            return lSprite != null ? lSprite : mDefaultEffectSprite;
        }

        public Sprite GetEffectSprite()
        {
            var effect = LastEffect;
            if (effect == null)
            {
                return null;
            }
            Debug.Log("GetEffectSprite icon " + effect.IconName);
            return GetEffectSprite(effect.IconName);
        }

        /// <summary>
        /// Must be started as a coroutine. It waits the same 0.3 seconds whether or not a fader
        /// exists, then hides and disposes the view.
        /// </summary>
        public IEnumerator _RemoveView()
        {
            var lFader = GetComponent<EffectFader>();
            if (lFader != null)
            {
                lFader.FadeOut();
            }
            yield return new WaitForSeconds(0.3f);
            gameObject.SetActive(false);
            Dispose();
        }

        void OnQuant(float theDelta)
        {
            if (mProgressImage != null)
            {
                var lEffect = LastEffect;
                mProgressImage.fillAmount = lEffect != null ? lEffect.Ratio : 0f;
            }
        }

        void OnEffectStop(Effect theEffect)
        {
            if (theEffect != null)
            {
                theEffect.StopEvent -= OnEffectStop;
                mEffects.Remove(theEffect);
                InvalidateState();
            }
            // Checked even for a null argument, so an empty view still fades out or reports the
            // stop.
            if (mEffects.Count == 0)
            {
                if (mEffectFader != null)
                {
                    mEffectFader.FadeOut();
                }
                else
                {
                    if (mStopEvent != null)
                    {
                        mStopEvent(this);
                    }
                }
            }
        }

        void OnFadeOutCompleted(TweenFader theTweenFader)
        {
            // The count is checked again because an effect added during the fade calls FadeIn, and
            // the view then stays without raising StopEvent.
            if (mStopEvent != null && mEffects.Count == 0)
            {
                mStopEvent(this);
            }

        }
    }
}
