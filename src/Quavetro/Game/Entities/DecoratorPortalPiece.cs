/*
 * Switches a sprite piece between a blinking ghost look and its placed look, driving shader
 * properties through tweens built once in Awake and replayed with Restart. An animated placement
 * draws it on top, fades it in while shrinking it from 1.5 to 1 and ramps its _Emission. It then
 * shakes the main camera and enables bloom for a short time. When the scale tween ends, the
 * sorting order returns to 1.
 */
using System.Collections;
using UnityEngine;

using DG.Tweening;

using UnityStandardAssets.ImageEffects;

using Quavetro.Game.Effects;
using Quavetro.Game.Base;

namespace Quavetro.Game.Entities
{
  public class DecoratorPortalPiece : MonoBehaviour
  {
    public enum RenderMode
    {
      none,
      ghost,
      piece
    }

    public RenderMode renderMode;

    public Sprite highlight;
    public Sprite piece;

    public Texture2D mask0;

    public ParticleSystem psGlow;

    Material mat;
    Tween tweenBlink, tweenScale, tweenFade, tweenEmission;

    readonly SceneCamera gameCamera;

    public DecoratorPortalPiece()
    {
      Engine.DContainer.TryResolve<SceneCamera>(out gameCamera);
    }
    
    void Awake()
    {
      var renderer = GetComponent<SpriteRenderer>();
      mat = renderer.material;

      mat.SetTexture("_Mask0", mask0);

      // Loops forever, yoyoing _MaskBlink toward 0.55 and back, until SetToNormal pauses it and
      // sets the value to 1.
      tweenBlink = mat
        .DOFloat(0.55f, "_MaskBlink", 1)
        .SetLoops(-1, LoopType.Yoyo)
        .Pause()
        .SetAutoKill(false)
        .OnKill(() => tweenBlink = null);
        
      // Its OnComplete restores the normal sorting order, so the piece is drawn on top only while
      // it is shrinking.
      tweenScale = transform
        .DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.4f)
        .SetEase(Ease.InBack)
        .Pause()
        .SetAutoKill(false)
        .OnKill(() =>
        {
          tweenScale = null;
        })
        .OnComplete(DecorateNormalSetupEnd);

      tweenFade = renderer
        .DOFade(1, 0.2f)
        .Pause()
        .SetAutoKill(false)
        .OnKill(() =>
        {
          tweenFade = null;
        });

      // Replayed from the emission ramp's OnComplete in DecorateNormalSetup, after a 0.2 s delay.
      tweenEmission = mat
        .DOColor(new Color(1, 1, 1, 1), "_Emission", 0.2f)
        .SetDelay(0.2f)
        .Pause()
        .SetAutoKill(false)
        .OnKill(() =>
        {
          tweenEmission = null;
        });
      
      SetToNormal(true);
    }

    public void SetToGhost()
    {
      var renderer = GetComponent<SpriteRenderer>();
      renderer.sprite = highlight;
      mat.SetFloat("_RenderMode", 0);

      renderMode = RenderMode.ghost;

      tweenBlink.Restart();
    }

    public void SetToNormal(bool skipAnimation = false)
    {
      var renderer = GetComponent<SpriteRenderer>();
      renderer.sprite = piece;
      mat.SetFloat("_RenderMode", 1);

      renderMode = RenderMode.piece;

      tweenBlink.Pause();
      mat.SetFloat("_MaskBlink", 1.0f);
      
      // Awake passes true, so a newly created piece lands at sorting order 1 with no scale, fade
      // or shake.
      if (skipAnimation)
        DecorateNormalSetupEnd();
      else
        DecorateNormalSetup();
    }

    public void DecorateNormalSetup()
    {
      var renderer = GetComponent<SpriteRenderer>();
      renderer.sortingOrder = 2;

      renderer.ChangeAlpha(0);
      // The emission ramp starts at (5,4,2), with components above 1, and rises to (7,6,4) over
      // 0.5 s before the tween to white.
      mat.SetColor("_Emission", new Color(5,4,2,1));

      mat
        .DOColor(new Color(7, 6, 4, 1), "_Emission", 0.5f)
        .OnComplete(() => 
        {
          tweenEmission.Restart();

          // The shake tween is static, so while one piece's shake is running, other pieces placed
          // at the same time skip theirs. Its OnComplete clears the field.
          if (tweenCameraRotation == null)
          {
            const float strength = 1.0f;
            const int vibrato = 10;
            const float randomness = 90;

            tweenCameraRotation = Camera.main
              .DOShakeRotation(0.5f, new Vector3(0, 0, strength), vibrato, randomness, true)
              .OnComplete(() => tweenCameraRotation = null);
          }

          ToggleBloom(true);
          // Bloom is switched on now and switched off again 2 s later by the coroutine overload.
          StartCoroutine(ToggleBloom(2.0f, false));
        });

      transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        
      tweenScale.Restart();
      tweenFade.Restart();
      psGlow.Play();
    }

    static Tween tweenCameraRotation = null;

    private void DecorateNormalSetupEnd()
    {
      var renderer = GetComponent<SpriteRenderer>();
      renderer.sortingOrder = 1;
    }

    void ToggleBloom(bool state)
    {
      Debug.Log("ToggleBloom "+state);
      
      if (gameCamera != null)
      {
        var bloom = gameCamera.GetComponent<BloomOptimized>();
        
        if (bloom != null)
        {
          bloom.enabled = state;
          Debug.Log("ok");
        }
      }
    }

    IEnumerator ToggleBloom(float waitTime, bool state)
    {
      yield return new WaitForSeconds(waitTime);
      ToggleBloom(state);
    }
  }
}
