/*
 * Shows the current actor's health and satiety as two fill bars and two "current/max" texts.
 * Assigning Actor moves the HP, satiety and characteristic event subscriptions from the old actor
 * to the new one. Every handler only calls InvalidateState, and the widgets themselves are written
 * in OnUpdateState. Any widget left unassigned in the inspector is skipped.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Characteristic = Quavetro.Game.Rpgs.Characteristic;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using Actor = Quavetro.Game.Actors.Actor;
using Entity = Quavetro.Game.Rpgs.Entity;

namespace Quavetro.Game.UI.Game {
  public class PlayerCharacteristics : StateComponent {
    public PlayerCharacteristics() {
    }

    [FieldName("Health bar")]
    [SerializeField]
    private Image healthBar;

    [FieldName("Health text")]
    [SerializeField]
    private TextLabel healthText;

    [FieldName("Hunger bar")]
    [SerializeField]
    private Image hungerBar;

    [FieldName("Hunger text")]
    [SerializeField]
    private TextLabel hungerText;

    private Actor mActor;

    public Actor Actor {
      get {
        return mActor;
      }
      set {
        // Reassigning the same actor does nothing, so handlers are never added twice. The old
        // actor is unhooked first, so once it is replaced it can no longer invalidate this view.
        if (mActor != value) {
          if (mActor != null) {
            mActor.HpChanged -= OnActorHpChanged;
            mActor.SatietyChanged -= OnActorSatietyChanged;
            mActor.CharacteristicChangeEvent -= OnActorCharacteristicChanged;
          }
          mActor = value;
          if (mActor != null) {
            mActor.HpChanged += OnActorHpChanged;
            mActor.SatietyChanged += OnActorSatietyChanged;
            mActor.CharacteristicChangeEvent += OnActorCharacteristicChanged;
          }
          InvalidateState();
        }
      }
    }

    protected override void OnExpose() {
      base.OnExpose();
    }

    /// <summary>
    /// Unhooks the handlers so the actor's events keep no reference to a disposed view.
    /// </summary>
    protected override void OnDispose() {
      if (mActor != null) {
        mActor.HpChanged -= OnActorHpChanged;
        mActor.SatietyChanged -= OnActorSatietyChanged;
        mActor.CharacteristicChangeEvent -= OnActorCharacteristicChanged;
        mActor = null;
      }
      base.OnDispose();
    }

    protected override void OnUpdateState() {
      if (healthBar != null) {
        // With no actor every widget falls back to zero, so the texts read "0/0" and the bars are
        // empty. Unity clamps fillAmount to the range 0–1.
        healthBar.fillAmount = mActor != null ? mActor.HpRatio : 0;
      }
      if (healthText != null) {
        // For example, an actor with Hp 35 and HpMax 50 shows "35/50".
        healthText.Text = System.String.Format("{0}/{1}", mActor != null ? mActor.Hp : 0, mActor != null ? mActor.HpMax : 0);
      }
      if (hungerBar != null) {
        hungerBar.fillAmount = mActor != null ? mActor.SatietyRatio : 0;
      }
      if (hungerText != null) {
        // Satiety is held as a float and rounded for display, while its maximum is printed
        // unchanged.
        hungerText.Text = System.String.Format("{0}/{1}", mActor != null ? mActor.SatietyFloat.Round() : 0, mActor != null ? mActor.SatietyMax : 0);
      }
    }

    void OnActorSatietyChanged(Actor theActor) {
      InvalidateState();
    }

    void OnActorHpChanged(Actor theActor) {
      InvalidateState();
    }

    void OnActorCharacteristicChanged(Entity theEntity, Characteristic theCharacteristic) {
      // Only changes to the two maxima affect what is shown here. Current HP and satiety arrive
      // through their own events.
      switch (theCharacteristic.Type) {
        case CharacteristicType.HpMax:
        case CharacteristicType.SatietyMax:
          InvalidateState();
          break;
      }
    }
  }
}
