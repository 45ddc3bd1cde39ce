/*
 * Holds the list of fauna groups, one per location as GetGroup uses them, plus a file version
 * number stored after the base list data.
 */
namespace Quavetro.Game.Settings
{
  using Engine.Storage;
  using Quavetro.Game.Base;

  public class FaunaSettings : ListSettings<FaunaGroup>
  {
    #region [.fields.]
    /// <summary>
    /// Номер версии файла.
    /// </summary>
    public uint FileVersion;
    #endregion

    #region [.ctor().]

    public FaunaSettings()
    {
      FileName = "RespawnEnemySettings.txt";
    }

    /// <summary>
    /// FileVersion comes after the base list data, matching the order in WriteData.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);
      reader.TryRead(out FileVersion);
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);
      writer.Write(FileVersion);
    }
    #endregion

    /// <summary>
    /// Linear search that returns the first group with the given location, or null when none
    /// matches.
    /// </summary>
    public FaunaGroup GetGroup(Location theLocation)
    {
      foreach (FaunaGroup group in this) {
        if (group.Location == theLocation)
          return group;
      }
      return null;
    }
  }
}
