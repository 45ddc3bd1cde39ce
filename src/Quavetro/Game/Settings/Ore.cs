/*
 * Defines a rock entity type that holds an ore type, a depth range, a spawn weight, a length range
 * and item drop chances. Scalars go through ReadData and WriteData, while the ItemChances list
 * goes through the text Load and Save. Copy duplicates all of this except the id, and
 * GetOreByChance picks one ore from a set, weighted by Chance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using UnityEngine;
using Quavetro.Game.Items;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Dungeons;
using EntityType = Quavetro.Game.Rpgs.EntityType;

namespace Quavetro.Game.Settings
{
  public class Ore : Entity, ICopyable<Ore>, IOwnerId<ushort>, IComparable<Ore>
  {
    public const ushort InvalidId = ushort.MaxValue;

    private ushort mId = InvalidId;
    public RangeF DepthRange = RangeF.One;
    public OreType OreType;
    public int Chance = 100;
    public RangeI Length = new RangeI(1, 5);
    //предметы на руде
    public readonly Engine.Storage.Collections.List<ItemChance> ItemChances = new Engine.Storage.Collections.List<ItemChance>(true);

    public ushort Id { get { return mId; } }
    ushort IOwnerId<ushort>.Id { get { return mId; } set { mId = value; } }

    public Ore() : base(EntityType.Rock) { }

    /// <summary>
    /// Own fields are read before the base data here, the reverse of Effect, and WriteData follows
    /// the same order.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      reader.TryRead(out mId);
      reader.TryRead(out DepthRange);
      reader.TryReadEnum(out OreType);
      reader.TryRead(out Chance);
      reader.TryRead(out Length);

      base.ReadData(reader);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(mId);
      writer.Write(DepthRange);
      writer.Write(OreType);
      writer.Write(Chance);
      writer.Write(Length);

      base.WriteData(writer);
    }

    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);
      ItemChances.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);
      ItemChances.Save(theWriter);
    }

    // для работы копирования вне проекта
    public Ore Copy(Ore theOther)
    {
      // The id is not copied, so the target keeps its own. Each ItemChance is cloned below, so the
      // two lists share no entries.
      base.Copy(theOther);
      DepthRange = theOther.DepthRange;
      OreType = theOther.OreType;
      Chance = theOther.Chance;
      Length = theOther.Length;

      ItemChances.Clear();
      foreach (ItemChance aPair in theOther.ItemChances)
        ItemChances.Add(new ItemChance(aPair));
      return this;
    }

    public int CompareTo(Ore theOther)
    {
      // Ores are ordered by their numeric id.
      return mId.CompareTo(theOther.mId);
    }

    /// <summary>
    /// Метод подбирает тип ресурса по вероятности
    /// </summary>
    public static Ore GetOreByChance(IEnumerable<Ore> theOres)
    {
      // Draws an index in 1..sum, since Random.Range with int bounds excludes the upper one, and
      // walks running totals. With chances 30 and 70, the first band ends at 30 and the second at
      // 100, so the second ore is picked about 70 times in 100. An empty sequence returns null.
      int sum = theOres.Sum(theOre => theOre.Chance);
      int index = UnityEngine.Random.Range(1, sum + 1);

      RangeI aRange = RangeI.Zero;
      foreach (Ore ore in theOres)
      {
        aRange.Max += ore.Chance;
        if (aRange.Contains(index))
          return ore;
        aRange.Min = aRange.Max;
      }
      return null;
    }
  }
}
