/*
 * Lists the plant kinds and their counts for one location. Its id is the location, cast to ushort,
 * and it sorts by that id. GetPlantIds expands the list into one shuffled entry per plant.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using Engine.Common;
  using Engine.Storage;
  using Engine.Storage.Collections;
  using Quavetro.Game.Base;
  using UnityEngine;
  using Random = UnityEngine.Random;

  /// <summary>
  /// Список растений, в котором для каждого растения задано количество.
  /// </summary>
  public class FloraGroup : List<PlantPack>, IOwnerId<ushort>, IComparable<FloraGroup>
  {
    #region [.fields.]
    /// <summary>
    /// Признак автогенерируемой сетки.
    /// </summary>
    public bool IsAutoGrid;

    private Location mLocation = Location.Unknown;
    #endregion
    #region [.ctor().]
    public FloraGroup() { }

    /// <summary>
    /// Each PlantPack is copied, so edits to the new group do not change the etalon.
    /// </summary>
    public FloraGroup(FloraGroup etalon)
    {
      IsAutoGrid = etalon.IsAutoGrid;
      mLocation = etalon.mLocation;
      for (var i = 0; i < etalon.Count; i++)
        Add(new PlantPack(etalon[i]));
    }
    #endregion

    ushort IOwnerId<ushort>.Id {
      get { return (ushort)mLocation; }
      set { mLocation = (Location)(ushort)value; }
    }

    public Location Location {
      get { return mLocation; }
    }

    /// <summary>
    /// An unused string slot sits between location and IsAutoGrid; it is read and discarded here,
    /// and WriteData writes an empty string there.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);
      reader.TryReadEnum(out mLocation);
      reader.ReadString(); // reserved
      reader.TryRead(out IsAutoGrid);
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);
      writer.Write(mLocation);
      writer.Write(String.Empty);
      writer.Write(IsAutoGrid);
    }

    /// <summary>
    /// A null other sorts before this group; otherwise groups are ordered by their numeric
    /// location.
    /// </summary>
    public int CompareTo(FloraGroup theOther)
    {
      if (theOther == null)
        return 1;
      return ((ushort)mLocation).CompareTo((ushort)theOther.mLocation);
    }

    /// <summary>
    /// Repeats each pack id Count times, then swaps each position with a random index from 0 up to
    /// but not including the total. For example, packs A×2 and B×1 give [A, A, B] in some random
    /// order.
    /// </summary>
    public System.Collections.Generic.List<string> GetPlantIds()
    {
      var result = new System.Collections.Generic.List<string>();
      foreach (var pack in this) {
        for (var i = 0; i < pack.Count; i++)
          result.Add(pack.Id);
      }
      // перемешать
      for (var i = 0; i < result.Count; i++) {
        var newIndex = Random.Range(0, result.Count);
        if (newIndex == i)
          continue;
        var id = result[i];
        result[i] = result[newIndex];
        result[newIndex] = id;
      }
      return result;
    }
  }
}
