/*
 * Describes one plant type: its id, kind, respawn and activity settings, and a list of growth
 * levels. ReadData and WriteData store the plant's own fields before the base data. Load and Save
 * put the levels after the base data. Expose and Dispose attach and detach the level list with
 * this plant as its parent. Plants sort by id without regard to case, and GetComponentType picks
 * the component type for each plant kind.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using System.Globalization;
  using System.IO;
  using Engine.Common;
  using Engine.Storage;
  using Quavetro.Game.Flora;
  using Quavetro.Game.Rpgs;
  using Quavetro.Game.Utils;

  /// <summary>
  /// Описание параметров растения.
  /// </summary>
  public class Plant : Entity, IComparable<Plant>, IOwnerId<string>
  {
    #region [.fields.]
    private string mId = InvalidId;

    /// <summary>
    /// GetLevel takes a one-based level number, unlike Creature.GetLevel.
    /// </summary>
    private readonly EntityLevels<PlantLevel> mLevels = new EntityLevels<PlantLevel>();

    /// <summary>
    /// Тип растения.
    /// </summary>
    public PlantType PlantType;

    /// <summary>
    /// Активность растения в течение дня.
    /// </summary>
    public PartOfDay ActivityPeriod;

    /// <summary>
    /// Время через которое восстанавливается растение.
    /// </summary>
    public int RespawnTime;

    /// <summary>
    /// Устойчивость к засухе.
    /// </summary>
    public bool DroughtResistant;

    /// <summary>
    /// Может расти в пустыне.
    /// </summary>
    public bool DesertPlant;

    #endregion
    #region [.ctor().]

    public Plant() : base(EntityType.Plant) { }
    #endregion
    #region [.service.]

    string IOwnerId<string>.Id {
      get { return mId; }
      set { mId = value; }
    }

    public const string InvalidId = "NULL";

    public string Id {
      get { return mId; }
    }

    public int LevelCount {
      get { return mLevels.Count; }
    }

    /// <summary>
    /// Equals LevelCount, which is the highest valid argument to GetLevel.
    /// </summary>
    public int MaxLevel {
      get { return LevelCount; }
    }

    public EntityLevels<PlantLevel> Levels {
      get { return mLevels; }
    }
    #endregion

    /// <summary>
    /// The parent link is set before mLevels.Expose and cleared only after mLevels.Dispose.
    /// </summary>
    public override void Expose()
    {
      base.Expose();
      ((IChild)mLevels).Parent = this;
      mLevels.Expose();
    }

    public override void Dispose()
    {
      mLevels.Dispose();
      ((IChild)mLevels).Parent = null;
      base.Dispose();
    }

    /// <summary>
    /// The plant's own fields come before the base data. The int slot after RespawnTime is read
    /// into a local and dropped, matching the 0 that WriteData writes there.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      reader.TryRead(out mId);
      reader.TryReadEnum(out PlantType);
      reader.TryRead(out RespawnTime);
      int count;
      reader.TryRead(out count);
      reader.TryReadEnum(out ActivityPeriod);
      reader.TryRead(out DroughtResistant);
      reader.TryRead(out DesertPlant);
      base.ReadData(reader);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(Id);
      writer.Write(PlantType);
      writer.Write(RespawnTime);
      writer.Write(0);
      writer.Write(ActivityPeriod);
      writer.Write(DroughtResistant);
      writer.Write(DesertPlant);
      base.WriteData(writer);
    }

    /// <summary>
    /// Levels follow the base data, and Save must keep the same order.
    /// </summary>
    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);
      mLevels.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);
      mLevels.Save(theWriter);
    }

    /// <summary>
    /// Converts the one-based level to an index: GetLevel(1) returns the first level. With two
    /// levels, GetLevel(0) and GetLevel(3) return null.
    /// </summary>
    public PlantLevel GetLevel(int theLevel)
    {
      var level = theLevel - 1;
      if (level < 0 || level >= mLevels.Count)
        return null;
      return mLevels[level];
    }

    /// <summary>
    /// A null other sorts before this plant; ids are compared without regard to case, using
    /// invariant culture.
    /// </summary>
    public int CompareTo(Plant theOther)
    {
      if (theOther == null)
        return 1;
      return String.Compare(mId, theOther.mId, true, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns null for any plant type without a matching component.
    /// </summary>
    public static Type GetComponentType(PlantType type)
    {
      switch (type) {
        case PlantType.Collecting:
          return typeof(PlantCollecting);
        case PlantType.Picking:
          return typeof(PlantPicking);
        case PlantType.Cutting:
          return typeof(PlantCutting);
        default:
          return null;
      }
    }
  }
}
