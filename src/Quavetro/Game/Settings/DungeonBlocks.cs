/*
 * Keeps the DungeonBlock entries used for dungeon generation, together with one shared chance
 * value. Its own record holds only the entry count and chance, and ReadData rebuilds that many
 * empty blocks. Load then has each block read its own data in list order, matching the order Save
 * writes them.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
  // класс списка описаний блоков
  public class DungeonBlocks : DataBlock, IEnumerable<DungeonBlock>
  {
    public List<DungeonBlock> blocks = new List<DungeonBlock>();
    public int chance;


    public DungeonBlocks()
    { }

    public int Count { get { return blocks.Count; } }
    public DungeonBlock this[int theIndex]
    {
      get
      {
        // An out-of-range index gives null rather than throwing.
        if (theIndex < 0 || theIndex >= blocks.Count)
          return null;
        return blocks[theIndex];
      }
    }


    IEnumerator<DungeonBlock> IEnumerable<DungeonBlock>.GetEnumerator() {
      return blocks.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return blocks.GetEnumerator();
    }

    public override void ReadData(BlockReader reader)
    {
      int blockCnt = reader.ReadInt();
      chance = reader.ReadInt();
      blocks.Clear();
      for (int i = 0; i < blockCnt; i++)
        blocks.Add(new DungeonBlock());
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(blocks.Count);
      writer.Write(chance);
    }

    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);

      // Each empty block created by ReadData is filled here, so the stored count must match the
      // number of blocks that follow it.
      foreach (DungeonBlock block in blocks)
        block.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);

      for (int i = 0; i < blocks.Count; ++i)
        this.blocks[i].Save(theWriter);
    }
  }
}
