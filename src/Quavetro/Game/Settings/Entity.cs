/*
 * Game entity of a given EntityType whose characteristic values live in a CharacteristicMap it
 * owns. The entity reaches GameBalance through its parent holder and caches the matching
 * EntityDescription. Value reads and writes consult that description and drop any characteristic
 * it does not list. Expose links the map to the entity, and Dispose undoes it.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using Rpgs;
  using Engine.Common;
  using Engine.Storage;
  using Utils;

  public class Entity: DataBlock, ICopyable<Entity>, IChild, IGameBalanceHolder, IResettable, IDisposable
  {
    public Entity(EntityType theEntityType)
    {
      mEntityType = theEntityType;
      // Expose is virtual, so an override in a derived class runs here, before that class's
      // constructor body.
      Expose();
    }

    #region IChild

    object IChild.Parent
    {
      get { return mParent; }
      set { mParent = value as IGameBalanceHolder; }
    }

    #endregion

    public EntityType EntityType
    {
      get { return mEntityType; }
    }

    /// <summary>
    /// Возвращает родительский объект
    /// </summary>
    public IGameBalanceHolder Parent
    {
      get { return mParent; }
    }

    public CharacteristicMap Characteristics
    {
      get { return mCharacteristics; }
    }

    public GameBalance GameBalance
    {
      get { return mParent != null ? mParent.GameBalance : null; }
    }

    public EntityDescription Description
    {
      get { return UpdateDescription(); }
    }

    public virtual void Expose()
    {
      ((IChild)mCharacteristics).Parent = this;
      mCharacteristics.Expose();
    }

    public virtual void Dispose()
    {
      mCharacteristics.Dispose();
      ((IChild)mCharacteristics).Parent = null;
    }

    public override void Load(System.IO.StreamReader theReader)
    {
      base.Load(theReader);
      mCharacteristics.Load(theReader);
    }

    public override void Save(System.IO.StreamWriter theWriter)
    {
      base.Save(theWriter);
      mCharacteristics.Save(theWriter);
    }

    public EntityDescription UpdateDescription()
    {
      // The cached description is reused while its Type still matches; otherwise it is fetched
      // using the entity type as a ushort id. With no GameBalance the result is null, and the
      // lookup repeats on the next call.
      if (mDescription != null && mDescription.Type == mEntityType)
        return mDescription;

      GameBalance lGameBalance = GameBalance;
      mDescription = lGameBalance != null ? lGameBalance.EntityDescriptions.Get((ushort)mEntityType) : null;
      return mDescription;
    }

    public bool TryGetValue(ushort theCharId, out int theValue)
    {
      // Reading Description refreshes mDescription, so ContainsId checks against the current one.
      // Without a description any id passes; otherwise an unlisted id is removed from the map and
      // reported absent with value 0.
      if (Description == null || mDescription.ContainsId(theCharId))
        return mCharacteristics.TryGetValue(theCharId, out theValue);

      theValue = 0;
      mCharacteristics.Remove(theCharId);
      return false;
    }

    public bool TryGetValue(ushort theCharId, out float theValue)
    {
      if (Description == null || mDescription.ContainsId(theCharId))
        return mCharacteristics.TryGetValue(theCharId, out theValue);

      theValue = 0;
      mCharacteristics.Remove(theCharId);
      return false;
    }

    public bool SetValue(ushort theCharId, int theValue)
    {
      if (Description == null || mDescription.ContainsId(theCharId))
        return mCharacteristics.SetValue(theCharId, theValue);

      mCharacteristics.Remove(theCharId);
      return false;
    }

    public bool SetValue(ushort theCharId, float theValue)
    {
      if (Description == null || mDescription.ContainsId(theCharId))
        return mCharacteristics.SetValue(theCharId, theValue);

      mCharacteristics.Remove(theCharId);
      return false;
    }

    public Entity Copy(Entity theOther)
    {
      // Copies only the characteristic values; type, parent and cached description are untouched.
      mCharacteristics.Copy(theOther.mCharacteristics);
      return this;
    }

    protected IGameBalanceHolder mParent;
    protected EntityDescription mDescription;

    protected EntityType mEntityType = EntityType.Undefined;
    protected CharacteristicMap mCharacteristics = new CharacteristicMap();
  }
}
