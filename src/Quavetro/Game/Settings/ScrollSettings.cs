/*
 * Item settings for Scroll entries, with ScrollSettings.txt as their file name.
 */
namespace Quavetro.Game.Settings
{
    public class ScrollSettings: BaseItemSettings<Scroll>
    {
        public ScrollSettings()
        {
            FileName = "ScrollSettings.txt";
        }
    }
}
