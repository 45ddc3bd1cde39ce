/*
 * Writes one chosen characteristic of an actor into the TextLabel on the same GameObject. Both
 * setters invalidate only when the value actually changes. OnUpdateState then looks the
 * characteristic up and lets it format its own text.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Characteristic = Quavetro.Game.Rpgs.Characteristic;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.UI;
using System.Text;
using UnityEngine;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Hero {
  public class CharacteristicView : StateComponent {
    public CharacteristicView() {
    }

    private TextLabel mLabel;
    private Actor mActor;

    [FieldName("Charactiristic")]
    [SerializeField]
    private CharacteristicType mCharacteristic = CharacteristicType.None;

    public CharacteristicType Characteristic {
      get {
        return mCharacteristic;
      }
      set {
        if (mCharacteristic != value) {
          mCharacteristic = value;
          InvalidateState();
        }
      }
    }

    public Actor Actor {
      get {
        return mActor;
      }
      set {
        if (mActor != value) {
          mActor = value;
          InvalidateState();
        }
      }
    }

    protected override void OnExpose() {
      base.OnExpose();
      // The label is looked up once here. If there is none, OnUpdateState writes nothing.
      mLabel = GetComponent<TextLabel>();
    }

    protected override void OnDispose() {
      this.mLabel = null;
      mActor = null;
      base.OnDispose();
    }

    protected override void OnUpdateState() {
      if (mLabel != null) {
        // The enum value, cast to ushort, is the lookup key. With no actor or no matching entry,
        // the label is set to an empty string.
        Characteristic aCharacteristic = mActor != null ? mActor.Characteristics.Get((ushort)mCharacteristic) : null;
        // The pooled builder is returned right after ToString, so it must not be kept past this
        // method.
        StringBuilder aValue = StringBuilderPool.Singleton.Allocate();
        if (aCharacteristic != null) {
          aCharacteristic.FormatEx(aValue);
        }
        mLabel.Text = aValue.ToString();
        StringBuilderPool.Singleton.Free(aValue);
      }
    }
  }
}
