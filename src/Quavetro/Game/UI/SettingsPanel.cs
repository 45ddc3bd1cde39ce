/*
 * Connects the settings screen's selectors to Kernel's audio managers and GameSettings.
 * InitSettings copies the current values into the selectors and must run before SaveSettings.
 * SaveSettings writes the selector positions back, saves and applies them, then updates the
 * localization language. Volume changes are applied live through UpdateVolume while the player
 * moves a selector, so saving takes volumes from the managers rather than from the selectors.
 */
using Engine.Attributes;
using Quavetro.Game.Utils;
using Engine;
using Engine.UI;
using System;
using UnityEngine;

namespace Quavetro.Game.UI
{
    public class SettingsPanel : MonoBehaviour
    {
        /// <summary>
        /// Frame rate caps offered by the FPS selector; the selector index is the position in this
        /// array.
        /// </summary>
        private static int[] fpsValues = new int[] { 60, 100, 200 };

        [FieldName("Sound Volume Selector")]
        [SerializeField]
        private TextSelector mSoundSelector;

        [FieldName("Music Volume Selector")]
        [SerializeField]
        private TextSelector mMusicSelector;

        [FieldName("Ambient Volume Selector")]
        [SerializeField]
        private TextSelector mAmbientSelector;

        [FieldName("Fullscreen Selector")]
        [SerializeField]
        private TextSelector mFullscreenSelector;

        [FieldName("Resolution Selector")]
        [SerializeField]
        private TextSelector mResolutionSelector;

        [FieldName("Hints Selector")]
        [SerializeField]
        private TextSelector mHintsSelector;

        [FieldName("VSync Selector")]
        [SerializeField]
        private TextSelector mVsyncSelector;

        [FieldName("FPS Selector")]
        [SerializeField]
        private TextSelector mFpsSelector;

        [FieldName("Language Selector")]
        [SerializeField]
        private TextSelector mLanguageSelector;

        /// <summary>
        /// Volumes in 0..1 map to selector indices 0..10; a volume of 0.3 shows as index 3, and
        /// index 3 sets 0.3.
        /// </summary>
        private const float mMaxVolume = 10f;

        /// <summary>
        /// SaveSettings writes nothing until InitSettings has run at least once.
        /// </summary>
        private bool mIsInitialized;

        public void InitSettings()
        {
            mIsInitialized = true;
            if (mSoundSelector != null && Kernel.SoundManager != null)
            {
                // Rounding picks the nearest step, so a volume of 0.34 shows as index 3.
                mSoundSelector.SelectedIndex = (int)Mathf.Round(Kernel.SoundManager.Volume * mMaxVolume);
            }
            if (mMusicSelector != null && Kernel.MusicManager != null)
            {
                mMusicSelector.SelectedIndex = (int)Mathf.Round(Kernel.MusicManager.Volume * mMaxVolume);
            }
            if (mAmbientSelector != null && Kernel.AmbientManager != null)
            {
                mAmbientSelector.SelectedIndex = (int)Mathf.Round(Kernel.AmbientManager.Volume * mMaxVolume);
            }
            if (mFullscreenSelector != null)
            {
                // On/off selectors use index 0 for off and 1 for on.
                mFullscreenSelector.SelectedIndex = ((!Kernel.GameSettings.IsFullscreen) ? 0 : 1);
            }
            if (mVsyncSelector != null)
            {
                mVsyncSelector.SelectedIndex = ((!Kernel.GameSettings.VSync) ? 0 : 1);
            }
            if (mHintsSelector != null)
            {
                mHintsSelector.SelectedIndex = ((!Kernel.GameSettings.ShowHints) ? 0 : 1);
            }
            if (mResolutionSelector != null)
            {
                // Items are rebuilt on every call so repeated initialization does not duplicate
                // them; the stored index is applied only after the list is filled.
                mResolutionSelector.RemoveAllItems();
                foreach (var resolution in Kernel.GameSettings.resolutions)
                {
                    mResolutionSelector.AddItem(resolution, null);
                }
                mResolutionSelector.SelectedIndex = Kernel.GameSettings.ResolutionId;
            }
            if (mLanguageSelector != null)
            {
                mLanguageSelector.RemoveAllItems();
                foreach (var language in GameSettings.langArray)
                {
                    mLanguageSelector.AddItem(language, null);
                }
                mLanguageSelector.SelectedIndex = Kernel.GameSettings.LanguageId;
            }
            if (mFpsSelector != null)
            {
                // IndexOf returns -1 for a cap not in fpsValues, which is clamped to 0, so a
                // stored 144 shows as 60.
                mFpsSelector.SelectedIndex = Mathf.Max(0, Array.IndexOf(fpsValues, Kernel.GameSettings.MaxFps));
            }
        }

        public void SaveSettings()
        {
            if (!mIsInitialized)
            {
                return;
            }
            // Volumes come from the managers, which UpdateVolume has already changed.
            if (Kernel.MusicManager != null)
            {
                Kernel.GameSettings.musicValue = Kernel.MusicManager.Volume;
            }
            if (Kernel.AmbientManager != null)
            {
                Kernel.GameSettings.ambientValue = Kernel.AmbientManager.Volume;
            }
            if (Kernel.SoundManager != null)
            {
                Kernel.GameSettings.soundValue = Kernel.SoundManager.Volume;
            }
            if (mFullscreenSelector != null)
            {
                // Any index other than 0 counts as on.
                Kernel.GameSettings.IsFullscreen = mFullscreenSelector.SelectedIndex != 0;
            }
            if (mVsyncSelector != null)
            {
                Kernel.GameSettings.VSync = mVsyncSelector.SelectedIndex != 0;
            }
            if (mHintsSelector != null)
            {
                Kernel.GameSettings.ShowHints = mHintsSelector.SelectedIndex != 0;
            }
            if (mResolutionSelector != null)
            {
                Kernel.GameSettings.ResolutionId = mResolutionSelector.SelectedIndex;
            }
            if (mLanguageSelector != null)
            {
                Kernel.GameSettings.LanguageId = mLanguageSelector.SelectedIndex;
            }
            if (mFpsSelector != null)
            {
                // Writes the cap at the selector position, so a stored value outside fpsValues is
                // replaced by the one shown.
                Kernel.GameSettings.MaxFps = fpsValues[mFpsSelector.SelectedIndex];
            }
            // Settings are saved first, then applied, and the language is read from GameSettings
            // only after that.
            Kernel.GameSettings.SaveSettings();
            Kernel.GameSettings.SetSettings();
            Kernel.Localization.Language = Kernel.GameSettings.language;
        }

        public void UpdateVolume(TextSelector selector)
        {
            if (selector == null)
            {
                return;
            }
            // Example: index 7 divided by 10 gives 0.7.
            var volume = selector.SelectedIndex / mMaxVolume;
            // The sound selector drives both the game sound and UI sound managers; each other
            // selector drives one manager.
            if (selector == mSoundSelector)
            {
                if (Kernel.SoundManager != null)
                {
                    Kernel.SoundManager.Volume = volume;
                }
                if (Kernel.UISoundManager != null)
                {
                    Kernel.UISoundManager.Volume = volume;
                }
            }
            if (selector == mMusicSelector && Kernel.MusicManager != null)
            {
                Kernel.MusicManager.Volume = volume;
            }
            if (selector == mAmbientSelector && Kernel.AmbientManager != null)
            {
                Kernel.AmbientManager.Volume = volume;
            }
        }

        public void SelectPrev(TextSelector selector)
        {
            if (selector != null)
            {
                selector.SelectPrev();
            }
            // Context tips are refreshed even when no selector is given.
            Kernel.ContextTips.Refresh();
        }

        public void SelectNext(TextSelector selector)
        {
            if (selector != null)
            {
                selector.SelectNext();
            }
            Kernel.ContextTips.Refresh();
        }
    }
}
