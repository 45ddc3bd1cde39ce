/*
 * One plant id and how many of that plant a flora group contains. Id and Count are stored after
 * the base data, and the copy constructor copies both.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using Engine.Storage;

  /// <summary>
  /// Информация о растениях для гридов.
  /// </summary>
  public class PlantPack : DataBlock
  {
    /// <summary>
    /// FloraGroup.GetPlantIds repeats this id Count times.
    /// </summary>
    public string Id = String.Empty;

    public int Count;

    public PlantPack() { }

    public PlantPack(PlantPack etalon)
    {
      Id = etalon.Id;
      Count = etalon.Count;
    }

    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);
      reader.TryRead(out Id);
      reader.TryRead(out Count);
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);
      writer.Write(Id);
      writer.Write(Count);
    }
  }
}
