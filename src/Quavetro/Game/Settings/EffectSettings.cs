/*
 * Keeps all Effect entries keyed by string id under a GameBalance parent, and builds parallel id
 * and name arrays for choosing an effect.
 */
using Engine.Common;
using Engine.Storage.Collections;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
  // Настройки списка эффектов
  public class EffectSettings : SortedListSettings<string, Effect>, IChild, IGameBalanceHolder
  {
    private GameBalance mParent;

    public EffectSettings()
    {
      FileName = "EffectSettings.txt";
    }

    object IChild.Parent
    {
      get { return mParent; }
      set { mParent = value as GameBalance; }
    }

    public GameBalance Parent { get { return mParent; } }

    public override string GetUniqueItemId()
    {
      // Passes the format EFFECT_{0} to the base helper that produces the new id.
      string anId = GetUniqueItemId<Effect>(this, "EFFECT_{0}");
      return anId;
    }

    public override string GetInvalidItemId()
    {
      return Effect.InvalidId;
    }

    public void FillArrays(out string[] theEffectIds, out string[] theEffectNames)
    {
      // Both arrays get one extra slot. Index 0 holds the invalid id named None, and effect i goes
      // to i + 1, so three effects give arrays of length four.
      theEffectIds = new string[Count + 1];
      theEffectNames = new string[Count + 1];

      theEffectIds[0] = Effect.InvalidId;
      theEffectNames[0] = "None";

      for (int i = 0; i < Count; ++i)
      {
        Effect effect = mItems[i];
        theEffectIds[i + 1] = effect.Id;
        theEffectNames[i + 1] = effect.Name;
      }
    }

    public GameBalance GameBalance { get { return mParent; } }
  }
}
