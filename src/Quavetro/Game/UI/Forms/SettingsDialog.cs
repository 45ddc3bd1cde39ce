/*
 * Settings screen that edits audio volumes, display options, hints, language and frame cap, then
 * either commits them to Kernel.GameSettings or rolls the audio back. Each activation copies
 * current values from the audio managers and GameSettings into the sliders and selectors. Volume
 * changes are pushed to the managers at once through OnVolumeChange, so they are heard before
 * saving. PressSave marks the session as accepted, writes everything into GameSettings, saves and
 * applies it, and updates the localization language. Deactivating without PressSave calls
 * RevertSettings from OnDeactivate, which restores only the three volumes from GameSettings; the
 * selectors are reloaded on the next activation.
 */
namespace Quavetro.Game.UI.Forms
{
    using System;
    using Engine.Attributes;
    using Engine.UI;
    using Engine.UI.Forms;
    using Rewired;
    using UnityEngine;
    using Utils;

    public class SettingsDialog : Form
    {
        #region Constants

        public const string PrefabName = "Settings";

        #endregion

        #region Fields

        /// <summary>
        /// True only after PressSave in the current activation; OnActivate clears it and
        /// OnDeactivate reads it to decide whether to restore the stored volumes.
        /// </summary>
        private bool result;

        /// <summary>
        /// Frame caps offered by fpsSelector, matched by position: selector index 0 maps to 200, 1
        /// to 100 and 2 to 60. InitSettings looks up the current cap here, and SaveSettings indexes
        /// into it with the selected index.
        /// </summary>
        private int[] fpsValues = new[] { 200, 100, 60};
        [SerializeField]
        [FieldName("Music Slider")]
        private SliderEx musicSlider;
        [SerializeField]
        [FieldName("Ambient Slider")]
        private SliderEx ambientSlider;
        [SerializeField]
        [FieldName("Sound Slider")]
        private SliderEx soundSlider;
        [SerializeField]
        [FieldName("Fullscreen Selector")]
        private TextSelector fullscreenSelector;
        [FieldName("Resolution Selector")]
        [SerializeField]
        private TextSelector resolutionSelector;
        [FieldName("Hints Selector")]
        [SerializeField]
        private TextSelector hintsSelector;
        [FieldName("VSync Selector")]
        [SerializeField]
        private TextSelector vsyncSelector;
        [SerializeField]
        [FieldName("FPS Selector")]
        private TextSelector fpsSelector;
        [SerializeField]
        [FieldName("Language Selector")]
        private TextSelector languageSelector;

        #endregion

        #region Event handlers

        /// <summary>
        /// Steps the music slider by 0.05 on VolumeDown or VolumeUp, so 0.50 becomes 0.45 or 0.55;
        /// every other action is ignored. The sound and ambient handlers below follow the same
        /// pattern for their own sliders.
        /// </summary>
        private void OnMusicVolimeInput(int action, GameObject selectedObject)
        {
            if (action == RewiredActions.VolumeDown)
            {
                musicSlider.value -= 0.05f;
                return;
            }
            if (action == RewiredActions.VolumeUp)
            {
                musicSlider.value += 0.05f;
                return;
            }
        }

        private void OnSoundVolimeInput(int action, GameObject selectedObject)
        {
            if (action == RewiredActions.VolumeDown)
            {
                soundSlider.value -= 0.05f;
                return;
            }
            if (action == RewiredActions.VolumeUp)
            {
                soundSlider.value += 0.05f;
                return;
            }
        }

        private void OnAmbientVolimeInput(int action, GameObject selectedObject)
        {
            if (action == RewiredActions.VolumeDown)
            {
                ambientSlider.value -= 0.05f;
                return;
            }
            if (action == RewiredActions.VolumeUp)
            {
                ambientSlider.value += 0.05f;
                return;
            }
        }

        /// <summary>
        /// Moves the hints selector one item back on LeftSelect or forward on RightSelect and
        /// ignores other actions; the fullscreen, resolution, vsync, language and fps handlers
        /// below do the same for their own selectors.
        /// </summary>
        private void OnHintsInput(int action, GameObject selectedObject)
        {
            if (action == RewiredActions.LeftSelect)
            {
                hintsSelector.SelectPrev();
                return;
            }
            if (action == RewiredActions.RightSelect)
            {
                hintsSelector.SelectNext();
                return;
            }
        }

        private void OnFullscreenInput(int action, GameObject selectedObject)
        {
            if (action == RewiredActions.LeftSelect)
            {
                fullscreenSelector.SelectPrev();
                return;
            }
            if (action == RewiredActions.RightSelect)
            {
                fullscreenSelector.SelectNext();
                return;
            }
        }

        private void OnResolutionInput(int action, GameObject selectedObject)
        {
            if (action == RewiredActions.LeftSelect)
            {
                resolutionSelector.SelectPrev();
                return;
            }
            if (action == RewiredActions.RightSelect)
            {
                resolutionSelector.SelectNext();
                return;
            }
        }

        private void OnVSyncInput(int action, GameObject selectedObject)
        {
            if (action == RewiredActions.LeftSelect)
            {
                vsyncSelector.SelectPrev();
                return;
            }
            if (action == RewiredActions.RightSelect)
            {
                vsyncSelector.SelectNext();
                return;
            }
        }

        private void OnLanguageInput(int action, GameObject selectedObject)
        {
            if (action == RewiredActions.LeftSelect)
            {
                languageSelector.SelectPrev();
                return;
            }
            if (action == RewiredActions.RightSelect)
            {
                languageSelector.SelectNext();
                return;
            }
        }

        private void OnFpsInput(int action, GameObject selectedObject)
        {
            if (action == RewiredActions.LeftSelect)
            {
                fpsSelector.SelectPrev();
                return;
            }

            // This branch has no early return, unlike the other handlers, but because it is the
            // last check the behaviour is the same.
            if (action == RewiredActions.RightSelect)
            {
                fpsSelector.SelectNext();
            }
        }

        #endregion

        #region Form overrides

        /// <summary>
        /// Registers input bindings after base.OnExpose: each control gets two action codes routed
        /// to its own handler, and the handler then picks what to do by the action it receives. The
        /// three sliders share one pair of codes and the six selectors share another.
        /// </summary>
        protected override void OnExpose()
        {
            base.OnExpose();

            FormInputAction.AddAction(musicSlider.gameObject, 84, OnMusicVolimeInput, true, true, 0.3f);
            FormInputAction.AddAction(musicSlider.gameObject, 83, OnMusicVolimeInput, true, true, 0.3f);

            FormInputAction.AddAction(soundSlider.gameObject, 84, OnSoundVolimeInput, true, true, 0.3f);
            FormInputAction.AddAction(soundSlider.gameObject, 83, OnSoundVolimeInput, true, true, 0.3f);

            FormInputAction.AddAction(ambientSlider.gameObject, 84, OnAmbientVolimeInput, true, true, 0.3f);
            FormInputAction.AddAction(ambientSlider.gameObject, 83, OnAmbientVolimeInput, true, true, 0.3f);

            FormInputAction.AddAction(hintsSelector.gameObject, 81, OnHintsInput, true, true, 0.3f);
            FormInputAction.AddAction(hintsSelector.gameObject, 82, OnHintsInput, true, true, 0.3f);

            FormInputAction.AddAction(fullscreenSelector.gameObject, 81, OnFullscreenInput, true, true, 0.3f);
            FormInputAction.AddAction(fullscreenSelector.gameObject, 82, OnFullscreenInput, true, true, 0.3f);

            FormInputAction.AddAction(resolutionSelector.gameObject, 81, OnResolutionInput, true, true, 0.3f);
            FormInputAction.AddAction(resolutionSelector.gameObject, 82, OnResolutionInput, true, true, 0.3f);

            FormInputAction.AddAction(vsyncSelector.gameObject, 81, OnVSyncInput, true, true, 0.3f);
            FormInputAction.AddAction(vsyncSelector.gameObject, 82, OnVSyncInput, true, true, 0.3f);

            FormInputAction.AddAction(languageSelector.gameObject, 81, OnLanguageInput, true, true, 0.3f);
            FormInputAction.AddAction(languageSelector.gameObject, 82, OnLanguageInput, true, true, 0.3f);

            FormInputAction.AddAction(fpsSelector.gameObject, 81, OnFpsInput, true, true, 0.3f);
            FormInputAction.AddAction(fpsSelector.gameObject, 82, OnFpsInput, true, true, 0.3f);
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            mInput = null;
        }

        /// <summary>
        /// Controls are loaded from current state before result is cleared, so each opening starts
        /// as an unsaved session even if the previous one was saved.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            InitSettings();

            result = false;
        }

        /// <summary>
        /// A close without PressSave undoes the live volume previews through RevertSettings; the
        /// display, hints, language and fps choices are only applied in SaveSettings, so they need
        /// no undo here.
        /// </summary>
        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            if (!result)
            {
                RevertSettings();
            }
        }

        #endregion

        #region Public and override methods

        /// <summary>
        /// result is set first so that the deactivation that follows does not revert the volumes
        /// SaveSettings is about to store.
        /// </summary>
        public void PressSave()
        {
            result = true;

            SaveSettings();

            DeactivateSelf();
        }

        /// <summary>
        /// Opens the Credits form through the owning manager and does nothing when the form has no
        /// manager; PressControls below does the same for the Controls form.
        /// </summary>
        public void PressCredits()
        {
            if (mManager != null)
            {
                mManager.Activate("Credits");
            }
        }

        public void PressControls()
        {
            if (mManager != null)
            {
                mManager.Activate("Controls");
            }
        }

        /// <summary>
        /// Slider change callback: it finds which slider fired by reference comparison and pushes
        /// its value straight to the matching audio manager, which is what makes volume changes
        /// audible before saving. A slider that matches none of the three, or a missing manager, is
        /// ignored.
        /// </summary>
        public void OnVolumeChange(SliderEx slider)
        {
            if (slider == musicSlider)
            {
                if (Kernel.MusicManager != null)
                {
                    Kernel.MusicManager.Volume = slider.value;
                }
            }
            else if (slider == ambientSlider)
            {
                if (Kernel.AmbientManager != null)
                {
                    Kernel.AmbientManager.Volume = slider.value;
                }
            }
            else if (slider == soundSlider)
            {
                if (Kernel.SoundManager != null)
                {
                    Kernel.SoundManager.Volume = slider.value;
                }
            }
        }

        /// <summary>
        /// Fills the controls from current state and skips any control that is not assigned.
        /// Volumes come from the live managers rather than from GameSettings, so the sliders show
        /// the level the managers are playing at right now.
        /// </summary>
        private void InitSettings()
        {
            if (musicSlider != null && Kernel.MusicManager != null)
            {
                musicSlider.value = Kernel.MusicManager.Volume;
            }

            if (ambientSlider != null && Kernel.AmbientManager != null)
            {
                ambientSlider.value = Kernel.AmbientManager.Volume;
            }

            if (soundSlider != null && Kernel.SoundManager != null)
            {
                soundSlider.value = Kernel.SoundManager.Volume;
            }
            if (fullscreenSelector != null)
            {
                // Index 0 means fullscreen and 1 windowed, the opposite order from the vsync and
                // hints selectors, where 1 means on; SaveSettings uses the same mappings in
                // reverse.
                fullscreenSelector.SelectedIndex = Kernel.GameSettings.IsFullscreen ? 0 : 1 ;
            }
            if (vsyncSelector != null)
            {
                vsyncSelector.SelectedIndex = Kernel.GameSettings.VSync ? 1 : 0;
            }
            if (hintsSelector != null)
            {
                hintsSelector.SelectedIndex = Kernel.GameSettings.ShowHints ? 1 : 0;
            }

            if (resolutionSelector != null)
            {
                // Items are cleared before being re-added so repeated activations do not stack
                // duplicate entries. The selected index is set only after the list is rebuilt,
                // because ResolutionId is a position in Kernel.GameSettings.resolutions.
                resolutionSelector.RemoveAllItems();
                foreach (var item in Kernel.GameSettings.resolutions)
                {
                    resolutionSelector.AddItem(item, null);
                }
                resolutionSelector.SelectedIndex = Kernel.GameSettings.ResolutionId;
            }
            if (languageSelector != null)
            {
                // Rebuilt the same way from the static GameSettings.langArray, with LanguageId as
                // a position in that array.
                languageSelector.RemoveAllItems();
                foreach (var item in GameSettings.langArray)
                {
                    languageSelector.AddItem(item, null);
                }
                languageSelector.SelectedIndex = Kernel.GameSettings.LanguageId;
                languageSelector.IsReadOnly = false;
            }
            if (fpsSelector != null)
            {
                // Array.IndexOf returns -1 for a cap not in fpsValues, and Mathf.Max turns that
                // into index 0. For example, MaxFps 60 selects index 2, while MaxFps 144 selects
                // index 0, which is 200.
                fpsSelector.SelectedIndex = Mathf.Max(0, Array.IndexOf(fpsValues, Kernel.GameSettings.MaxFps));
                
            }
        }

        /// <summary>
        /// Copies the managers' current volumes and the selector choices into Kernel.GameSettings,
        /// then saves and applies them. Volumes are read from the managers, not the sliders,
        /// because OnVolumeChange has already pushed the slider values there.
        /// </summary>
        private void SaveSettings()
        {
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

            if (fullscreenSelector != null)
            {
                Kernel.GameSettings.IsFullscreen = (fullscreenSelector.SelectedIndex == 0);
            }
            if (vsyncSelector != null)
            {
                // Any index other than 0 counts as on, matching the 1-is-on mapping used in
                // InitSettings.
                Kernel.GameSettings.VSync = (vsyncSelector.SelectedIndex != 0);
            }
            if (hintsSelector != null)
            {
                Kernel.GameSettings.ShowHints = (hintsSelector.SelectedIndex != 0);
            }

            if (resolutionSelector != null)
            {
                Kernel.GameSettings.ResolutionId = resolutionSelector.SelectedIndex;
            }
            if (languageSelector != null)
            {
                Kernel.GameSettings.LanguageId = languageSelector.SelectedIndex;
            }
            if (fpsSelector != null)
            {
                // Reverse of the lookup in InitSettings: selected index 1 stores 100 as the cap.
                Kernel.GameSettings.MaxFps = fpsValues[fpsSelector.SelectedIndex];                
            }

            // The settings are persisted first and then applied. Kernel.Localization.Language is
            // set afterwards from GameSettings.language, after every field above has been written.
            Kernel.GameSettings.SaveSettings();
            Kernel.GameSettings.SetSettings();

            Kernel.Localization.Language = Kernel.GameSettings.language;
        }

        /// <summary>
        /// Restores the three volumes from the values last stored in GameSettings, which undoes any
        /// live slider previews; any manager that is missing is skipped.
        /// </summary>
        private void RevertSettings()
        {
            if (Kernel.MusicManager != null)
            {
                Kernel.MusicManager.Volume = Kernel.GameSettings.musicValue;
            }

            if (Kernel.AmbientManager != null)
            {
                Kernel.AmbientManager.Volume = Kernel.GameSettings.ambientValue;
            }

            if (Kernel.SoundManager != null)
            {
                Kernel.SoundManager.Volume = Kernel.GameSettings.soundValue;
            }
        }

        #endregion
    }
}
