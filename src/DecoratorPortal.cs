/*
 * Plays a one-shot portal opening. BurnPortal turns bloom off, swaps two lists of scene objects,
 * shows the runes and restarts a sequence built once in Awake. The sequence waits 1 s and drains
 * the lines' _Progress from 1 to 0, then raises the plate's _Progress to 1 over 2.4 s while the
 * lines fade out. When the lines finish, the particle burst and camera shake start; when the plate
 * finishes, the opened-portal object is activated.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

using UnityStandardAssets.ImageEffects;

using Quavetro.Game.Effects;
using Quavetro.Game.Base;

public class DecoratorPortal : MonoBehaviour
{
  /// <summary>
  /// Resolved from the container in the constructor and left null when nothing is registered there,
  /// which ToggleBloom checks before using it.
  /// </summary>
  readonly Quavetro.Game.Entities.SceneCamera gameCamera;

  public List<GameObject> objsToDeactivate;
  public List<GameObject> objsToActivate;
  
  public MeshRenderer meshPortal;
  public MeshRenderer meshLines;
  public DecoratorPortalRunes decoratorRunes;
  public ParticleSystem psBursts;
  public GameObject decoratorPortalOpened;

  public Tween portalTween, tweenPortalBurst;

  public DecoratorPortal()
  {
    Engine.DContainer.TryResolve<Quavetro.Game.Entities.SceneCamera>(out gameCamera);
  }
  
  void Awake()
  {
    var shape = psBursts.shape;
    shape.radius = 1;
    
    tweenPortalBurst = DOTween
      .To(() => shape.radius, x => shape.radius = x, 7, 2)
      .SetEase(Ease.InOutCubic)
      .Pause()
      .SetAutoKill(false)
      .OnKill(() => tweenPortalBurst = null);
    
    // Join pairs FadeLines with DecoratePlate, the last tween appended, so the lines fade during
    // the plate's 2.4 s rather than after it. Auto-kill is off so that Restart can replay the
    // sequence.
    portalTween = DOTween
      .Sequence()
      .Append(DecorateLines())
      .Append(DecoratePlate())
      .Join(FadeLines())
      .Pause()
      .SetAutoKill(false)
      .OnKill(() => portalTween = null);

    // These are the start values the sequence animates away from: the plate is closed, and the
    // lines are fully visible at full progress.
    meshPortal.material.SetFloat("_Progress", 0);
    meshLines.material.SetFloat("_Alpha", 1);
    meshLines.material.SetFloat("_Progress", 1);
    decoratorPortalOpened.SetActive(false);
  }

  public void BurnPortal()
  {
    ToggleBloom(false);
    foreach (var item in objsToDeactivate)
      item.gameObject.SetActive(false);
    foreach (var item in objsToActivate)
      item.gameObject.SetActive(true);
    
    portalTween.Restart();
    decoratorRunes.ShowRunes();
  }

  Tween DecorateLines()
  {
    var o = meshLines.material
      .DOFloat(0, "_Progress", 1)
      .SetEase(Ease.InFlash)
      .SetDelay(1)
      .OnComplete(StartParticles);
    return o;
  }
  
  Tween FadeLines()
  {
    var o = meshLines
      .material
      .DOFloat(0, "_Alpha", 1)
      .SetEase(Ease.OutSine);
    return o;
  }
  
  Tween DecoratePlate()
  {
    var o = meshPortal.material
      .DOFloat(1, "_Progress", 2.4f)
      .SetEase(Ease.InOutCubic)
      .OnComplete(() => decoratorPortalOpened.SetActive(true));
    return o;
  }
  
  void CameraShake()
  {
    UnityEngine.Camera.main.DOShakePosition(0.8f, 0.4f, 15, 45f);
  }
  
  void StartParticles()
  {
    var shape = psBursts.shape;
    shape.radius = 1;
    
    tweenPortalBurst.Restart();
    
    psBursts.Play();
    CameraShake();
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
}
