/*
 * Names one characteristic in an entity's list and resolves its live Characteristic data on
 * demand. The record stores the name: CharacteristicCache turns it into a ushort id on read and
 * back into a name on write. The game balance is reached through the EntityDescription parent.
 */
using System;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
  public class EntityCharacteristic : DataBlock, IOwnerId<ushort>, IChild, IDisposable, IComparable<EntityCharacteristic>
  {
    public const ushort InvalidId = ushort.MaxValue;
    private ushort mId = InvalidId;
    private EntityDescription mParent;
    // Транзиентные переменные
    private Characteristic mData;

    ushort IOwnerId<ushort>.Id { get { return mId; } set { mId = value; } }

    object IChild.Parent { get { return mParent; } set { mParent = value as EntityDescription; } }

    public EntityCharacteristic()
    {
    }

    /// <summary> Список характеристик </summary>
    public EntityDescription Parent { get { return mParent; } }
    public ushort Id { get { return mId; } }
    /// <summary> Название характеристики </summary>
    public string Name { get { return Data != null ? mData.Text : "NULL"; } }
    /// <summary> Тип характеристики, понятный для программы </summary>
    public CharacteristicType Type { get { return (CharacteristicType)mId; } }
    /// <summary> Текущее значение </summary>
    public Characteristic Data { get { return UpdateData(); } }
    public GameBalance GameBalance { get { return mParent != null ? mParent.GameBalance : null; } }

    public override void ReadData(BlockReader reader)
    {
      reader.TryRead(out string aName);
      mId = CharacteristicCache.GetValue(aName);
    }

    public override void WriteData(BlockWriter writer)
    {
      writer.Write(CharacteristicCache.GetName(mId));
    }

    // IDisposable

    public void Dispose()
    {
      // Drops only the cached data; the next Data access looks it up again.
      mData = null;
    }

    /// <summary>
    /// Returns the cached data while its Id still matches mId. Otherwise it looks the id up in the
    /// balance's Characteristics and caches the result, which is null when no balance is reachable.
    /// </summary>
    public Characteristic UpdateData()
    {
      if (mData != null && mData.Id == mId)
        return mData;

      GameBalance aBalance = GameBalance;
      mData = aBalance != null ? aBalance.Characteristics.Get(mId) : null;
      return mData;
    }

    public int CompareTo(EntityCharacteristic theOther)
    {
      // A null other sorts before this entry.
      if (theOther == null)
        return 1;
      return Id.CompareTo(theOther.Id);
    }
  }
}
