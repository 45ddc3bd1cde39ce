/*
 * Holds a dungeon's ore entries keyed by ushort, plus a list of vein chances. It reaches the game
 * balance through its parent Dungeon, which sets itself as parent in Expose.
 */
using System.Collections.Generic;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
  public class OreDistribution : Engine.Storage.Collections.SortedList<ushort, Ore>, IChild, IGameBalanceHolder
  {
    private Dungeon mParent;
    public readonly System.Collections.Generic.List<int> VeinChances = new System.Collections.Generic.List<int>();

    public OreDistribution() : base(false)
    { }

    GameBalance IGameBalanceHolder.GameBalance { get { return mParent.GameBalance; } }
    /// <summary>
    /// Assigning anything that is not a Dungeon leaves the parent null.
    /// </summary>
    object IChild.Parent { get { return mParent; } set { mParent = value as Dungeon; } }

    public override ushort GetUniqueItemId()
    {
      ushort anId = GetUniqueItemId<Ore>(this);
      return anId;
    }

    public override ushort GetInvalidItemId()
    {
      return Ore.InvalidId;
    }

    public override void ReadData(BlockReader reader)
    {
      // The vein chances follow the ore list in the record, so read and write must keep this
      // order.
      base.ReadData(reader);
      reader.TryRead(VeinChances);
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);
      writer.WriteArray(VeinChances);
    }
  }
}
