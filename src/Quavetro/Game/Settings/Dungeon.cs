/*
 * Holds the generation and balance settings for one dungeon, keyed by its Location. ReadData and
 * WriteData handle the flat fields in one fixed order. Load and Save then chain to the ten chest
 * levels, the cave list and the ore distribution, in that order, so both sides must keep the same
 * sequence. The dungeon reaches GameBalance through its DungeonSettings parent. Expose makes the
 * dungeon the parent of OreDistribution, so the ore table can reach the balance the same way.
 */
using System;
using System.IO;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Base;
using Quavetro.Game.Dungeons;

namespace Quavetro.Game.Settings
{
  public class Dungeon : DataBlock, System.IComparable<Dungeon>, IOwnerId<ushort>, IChild, IGameBalanceHolder, IResettable, System.IDisposable
  {
    public int expRatioDepth;
    /// <summary>
    /// Number of chest depth levels; Load and Save walk all of them.
    /// </summary>
    public const int ChestLevelCount = 10;
    
    private DungeonSettings mParent;
    private Location mLocation = Location.Unknown;
    public Quavetro.Game.Dungeons.Dungeon.Type Type = Quavetro.Game.Dungeons.Dungeon.Type.Empty;
    public RangeI Width = new RangeI(60, 60);
    public RangeI Height = new RangeI(100, 100);

    // генерация ресурсов
    public int countBurns = 7;
    public int lenghtBurn = 8;
    public int offsetX = 16;
    public int offsetY = 7;
    public int countCracks = 100;

    //область расположения
    public readonly int[] chancesFirst = new int[] { 50, 35, 15 };
    public readonly int[] chancesSecond = new int[] { 30, 55, 15 };
    public readonly int[] chancesThird = new int[] { 15, 30, 55 };

    //сундуки и светлячки
    public int ChestCount = 25;
    public int FireflyCount = 25;

    //описания сундуков для глубины
    public readonly DungeonLevel[] Chests = new DungeonLevel[ChestLevelCount];
    //параметры копания
    public RangeI digExp = new RangeI();

    // параметры породы
    public int MinRockHp = 100;
    public int MaxRockHp = 500;
    public float FloorDamageStart = 0.1f;
    public float FloorDamageDelta = 0.2f;

    // список пещер входящих в данж
    public readonly DungeonCaves mCaves = new DungeonCaves();
    // уникальный для данжа id пещеры
    public string UniqueCaveId = "NULL";

    // распределение руд (процентное)
    public readonly OreDistribution OreDistribution = new OreDistribution();

    /// <summary>
    /// Links the ore table to this dungeon first, then fills Chests so no slot is null; each slot's
    /// index becomes that level's Id.
    /// </summary>
    public Dungeon()
    {
      Expose();
      for (int i = 0; i < ChestLevelCount; ++i)
        Chests[i] = new DungeonLevel(i);
    }

    object IChild.Parent { get { return mParent; } set { mParent = value as DungeonSettings; } }

    /// <summary>
    /// The owner id is the Location cast to ushort, the same key DungeonSettings.GetDungeon looks
    /// up by.
    /// </summary>
    ushort IOwnerId<ushort>.Id { get { return (ushort) mLocation; } set { mLocation = (Location) value; } }

    public DungeonCaves Caves { get { return mCaves; } }

    public Location Location { get { return mLocation; } }
    public Land Land { get { return Locations.GetLand(mLocation); } }
    public DungeonSettings Parent { get { return mParent; } }
    public Utils.GameBalance GameBalance { get { return mParent != null ? mParent.GameBalance : null; } }

    public override void ReadData(BlockReader reader)
    {
      // Fields are read in the order WriteData writes them; reordering either side shifts every
      // later value.
      mLocation = reader.ReadEnum<Location>();
      Type = reader.ReadEnum<Quavetro.Game.Dungeons.Dungeon.Type>();
      reader.TryRead(out Width);
      reader.TryRead(out Height);
      countBurns = reader.ReadInt();
      lenghtBurn = reader.ReadInt();
      offsetX = reader.ReadInt();
      offsetY = reader.ReadInt();

      MinRockHp = reader.ReadInt();
      MaxRockHp = reader.ReadInt();

      countCracks = reader.ReadInt();

      // Each weight row is read over its existing length of three, so changing an array length
      // changes the stored layout.
      for (int i = 0; i < chancesFirst.Length; ++i)
        chancesFirst[i] = reader.ReadInt();
      for (int i = 0; i < chancesSecond.Length; ++i)
        chancesSecond[i] = reader.ReadInt();
      for (int i = 0; i < chancesThird.Length; ++i)
        chancesThird[i] = reader.ReadInt();

      // countCracks fills two slots in the record, one before and one after the weight rows; both
      // hold the same written value, and this later read is the one kept.
      countCracks = reader.ReadInt();
      reader.TryRead(out digExp);
      expRatioDepth = reader.ReadInt();
      // The trailing groups are read only while the block still has data. A record that stops
      // early keeps the field defaults, such as 0.1 and 0.2 for floor damage or 25 chests and
      // fireflies.
      if (!reader.Eob)
      {
        reader.TryRead(out FloorDamageStart);
        reader.TryRead(out FloorDamageDelta);
      }
      if (!reader.Eob)
      {
        reader.TryRead(out ChestCount);
        reader.TryRead(out FireflyCount);
      }
      if (!reader.Eob)
      {
        reader.TryRead(out UniqueCaveId);
      }
    }

    /// <summary>
    /// Writes every field, including the optional trailing ones, so a record saved here is read
    /// back in full.
    /// </summary>
    public override void WriteData(BlockWriter writer)
    {
      writer.Write(mLocation);
      writer.Write(Type);
      writer.Write(Width);
      writer.Write(Height);
      writer.Write(countBurns);
      writer.Write(lenghtBurn);
      writer.Write(offsetX);
      writer.Write(offsetY);

      writer.Write(MinRockHp);
      writer.Write(MaxRockHp);

      writer.Write(countCracks);

      for (int i = 0; i < chancesFirst.Length; ++i)
        writer.Write(chancesFirst[i]);
      for (int i = 0; i < chancesSecond.Length; ++i)
        writer.Write(chancesSecond[i]);
      for (int i = 0; i < chancesThird.Length; ++i)
        writer.Write(chancesThird[i]);

      writer.Write(countCracks);
      writer.Write(digExp);
      writer.Write(expRatioDepth);
      writer.Write(FloorDamageStart);
      writer.Write(FloorDamageDelta);
      writer.Write(ChestCount);
      writer.Write(FireflyCount);
      writer.Write(UniqueCaveId);
    }

    /// <summary>
    /// After the flat fields, each chest level, then the caves, then the ore table read their own
    /// data, in the order Save writes it.
    /// </summary>
    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);
      for (int i = 0; i < ChestLevelCount; ++i)
        Chests[i].Load(theReader);
      mCaves.Load(theReader);
      OreDistribution.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);
      for (int i = 0; i < ChestLevelCount; ++i)
        Chests[i].Save(theWriter);
      mCaves.Save(theWriter);
      OreDistribution.Save(theWriter);
    }

    public void Expose()
    {
      OreDistribution.Expose();
      ((IChild) OreDistribution).Parent = this;
    }

    /// <summary>
    /// Empties the caves and ore table and detaches the ore table, undoing the link Expose made.
    /// </summary>
    public void Dispose()
    {
      mCaves.Dispose();
      OreDistribution.Dispose();
      ((IChild) OreDistribution).Parent = null;
    }

    /// <summary>
    /// Orders dungeons by the numeric value of their Location; theOther must not be null.
    /// </summary>
    public int CompareTo(Dungeon theOther)
    {
      return ((int) mLocation).CompareTo((int) theOther.Location);
    }
  }
}
