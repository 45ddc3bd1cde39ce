/*
 * Chest loot settings stored in ChestSettings.txt: three item sets appended after the base
 * settings. Load and Save both go through the base data, then SafeItemSet, BotItemSet and
 * GraveItemChanceSet in one fixed order. Reordering either side breaks reading files written by
 * the other.
 */
namespace Quavetro.Game.Settings
{
  using System.IO;
  using Items;

  public class ChestSettings : BaseSettings
  {
    public ItemSet SafeItemSet = new ItemSet();
    public ItemChanceSet BotItemSet = new ItemChanceSet();
    public ItemChanceSet GraveItemChanceSet = new ItemChanceSet();

    public ChestSettings()
    {
      FileName = "ChestSettings.txt";
    }

    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);
      SafeItemSet.Load(theReader);
      BotItemSet.Load(theReader);
      GraveItemChanceSet.Load(theReader);
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);
      SafeItemSet.Save(theWriter);
      BotItemSet.Save(theWriter);
      GraveItemChanceSet.Save(theWriter);
    }
  }
}
