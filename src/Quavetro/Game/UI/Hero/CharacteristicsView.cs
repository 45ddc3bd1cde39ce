/*
 * Fills the hero panel with text labels for HP, armor value, damage and rounded satiety, plus
 * every CharacteristicView found under this object. Assigning Actor subscribes to the actor's HP
 * and satiety changes. When the actor has an inventory, it also subscribes to its armor and weapon
 * add and remove events. Each handler only calls InvalidateState. OnUpdateState writes the labels
 * and then hands the same actor to each child view. ShowCharacteristics toggles the container that
 * holds those child views.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.UI;
using UnityEngine;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Hero {
  public class CharacteristicsView : StateComponent {
    public CharacteristicsView() {
    }

    public CanvasGroup group;
    private Actor mActor;

    [SerializeField]
    [FieldName("Hp Label")]
    private TextLabel mHpLabel;

    [SerializeField]
    [FieldName("Armor Label")]
    private TextLabel mArmorLabel;

    [SerializeField]
    [FieldName("Damage Label")]
    private TextLabel mDamageLabel;

    [SerializeField]
    [FieldName("Satiety Label")]
    private TextLabel mSatietyLabel;

    [SerializeField]
    [FieldName("Chracteristic Container")]
    private GameObject mChracteristicContainer;

    private CharacteristicView[] mCharacteristics;

    public Actor Actor {
      get {
        return mActor;
      }
      set {
        if (mActor != value) {
          if (mActor != null) {
            // Inventory events are hooked only when the actor has an inventory at assignment time.
            // When the actor is replaced, they are unhooked from whatever inventory it has then.
            if (mActor.Inventory != null) {
              mActor.Inventory.Armors.AddArmorEvent -= OnArmorsSlotChanged;
              mActor.Inventory.Armors.RemoveArmorEvent -= OnArmorsSlotChanged;
              mActor.Inventory.Equipment.AddWeaponEvent -= OnEquipmentWeaponAdded;
              mActor.Inventory.Equipment.RemoveWeaponEvent -= OnEquipmentWeaponRemoved;
            }
            mActor.HpChanged -= OnActorHpChanged;
            mActor.SatietyChanged -= OnActorSatietyChanged;
          }
          mActor = value;
          if (mActor != null) {
            if (mActor.Inventory != null) {
              mActor.Inventory.Armors.AddArmorEvent += OnArmorsSlotChanged;
              mActor.Inventory.Armors.RemoveArmorEvent += OnArmorsSlotChanged;
              mActor.Inventory.Equipment.AddWeaponEvent += OnEquipmentWeaponAdded;
              mActor.Inventory.Equipment.RemoveWeaponEvent += OnEquipmentWeaponRemoved;
            }
            mActor.HpChanged += OnActorHpChanged;
            mActor.SatietyChanged += OnActorSatietyChanged;
          }
          InvalidateState();
        }
      }
    }

    protected override void OnExpose() {
      base.OnExpose();
      // Passing true includes inactive children, so views inside a hidden characteristics
      // container are found too.
      mCharacteristics = GetComponentsInChildren<CharacteristicView>(true);
    }

    protected override void OnDispose() {
      // Going through the setter unhooks every event on the current actor before the view is
      // dropped.
      Actor = null;
      mCharacteristics = null;
      base.OnDispose();
    }

    protected override void OnUpdateState() {
      base.OnUpdateState();
      if (mHpLabel != null) {
        // Concatenating with "" turns the value into text. With no actor the labels are cleared
        // rather than showing zero.
        mHpLabel.Text = mActor != null ? "" + mActor.Hp : string.Empty;
      }
      if (mArmorLabel != null) {
        mArmorLabel.Text = mActor != null ? "" + mActor.GetArmorValue() : string.Empty;
      }
      if (mDamageLabel != null) {
        mDamageLabel.Text = mActor != null ? "" + mActor.GetDamage() : string.Empty;
      }
      if (mSatietyLabel != null) {
        mSatietyLabel.Text = mActor != null ? "" + mActor.SatietyFloat.Round() : string.Empty;
      }
      UpdateCharacteristics();
    }

    protected void UpdateCharacteristics() {
      if (mCharacteristics == null) {
        return;
      }
      // A child's Actor setter only invalidates when the actor differs. This pass therefore does
      // not refresh children that already hold this actor.
      for (int aIndex = mCharacteristics.Length, i = 0; i < aIndex; ++i) {
        CharacteristicView aPanel = mCharacteristics[i];
        if (aPanel != null) {
          aPanel.Actor = mActor;
        }
      }
    }

    protected void InvalidateCharacteristics() {
      if (mCharacteristics == null) {
        return;
      }
      for (int aIndex = mCharacteristics.Length, i = 0; i < aIndex; ++i) {
        CharacteristicView aPanel = mCharacteristics[i];
        if (aPanel != null) {
          aPanel.InvalidateState();
        }
      }
    }

    public void ShowCharacteristics(bool theVisiblility) {
      if (mChracteristicContainer == null) {
        return;
      }
      // The container is switched only when its active state differs, but the children are always
      // invalidated. Showing the panel therefore redraws them even though their actor is
      // unchanged.
      if (theVisiblility != mChracteristicContainer.activeSelf) {
        mChracteristicContainer.SetActive(theVisiblility);
      }
      InvalidateCharacteristics();
    }

    /// <summary>
    /// Weapon and armor events, like the HP and satiety ones, all end in a single InvalidateState
    /// of the whole panel.
    /// </summary>
    void OnEquipmentWeaponAdded(Equipment theEquipment, Cell theCell, Weapon theWeapon) {
      InvalidateState();
    }

    void OnEquipmentWeaponRemoved(Equipment theEquipment, Cell theCell, Weapon theWeapon) {
      InvalidateState();
    }

    void OnArmorsSlotChanged(Armors theArmors, Cell theCell, Armor theArmor) {
      InvalidateState();
    }

    void OnActorHpChanged(Actor theActorData) {
      InvalidateState();
    }

    void OnActorSatietyChanged(Actor theActorData) {
      InvalidateState();
    }
  }
}
