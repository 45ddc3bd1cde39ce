/*
 * Makes a sprite's alpha pulse in a loop while the component is enabled. It fades to one value
 * with a cubic ease-in, then to another with a cubic ease-out, and repeats. With the defaults,
 * alpha goes to 0 over 1 second, then back to 1 over 1 second.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Makes sure GetComponent in Awake finds a renderer.
/// </summary>
[RequireComponent(typeof (SpriteRenderer))]
public class SpriteTweenFadeInFadeOut : MonoBehaviour
{
    [SerializeField] private float fadeInDuration = 1;
    [SerializeField] private float fadeInEndValue;
    [SerializeField] private float fadeOutDuration = 1;
    [SerializeField] private float fadeOutEndValue = 1;
    private Sequence showTween;


    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        showTween = DOTween.Sequence();
        spriteRenderer = GetComponent<SpriteRenderer>();
        // AutoKill is off, so the sequence stays alive for OnEnable to restart it after each
        // disable; -1 makes it loop forever.
        showTween.Append(
            spriteRenderer.DOFade(fadeInEndValue, fadeInDuration)
                .SetEase(Ease.InCubic))
            .Append(spriteRenderer.DOFade(fadeOutEndValue, fadeOutDuration)
                .SetEase(Ease.OutCubic))
            .SetAutoKill(false)
            .SetLoops(-1, LoopType.Restart)
            .Pause();
    }

    private void OnEnable()
    {
        showTween.Restart();
    }

    private void OnDisable()
    {
        showTween.Pause();
    }
}
