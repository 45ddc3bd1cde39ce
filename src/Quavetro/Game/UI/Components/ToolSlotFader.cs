/*
 * Scales a tool slot up to full size to show it and down to zero to hide it, using two DOTween
 * tweens that are built once, kept paused and replayed. Both tweens run on unscaled time. The
 * object is switched on when either tween starts and switched off when the shrink completes.
 */
using DG.Tweening;
using UnityEngine;

namespace Quavetro.Game.UI.Components {
  public class ToolSlotFader : TweenFader {
    public ToolSlotFader() {
    }

    protected override void OnExpose() {
      // AutoKill off keeps the tween alive for replays, SetUpdate(true) makes it ignore
      // Time.timeScale, and Pause stops it from playing on creation.
      mFadeInTween = transform.DOScale(Vector3.one, mFadeInDuration).SetAutoKill(false).SetUpdate(true).OnPlay(OnFadeInStart).OnComplete(OnFadeInComplete).Pause();
      // The fade-out is a Sequence, so the 3-second interval runs before the shrink and counts
      // toward its length.
      mFadeOutTween = DOTween.Sequence().AppendInterval(3f).Append(transform.DOScale(Vector3.zero, mFadeOutDuration)).SetAutoKill(false).SetUpdate(true).OnPlay(OnFadeOutStart).OnComplete(OnFadeOutComplete).Pause();
    }

    protected override void InitBeforeStartFadeIn() {
      var aTweener = mFadeInTween as Tweener;
      if (aTweener != null) {
        // Moves the start to the current scale so a fade-in that interrupts a shrink grows from
        // where the shrink stopped; -1 keeps the duration.
        aTweener.ChangeStartValue(transform.localScale, -1f);
      }
    }

    protected override void InitBeforeStartFadeOut() {
    }

    protected override void OnFadeInStart() {
      base.OnFadeInStart();
      if (!gameObject.activeSelf) {
        gameObject.SetActive(true);
      }
    }

    protected override void OnFadeOutStart() {
      base.OnFadeOutStart();
      // The object is also switched on at fade-out start, so it stays visible through the wait and
      // the shrink.
      if (!gameObject.activeSelf) {
        gameObject.SetActive(true);
      }
    }

    protected override void OnFadeInComplete() {
      base.OnFadeInComplete();
    }

    protected override void OnFadeOutComplete() {
      base.OnFadeOutComplete();
      if (gameObject.activeSelf) {
        gameObject.SetActive(false);
      }
    }
  }
}
