/*
 * Keeps every EntityDescription keyed by entity type under a GameBalance parent, with the file
 * name EntitySettings.txt and ushort.MaxValue as the invalid key.
 */
using Engine.Common;
using Engine.Storage.Collections;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
  public class EntityDescriptions : SortedListSettings<ushort, EntityDescription>, IChild
  {
    private GameBalance mParent;

    public EntityDescriptions()
    {
      FileName = "EntitySettings.txt";
    }

    object IChild.Parent
    {
      get { return mParent; }
      // Assigning anything that is not a GameBalance leaves the parent null.
      set { mParent = value as GameBalance; }
    }

    public GameBalance Parent { get { return mParent; } }

    public override ushort GetUniqueItemId()
    {
      return GetUniqueItemId<EntityDescription>(this);
    }

    public override ushort GetInvalidItemId()
    {
      return EntityDescription.InvalidId;
    }
  }
}
