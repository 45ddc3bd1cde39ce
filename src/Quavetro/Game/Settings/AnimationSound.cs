/*
 * Describes a sound played for an animation: sound name, volume defaulting to 1, loop flag and
 * delay, serialized in one fixed field order. The animation name in mAnimName is both the IOwnerId
 * key and the sort key, and Clone goes through the copying constructor.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using Engine.Common;
  using Engine.Storage;

  public class AnimationSound : DataBlock, System.IComparable<AnimationSound>, IOwnerId<string>
  {
    public AnimationSound()
    {
    }

    public AnimationSound(AnimationSound theEtalon)
    {
      SoundName = theEtalon.SoundName;
      Volume = theEtalon.Volume;
      Loop = theEtalon.Loop;
      Delay = theEtalon.Delay;
    }

    public string AnimName { get { return mAnimName; } }

    #region IOwnerId

    string IOwnerId<string>.Id
    {
      get { return mAnimName; }
      set { mAnimName = value; }
    }

    #endregion

    public override void ReadData(BlockReader reader)
    {
      // The read order must match WriteData: animation name, sound, volume, loop, delay.
      mAnimName = reader.ReadString();
      SoundName = reader.ReadString();
      Volume = reader.ReadFloat();
      Loop = reader.ReadBool();
      Delay = reader.ReadFloat();
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(mAnimName);
      writer.Write(SoundName);
      writer.Write(Volume);
      writer.Write(Loop);
      writer.Write(Delay);
    }

    public AnimationSound Clone()
    {
      return new AnimationSound(this);
    }

    #region IComparable

    public int CompareTo(AnimationSound theSound)
    {
      // A null argument sorts before this sound; names compare with invariant-culture rules.
      if (theSound == null) return 1;
      return string.Compare(mAnimName, theSound.mAnimName, StringComparison.InvariantCulture);
    }

    #endregion

    public string mAnimName = string.Empty;
    public string SoundName = string.Empty;
    public float Volume = 1.0f;
    public bool Loop;
    public float Delay;
  }
}
