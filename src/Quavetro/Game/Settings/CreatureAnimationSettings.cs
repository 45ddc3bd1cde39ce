/*
 * Keeps a numbered list of animation names from EnemyAnimatorSettings.txt and maps names to
 * integer ids and back. The data block holds only the name count; the names follow as one plain
 * line each, and a name's id is its position in that sequence. The members shown update
 * animationList and animationKeys together.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using Engine.Storage;

  public class CreatureAnimationSettings : BaseSettings
  {
    public CreatureAnimationSettings()
    {
      FileName = "EnemyAnimatorSettings.txt";
    }

    protected int mItemCount;
    protected List<string> animationList = new List<string>();

    protected Dictionary<string, int> animationKeys =
      new Dictionary<string, int>();

    public override void ReadData(BlockReader reader)
    {
      reader.TryRead(out mItemCount);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(animationList.Count);
    }

    public override void Load(StreamReader theReader)
    {
      animationList.Clear();
      animationKeys.Clear();
      base.Load(theReader);
      // Empty or missing lines are skipped but still use up an index, so a stored id is the line
      // position. A repeated name makes Dictionary.Add throw.
      for (int i = 0; i < mItemCount; ++i)
      {
        string lLine = theReader.ReadLine();
        if (string.IsNullOrEmpty(lLine))
          continue;
        animationList.Add(lLine);
        animationKeys.Add(lLine, i);
      }
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);
      for (int i = 0; i < animationList.Count; ++i)
        theWriter.WriteLine(animationList[i]);
    }

    public void ClearList()
    {
      animationList.Clear();
      animationKeys.Clear();
    }

    public int GetAnimationId(string animation_name)
    {
      // Checked first because Dictionary lookups throw on a null key; unknown names also give -1.
      if (animation_name == null)
        return -1;

      int animationID;
      if (animationKeys.TryGetValue(animation_name, out animationID))
        return animationID;

      return -1;
    }

    public string GetAnimationName(int animation_id)
    {
      return
      (animation_id < 0 ||
      animation_id >= animationList.Count) ? null :
      animationList[animation_id];
    }

    public bool AddAnimation(string animation_name)
    {
      if (!animationKeys.ContainsKey(animation_name))
      {
        int num = animationList.Count;
        animationList.Add(animation_name);
        animationKeys.Add(animation_name, num);
        return true;
      }

      return false;
    }

    public string[] ToArray()
    {
      return animationList.ToArray();
    }
  }
}
