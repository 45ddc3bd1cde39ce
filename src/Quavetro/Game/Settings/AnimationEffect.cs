/*
 * Holds one visual effect bound to an animation name: prefab name, 2D position, loop flag, delay
 * and angle, serialized as a data block. The name in mAnimName is both the IOwnerId key and the
 * CompareTo sort key. It is compared with invariant-culture rules, so the order does not depend on
 * the machine's culture.
 */
namespace Quavetro.Game.Settings
{
  using Engine.Common;
  using Engine.Storage;
  using UnityEngine;

  public partial class AnimationEffect : DataBlock, IOwnerId<string>, System.IComparable<AnimationEffect>
  {
    public AnimationEffect()
    {
      mAnimName = string.Empty;
      PrefabName = string.Empty;
      Position = Vector2.zero;
    }

    /// <summary>
    /// Starts from the same defaults as the parameterless constructor, then takes prefab, position,
    /// loop, delay and angle from theEtalon.
    /// </summary>
    public AnimationEffect(AnimationEffect theEtalon)
    {
      mAnimName = string.Empty;
      PrefabName = string.Empty;
      Position = Vector2.zero;

      PrefabName = theEtalon.PrefabName;
      Position = theEtalon.Position;
      Loop = theEtalon.Loop;
      Delay = theEtalon.Delay;
      Angle = theEtalon.Angle;
    }

    #region IOwnerId

    string IOwnerId<string>.Id
    {
      get { return mAnimName; }
      set { mAnimName = value; }
    }

    #endregion

    public string AnimName
    {
      get { return mAnimName; }
    }

    public override void ReadData(BlockReader reader)
    {
      // The read order must match WriteData exactly; changing one side alone misaligns every later
      // field.
      mAnimName = reader.ReadString();
      PrefabName = reader.ReadString();
      Position = reader.ReadVector2();
      Loop = reader.ReadBool();
      Delay = reader.ReadFloat();
      Angle = reader.ReadFloat();
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(mAnimName);
      writer.Write(PrefabName);
      writer.Write(Position);
      writer.Write(Loop);
      writer.Write(Delay);
      writer.Write(Angle);
    }

    public AnimationEffect Clone()
    {
      return new AnimationEffect(this);
    }

    public int CompareTo(AnimationEffect theData)
    {
      return theData != null ? string.Compare(mAnimName, theData.mAnimName, System.StringComparison.InvariantCulture) : 1;
    }

    public string mAnimName;
    public string PrefabName;
    public bool Loop;
    public float Delay;
    public float Angle;
  }
}
