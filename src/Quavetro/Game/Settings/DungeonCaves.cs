/*
 * Stores the ordered list of cave ids that a dungeon's level can be generated from, written as a
 * count followed by each id. The indexer is lenient: reading outside the list gives an empty
 * string, and writing outside it does nothing. Dispose simply empties the list.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Dungeons;

namespace Quavetro.Game.Settings
{
  //пул блоков из которых генерится уровень для данжа
  public class DungeonCaves : DataBlock, IEnumerable<string>, IDisposable
  {
    private readonly List<string> mCaves = new List<string>();

    IEnumerator<string> IEnumerable<string>.GetEnumerator() { return mCaves.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return mCaves.GetEnumerator(); }
    
    public string this[int theIndex]
    {
      get { return theIndex < 0 || theIndex >= mCaves.Count ? string.Empty : mCaves[theIndex]; }
      set { if (theIndex >= 0 && theIndex < mCaves.Count) mCaves[theIndex] = value; }
    }

    /// <summary>
    /// Returns the live list, so changes made through it affect what WriteData saves.
    /// </summary>
    public List<string> Caves { get { return mCaves; } }
    public int Count { get { return mCaves.Count; } }

    public override void ReadData(BlockReader reader)
    {
      int count = reader.ReadInt();

      // Clearing first keeps a repeated read from appending to earlier entries.
      mCaves.Clear();
      for (int i = 0; i < count; i++)
        mCaves.Add(reader.ReadString());
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(mCaves.Count);
      foreach (string cave in mCaves)
        writer.Write(cave);
    }

    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);
    }

    public bool Contains(string theId)
    {
      return mCaves.Contains(theId);
    }

    public void Dispose()
    {
      mCaves.Clear();
    }

  }
}
