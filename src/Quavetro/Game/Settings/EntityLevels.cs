/*
 * List of per-level data blocks attached to a parent holder, through which it reaches GameBalance;
 * levels are numbered from 1.
 */
namespace Quavetro.Game.Settings
{
  using Engine.Common;
  using Engine.Storage;
  using Engine.Storage.Collections;
  using Utils;

  public class EntityLevels<TLevel>: List<TLevel>, IChild, IGameBalanceHolder where TLevel: DataBlock, new()
  {
    public EntityLevels()
    {
    }

    #region IChild

    object IChild.Parent
    {
      get { return mParent; }
      set { mParent = value as IGameBalanceHolder; }
    }

    #endregion

    /// <summary>
    /// Возвращает родительский объект
    /// </summary>
    public IGameBalanceHolder Parent
    {
      get { return mParent; }
    }

    public GameBalance GameBalance
    {
      get { return mParent != null ? mParent.GameBalance : null; }
    }

    public TLevel GetLevel(int theLevelId)
    {
      // Level ids are 1-based: level 1 maps to index 0, and level 5 to index 4.
      int lLevelId = theLevelId - 1;
      return GetByIndex(lLevelId);
    }

    private IGameBalanceHolder mParent;
  }
}
