/*
 * Fades a UI object by tweening the alpha of its CanvasGroup. The object is activated before a
 * fade-in and deactivated when a fade-out completes. Both tweens are built once in OnExpose and
 * reused.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Engine.Attributes;

namespace Quavetro.Game.UI.Components
{

    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupFader : TweenFader
    {
		private CanvasGroup mCanvasGroup;

		protected override void OnExpose ()
		{
			base.OnExpose ();

			mCanvasGroup = gameObject.GetComponent<CanvasGroup> ();
			if (mCanvasGroup != null) {
				// Turning auto-kill off and starting the tweens paused lets them be replayed.
				// SetUpdate(true) runs them on unscaled time, independent of Time.timeScale.
				mFadeInTween = mCanvasGroup.DOFade (1f, mFadeInDuration).SetAutoKill (false).OnPlay (OnFadeInStart).OnComplete (OnFadeInComplete).SetUpdate(true).Pause ();
				mFadeOutTween = mCanvasGroup.DOFade (0f, mFadeOutDuration).SetAutoKill (false).OnPlay (OnFadeOutStart).OnComplete (OnFadeOutComplete).SetUpdate(true).Pause ();
			}
		}
		
		protected override void OnFadeOutComplete ()
        {
			base.OnFadeOutComplete ();
            gameObject.SetActive(false);
		}

		protected override void InitBeforeStartFadeIn()
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
            }
            if (mCanvasGroup != null)
            {
                // A fresh fade-in starts from alpha 0, while the continue variant leaves alpha as
                // it is.
                mCanvasGroup.alpha = 0;
            }
        }

        protected override void InitBeforeContinueFadeIn()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

		protected override void InitBeforeStartFadeOut()
		{
            if (mCanvasGroup != null)
            {
                mCanvasGroup.alpha = 1;
            }
		}

        protected override void InitBeforeContinueFadeOut()
        {

        }

    }
}
