/*
 * Describes a group of creatures that spawn together. It holds their creature ids, level and time
 * ranges, respawn and lifetime settings, and a link to its parent TroopSettings. ReadData and
 * WriteData use one fixed order. The last three fields are read only while the block has data
 * left, so a shorter block keeps their defaults. Troops sort by id, and the indexer returns
 * InvalidId instead of throwing.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Engine.Common;
  using Engine.Storage;
  using Quavetro.Game.Utils;

  public class Troop : DataBlock, IComparable<Troop>, IOwnerId<string>, IChild, IEnumerable<string>
  {
    #region [.fields.]
    /// <summary>
    /// Set only through IChild.Parent.
    /// </summary>
    private TroopSettings mParent;

    public TargetType TargetType;

    public PartOfDay ActivityPeriod;

    public bool IsDungeon;

    public int CreatureCount = 1;

    public int PointLevel = 1;

    public RangeI TimeLevel = new RangeI(1, 10);

    public bool Shuffle = true;

    public bool Immortal;

    /// <summary>
    /// The default when a block ends before this field.
    /// </summary>
    public RangeI LifeTime = new RangeI(48, 96);

    public RangeI PlayerLevel = new RangeI(1, 10);

    /// <summary>
    /// The default of (1, 1) makes IsRespawn true.
    /// </summary>
    public RangeI RespawnTime = new RangeI(1, 1);

    public const string InvalidId = "NULL";

    private string mId = InvalidId;
    #endregion

    #region [.ctor().]

    public Troop() { }
    #endregion

    #region [.ioid<string> implementation.]

    string IOwnerId<string>.Id {
      get { return mId; }
      set { mId = value; }
    }
    #endregion
    #region [.ichild implementation.]

    object IChild.Parent {
      get { return mParent; }
      // A value that is not a TroopSettings sets the parent to null.
      set { mParent = value as TroopSettings; }
    }
    #endregion

    public string Id {
      get { return mId; }
    }

    public TroopSettings Parent {
      get { return mParent; }
    }

    public readonly List<string> Creatures = new List<string>();

    public int Count {
      get { return Creatures.Count; }
    }

    /// <summary>
    /// True for any respawn range except RangeI.Zero.
    /// </summary>
    public bool IsRespawn {
      get { return !RespawnTime.Equals(RangeI.Zero); }
    }

    public string this[int theIndex] {
      get { return GetCreatureId(theIndex); }
    }

    IEnumerator IEnumerable.GetEnumerator() { return Creatures.GetEnumerator(); }

    IEnumerator<string> IEnumerable<string>.GetEnumerator() { return Creatures.GetEnumerator(); }

    #region [.data block.]

    /// <summary>
    /// The ranges PlayerLevel and RespawnTime are written as separate Min and Max values. An int 0
    /// is written after CreatureCount, and ReadData reads it back and drops it.
    /// </summary>
    public override void WriteData(BlockWriter writer)
    {
      writer.Write(mId);
      writer.Write(CreatureCount);
      writer.Write(0);
      writer.Write(IsDungeon);
      writer.Write(PointLevel);
      writer.Write(PlayerLevel.Min);
      writer.Write(PlayerLevel.Max);
      writer.Write(RespawnTime.Min);
      writer.Write(RespawnTime.Max);
      writer.Write(Shuffle);
      writer.Write(TargetType);
      writer.Write(ActivityPeriod);
      writer.WriteArray(Creatures);
      writer.Write(LifeTime);
      writer.Write(TimeLevel);
      writer.Write(Immortal);
    }

    /// <summary>
    /// Reads in the same order as WriteData.
    /// </summary>
    public override void ReadData(BlockReader reader)
    {
      reader.TryRead(out mId);
      reader.TryRead(out CreatureCount);
      int count;
      reader.TryRead(out count);
      reader.TryRead(out IsDungeon);
      reader.TryRead(out PointLevel);
      reader.TryRead(out PlayerLevel.Min);
      reader.TryRead(out PlayerLevel.Max);
      reader.TryRead(out RespawnTime.Min);
      reader.TryRead(out RespawnTime.Max);
      reader.TryRead(out Shuffle);
      reader.TryReadEnum(out TargetType);
      reader.TryReadEnum(out ActivityPeriod);
      // Fills Creatures with the stored ids.
      reader.TryRead(Creatures);
      // Each Eob check lets a block that ends after Creatures load. For example, a block without
      // Immortal leaves it false.
      if (!reader.Eob)
        reader.TryRead(out LifeTime);
      if (!reader.Eob)
        reader.TryRead(out TimeLevel);
      if (!reader.Eob)
        reader.TryRead(out Immortal);
    }
    #endregion
    #region [.helpers.]

    /// <summary>
    /// An index out of range gives "NULL".
    /// </summary>
    private string GetCreatureId(int theIndex)
    {
      if (theIndex < 0 || theIndex >= Creatures.Count)
        return InvalidId;
      return Creatures[theIndex];
    }
    #endregion
    #region [.IComparable implementation.]

    /// <summary>
    /// A null troop sorts before this one; ids are compared with string.CompareTo, which uses the
    /// current culture.
    /// </summary>
    public int CompareTo(Troop theTroop)
    {
      if (theTroop == null)
        return 1;
      return mId.CompareTo(theTroop.mId);
    }
    #endregion
  }
}
