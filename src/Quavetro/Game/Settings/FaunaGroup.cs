/*
 * Describes which troops appear at one location, along with dungeon and auto-grid flags. Troop ids
 * are listed in Troops, which the class exposes through Count, a bounds-checked indexer and
 * enumeration. ReadData and WriteData store the fields in one fixed order.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Engine.Common;
  using Engine.Storage;
  using Quavetro.Game.Base;

  public class FaunaGroup : DataBlock, IEnumerable<string>
  {
    #region [.fields.]
    public bool IsDungeon;

    public bool IsAutoGrid;

    public Location Location = Location.Unknown;

    /// <summary>
    /// A stored setting that is separate from Count, which reports Troops.Count.
    /// </summary>
    public int CountTroops = 1;

    public readonly List<string> Troops = new List<string>();
    #endregion

    public FaunaGroup() { }

    /// <summary>
    /// Copies the troop ids into a new list, so later edits to either group leave the other
    /// unchanged.
    /// </summary>
    public FaunaGroup(FaunaGroup theEtalon)
    {
      Location = theEtalon.Location;
      IsDungeon = theEtalon.IsDungeon;
      IsAutoGrid = theEtalon.IsAutoGrid;
      CountTroops = theEtalon.CountTroops;
      Troops = new List<string>(theEtalon.Troops);
    }

    public string SceneName {
      get { return Locations.GetName(Location); }
    }

    public int Count {
      get { return Troops.Count; }
    }

    /// <summary>
    /// An index out of range returns String.Empty instead of throwing.
    /// </summary>
    public string this[int theIndex] {
      get {
        if (theIndex < 0 || theIndex >= Troops.Count)
          return String.Empty;
        return Troops[theIndex];
      }
    }

    IEnumerator IEnumerable.GetEnumerator() { return Troops.GetEnumerator(); }

    IEnumerator<string> IEnumerable<string>.GetEnumerator() { return Troops.GetEnumerator(); }

    /// <summary>
    /// Troops is cleared first, so reading into a reused instance replaces the old ids instead of
    /// adding to them. No base data is read here, which matches WriteData.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      Troops.Clear();
      reader.TryReadEnum(out Location);
      reader.TryRead(out IsDungeon);
      reader.TryRead(out IsAutoGrid);
      reader.TryRead(out CountTroops);
      reader.TryRead(Troops);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(Location);
      writer.Write(IsDungeon);
      writer.Write(IsAutoGrid);
      writer.Write(CountTroops);
      writer.WriteArray(Troops);
    }
  }
}
