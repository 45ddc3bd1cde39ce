/*
 * Drives a scale-and-fade pop for a UI element that has a CanvasGroup. OnExpose builds two paused
 * DOTween sequences. Fade-in grows the element to full scale with an overshooting ease while alpha
 * rises to 1, both over 0.2s. Fade-out shrinks it to half scale over 0.3s while alpha drops to 0
 * in 0.2s. The Init methods reset scale and alpha to each tween's starting point so that every
 * play covers the full range.
 */
using DG.Tweening;
using Engine.Components;
using UnityEngine;

namespace Quavetro.Game.UI.Components
{
    /// <summary>
    /// 效果显示与消失
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class EffectFader : TweenFader
    {
        CanvasGroup mCanvasGroup;

        protected override void OnExpose()
        {
            mCanvasGroup = GetComponent<CanvasGroup>();

            // SetAutoKill(false) keeps each sequence alive after it completes so it can be
            // replayed, and SetUpdate(true) makes it run on unscaled time.
            mFadeInTween = DOTween.Sequence().Append(transform.DOScale(Vector3.one, .2f).SetEase(Ease.OutBack))
                                    .Join(mCanvasGroup.DOFade(1f, .2f))
                                    .SetAutoKill(false)
                                    .SetUpdate(true)
                                    .OnPlay(OnFadeInStart)
                                    .OnComplete(OnFadeInComplete)
                                    .Pause<Sequence>();

            mFadeOutTween = DOTween.Sequence().Append(transform.DOScale(Vector3.one * 0.5f, 0.3f).SetEase(Ease.OutBack))
                                    .Join(mCanvasGroup.DOFade(0f, .2f))
                                    .SetAutoKill(false)
                                    .SetUpdate(true)
                                    .OnPlay(OnFadeOutStart)
                                    .OnComplete(OnFadeOutComplete)
                                    .Pause<Sequence>();

        }

        protected override void InitBeforeStartFadeIn()
        {
            transform.localScale = Vector3.zero;
            // mCanvasGroup is only assigned in OnExpose, so it is still null if this runs before
            // exposure.
            if (mCanvasGroup != null)
            {
                mCanvasGroup.alpha = 0f;
            }
        }

        protected override void InitBeforeStartFadeOut()
        {
            transform.localScale = Vector3.one;
            if (mCanvasGroup != null)
            {
                mCanvasGroup.alpha = 1f;
            }
        }

    }
}
