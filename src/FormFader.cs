/*
 * Fades the attached CanvasGroup in or out over 0.3 seconds with two reusable paused tweens. Awake
 * must build them before ToggleForm runs, and each call restarts one tween and pauses the other.
 */
using UnityEngine;

using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class FormFader : MonoBehaviour
{
    private Tween animationFormOpen;
    private Tween animationFormClose;

    private CanvasGroup group;

    private void Awake()
    {
        this.group = base.GetComponent<CanvasGroup>();
        // Turning auto-kill off keeps the tween alive for repeated Restart calls, and
        // SetUpdate(true) runs it on unscaled time, so fades still play while timeScale is zero.
        this.animationFormOpen = this.group.DOFade(1.0f, 0.3f).SetEase(Ease.OutSine).Pause().SetAutoKill(false).SetUpdate(true).OnKill(delegate {
            this.animationFormOpen = null;
        });
        this.animationFormClose = this.group.DOFade(0.0f, 0.3f).SetEase(Ease.InSine).Pause().SetAutoKill(false).SetUpdate(true).OnKill(delegate {
            this.animationFormClose = null;
        });
    }

    public void ToggleForm(bool isActive)
    {
        if(isActive)
        {
            // Alpha is forced to zero so the fade-in always starts from fully transparent.
            this.group.alpha = 0.0f;

            this.animationFormOpen.Restart(true, -1f);
            this.animationFormClose.Pause();
        }
        else
        {
            this.animationFormOpen.Pause();
            this.animationFormClose.Restart(true, -1f);
        }
    }
}
