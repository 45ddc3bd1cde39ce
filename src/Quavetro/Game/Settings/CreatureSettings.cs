/*
 * Sorted list of Creature entries keyed by string id, stored in EnemySettings.txt and attached to
 * a GameBalance parent. At construction it uses reflection to collect types derived from
 * CreatureAI into a map from short class name to Type, which TryGetAiType serves.
 */
namespace Quavetro.Game.Settings
{
  using System;
  using System.Collections.Generic;
  using Fauna;
  using Engine.Common;
  using Engine.Storage;
  using Utils;

  public class CreatureSettings: SortedListSettings<string, Creature>, IChild, IGameBalanceHolder
  {
    public CreatureSettings()
    {
      FileName = "EnemySettings.txt";
      FillAiTypes();
    }

    #region IChild

    object IChild.Parent
    {
      get { return mParent; }
      set { mParent = value as GameBalance; }
    }

    #endregion

    #region IGameBalanceHolder

    GameBalance IGameBalanceHolder.GameBalance
    {
      get { return mParent; }
    }

    #endregion

    /// <summary>
    /// Возвращает родительский объект
    /// </summary>
    public GameBalance Parent
    {
      get { return mParent; }
    }

    public override string GetUniqueItemId()
    {
      // Ids look like ID_0042; GetInvalidItemId uses the literal NULL.
      return GetUniqueItemId<Creature>(this, "ID_{0:0000}");
    }

    public override string GetInvalidItemId()
    {
      return "NULL";
    }

    private void FillAiTypes()
    {
      mAiTypes.Clear();
      List<Type> lList = new List<Type>();
      Utils.FillDerivedTypeList(typeof(CreatureAI), lList, 0, 5);
      foreach (Type lType in lList)
      {
        // The short name is the text after the last dot of FullName. A type with no dot is
        // skipped, and among types that share a short name the first one found wins.
        int lIndex = lType.FullName.LastIndexOf('.');
        if (lIndex < 0)
          continue;
        string lName = lType.FullName.Substring(lIndex + 1);
        if (mAiTypes.ContainsKey(lName))
          continue;
        mAiTypes.Add(lName, lType);
      }
    }

    public bool TryGetAiType(string theAiName, out Type aType)
    {
      return mAiTypes.TryGetValue(theAiName, out aType);
    }

    /// <summary>
    /// Владелец настроек
    /// </summary>
    private GameBalance mParent;

    private readonly Dictionary<string, Type> mAiTypes = new Dictionary<string, Type>();
  }
}
