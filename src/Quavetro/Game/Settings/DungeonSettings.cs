/*
 * Keeps every Dungeon keyed by ushort Location values, plus the shared block list and an
 * earthquake period, under a GameBalance parent. Save and Load handle the dungeon list first and
 * the block list after it. The earthquake period is an optional trailing field.
 */
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
  // Список блоков данжа
  public class DungeonSettings : SortedListSettings<ushort, Dungeon>, IChild, IGameBalanceHolder
  {
    private GameBalance mParent;
    private readonly DungeonBlocks mBlocks = new DungeonBlocks();
    public int EarthQuakePeriod = 360;

    public DungeonSettings()
    {
      FileName = "DungeonSettings.txt";
    }

    object IChild.Parent
    {
      get { return mParent; }
      set { mParent = value as GameBalance; }
    }

    public GameBalance Parent { get { return mParent; } }
    public GameBalance GameBalance { get { return mParent; } }
    public DungeonBlocks Blocks { get { return mBlocks; } }

    public override ushort GetUniqueItemId()
    {
      ushort anId = GetUniqueItemId<Dungeon>(this);
      return anId;
    }

    public override ushort GetInvalidItemId()
    {
      // ushort.MaxValue is the reserved invalid key.
      return ushort.MaxValue;
    }

    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);

      // Data that ends before this field keeps the default period of 360.
      if (!reader.Eob)
        reader.TryRead(out EarthQuakePeriod);
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);
      writer.Write(EarthQuakePeriod);
    }

    public override void Load(System.IO.StreamReader theReader)
    {
      base.Load(theReader);
      mBlocks.Load(theReader);
    }

    public override void Save(System.IO.StreamWriter theWriter)
    {
      base.Save(theWriter);
      mBlocks.Save(theWriter);
    }

    public Dungeon GetDungeon(Location theLocation)
    {
      // Looks up by the Location cast to ushort, the same value a Dungeon reports as its owner id.
      return Get((ushort)theLocation);
    }
  }
}
