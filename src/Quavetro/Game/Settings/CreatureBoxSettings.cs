/*
 * Item settings for CreatureBox entries, stored in CreatureSettings.txt.
 */
namespace Quavetro.Game.Settings
{
  public class CreatureBoxSettings : BaseItemSettings<CreatureBox>
  {
    public CreatureBoxSettings()
    {
      FileName = "CreatureSettings.txt";
    }
  }
}
