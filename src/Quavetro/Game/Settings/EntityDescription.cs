/*
 * Lists the characteristics of one entity type, keyed by ushort, and supplies the entity's
 * localized name. The entity type doubles as the owner id. The game balance is found through the
 * EntityDescriptions parent's own parent.
 */
using System;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
  // список характеристик сущности
  public class EntityDescription : SortedList<ushort, EntityCharacteristic>, IOwnerId<ushort>, IComparable<EntityDescription>, IChild
  {
    public const ushort InvalidId = ushort.MaxValue;
    private EntityType mType = EntityType.Undefined;
    private EntityDescriptions mParent;
    public string NameId = string.Empty;

    ushort IOwnerId<ushort>.Id { get { return (ushort)mType; } set { mType = (EntityType)value; } }
    object IChild.Parent { get { return mParent; } set { mParent = value as EntityDescriptions; } }

    public EntityDescription() : base(true)
    {
    }

    /// <summary>
    /// Тип состояния
    /// </summary>
    public EntityType Type { get { return mType; } }
    /// <summary>
    /// Список состояний
    /// </summary>
    public EntityDescriptions Parent { get { return mParent; } }
    /// <summary>
    /// The balance sits two levels up and is null when this description has no parent.
    /// </summary>
    public GameBalance GameBalance { get { return mParent != null ? mParent.Parent : null; } }
    public ILocalization Localization { get { return GameBalance != null ? GameBalance.Localization : null; } }
    /// <summary>
    /// Without a localization the raw id is shown in braces, so NameId X gives {X}.
    /// </summary>
    public string Name { get { return Localization != null ? Localization.Get(NameId) : "{" + NameId + "}"; } }

    public override ushort GetUniqueItemId()
    {
      return GetUniqueItemId<EntityCharacteristic>(this);
    }

    public override ushort GetInvalidItemId()
    {
      return InvalidId;
    }

    public override void ReadData(BlockReader reader)
    {
      // Type and NameId come before the characteristic list in the record, matching the order
      // WriteData writes them.
      reader.TryReadEnum(out mType);
      reader.TryRead(out NameId);
      base.ReadData(reader);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(mType);
      writer.Write(NameId);
      base.WriteData(writer);
    }

    /// <summary>
    /// Sorts by the numeric entity type; a null other sorts first.
    /// </summary>
    public int CompareTo(EntityDescription theOther)
    {
      if (theOther == null)
        return 1;
      return ((ushort)mType).CompareTo((ushort)theOther.mType);
    }
  }
}
