/*
 * Item settings for Lamp entries, with LampSettings.txt as their file name.
 */
using Quavetro.Game.Items;

namespace Quavetro.Game.Settings
{
    public class LampSettings: BaseItemSettings<Lamp>
    {
        public LampSettings()
        {
            FileName = "LampSettings.txt";
        }
    }
}
