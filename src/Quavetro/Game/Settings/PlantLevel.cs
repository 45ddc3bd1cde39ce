/*
 * Describes one growth level of a plant: the prefab names for its normal and wizen states, a
 * duration, an experience range, and a loot chance list for each state. ReadData and WriteData put
 * the flat fields before the base characteristic data. Load and Save put the two loot lists after
 * the base data, normal list first.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using System.IO;
  using Engine.Common;
  using Engine.Storage;
  using Engine.Storage.Collections;
  using Quavetro.Game.Actors;
  using Quavetro.Game.Items;
  using Quavetro.Game.Rpgs;

  public class PlantLevel : CharacteristicList
  {
    public string NormalPrefabName = String.Empty;

    public string WizenPrefabName = String.Empty;

    public float Duration;

    public RangeI Exp = RangeI.Zero;

    public readonly List<ItemChance> NormalLoots = new List<ItemChance>(true);

    public readonly List<ItemChance> WizenLoots = new List<ItemChance>(true);

    /// <summary>
    /// The level's own fields come before the base characteristic data, so WriteData must keep the
    /// same order.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      reader.TryRead(out NormalPrefabName);
      reader.TryRead(out WizenPrefabName);
      reader.TryRead(out Duration);
      reader.TryRead(out Exp);
      base.ReadData(reader);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(NormalPrefabName);
      writer.Write(WizenPrefabName);
      writer.Write(Duration);
      writer.Write(Exp);
      base.WriteData(writer);
    }

    /// <summary>
    /// The normal list is read before the wizen list, in the same order Save writes them.
    /// </summary>
    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);
      NormalLoots.Load(theReader);
      WizenLoots.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);
      NormalLoots.Save(theWriter);
      WizenLoots.Save(theWriter);
    }
  }
}
