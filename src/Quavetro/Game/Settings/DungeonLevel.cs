/*
 * Holds the item chances for one chest depth level, identified by Id; the copy constructor builds
 * a new ItemChance for every entry.
 */
using Engine.Storage.Collections;
using Quavetro.Game.Items;

namespace Quavetro.Game.Settings
{
  public class DungeonLevel : List<ItemChance>
  {
    public int Id;

    public DungeonLevel(int id) : base(true)
    {
      Id = id;
    }

    public DungeonLevel(DungeonLevel etalon) : base(true)
    {
      this.Id = etalon.Id;
      for (int i = 0; i < etalon.Count; i++)
        this.Add(new ItemChance(etalon[i]));
    }
  }
}
