/*
 * Editor page for the game balance's day-cycle settings. It shows numeric fields plus a foldout
 * with one days value per difficulty level. Load and Save are handed straight to the settings
 * object.
 */
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GEDayCycle : GEEditor
    {
        private DayCycleSettings mDayCycleSettings;

        public GEDayCycle(string name) : base(name)
        {
            // Keeps the settings instance from the game balance, so the fields below edit it
            // directly.
            mDayCycleSettings = Kernel.GameBalance.DayCycleSettings;
        }

        /// <summary>
        /// Left empty, so nothing is drawn above the settings.
        /// </summary>
        public override void DrawTop()
        {
        }

        public override void DrawUI()
        {
            base.DrawUI();
            DrawSettings();
        }

        private void DrawSettings()
        {
            mDayCycleSettings.HourLength = Field("Hour length (sec)", mDayCycleSettings.HourLength);
            mDayCycleSettings.HourCount = Field("Hour count", mDayCycleSettings.HourCount);
            mDayCycleSettings.DayHourCount = Field("Day hour count", mDayCycleSettings.DayHourCount);
            mDayCycleSettings.StartHour = Field("Start hour", mDayCycleSettings.StartHour);
            mDayCycleSettings.DayNightTransitionDuration = Field("Day Night Transition Duration (Hours)", mDayCycleSettings.DayNightTransitionDuration);
            // The difficulty list is drawn only while its foldout is open.
            bool show = ShowFoldout("Difficulty");
            if (show)
            {
                for (int i = 0; i < mDayCycleSettings.DifficultyLevels.Length; i++)
                {
                    // Labels are 1-based: index 0 shows as "Level 1".
                    mDayCycleSettings.DifficultyLevels[i] = Field("Level " + (i + 1) + " (days)",
                        mDayCycleSettings.DifficultyLevels[i]);
                }
            }
        }


        /// <summary>
        /// Both Load and Save act on the settings object itself.
        /// </summary>
        public override void Load()
        {
            mDayCycleSettings.Load();
        }

        public override void Save()
        {
            mDayCycleSettings.Save();
        }
    }
}
