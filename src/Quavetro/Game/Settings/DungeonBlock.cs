/*
 * Describes one dungeon block that can be replaced during generation by one of two clone blocks,
 * with chance as the total percent given to the clones.
 */
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Base;
using UnityEngine;

namespace Quavetro.Game.Settings
{
  // индивидуальный блок данжа
  public class DungeonBlock : DataBlock
  {
    // номер эталона
    public int etalonNumber;
    // номер клона 1
    public int firstClone;
    // номер клона 2
    public int secondClone;
    // вероятность выбора не эталонного
    public int chance;

    public DungeonBlock()
    {
    }

    // клонирование
    public DungeonBlock(DungeonBlock etalon)
    {
      this.etalonNumber = etalon.etalonNumber;
      this.firstClone = etalon.firstClone;
      this.secondClone = etalon.secondClone;
      this.chance = etalon.chance;
    }

    // возвращение нового индекса
    public int GetNewNum()
    {
      // Hands the three candidate numbers and their matching weights to Randomizer.GetOne.
      return Randomizer.GetOne(GetArray(), GetChances());
    }

    public int[] GetArray()
    {
      return new int[] { etalonNumber, firstClone, secondClone };
    }

    public int[] GetChances()
    {
      // Rounds an odd chance up so it splits evenly between the two clones, and stores the rounded
      // value. For example, chance 15 becomes 16, which gives weights 84, 8 and 8.
      if (chance % 2 != 0)
        chance++;
      int clonesChance = chance / 2;
      int etalonChance = 100 - chance;
      return new int[] { etalonChance, clonesChance, clonesChance };
    }

    /// <summary>
    /// Only the three block numbers are written and read; chance is not part of the record.
    /// </summary>
    public override void WriteData(BlockWriter writer)
    {
      writer.Write(etalonNumber);
      writer.Write(firstClone);
      writer.Write(secondClone);
    }

    public override void ReadData(BlockReader reader)
    {
      etalonNumber = reader.ReadInt();
      firstClone = reader.ReadInt();
      secondClone = reader.ReadInt();
    }
  }
}
