/*
 * Edits the ambient and track entries of the audio settings in an editor panel. Load fills the
 * scene-name and sound-name arrays, loads the settings, and then turns stored names into popup
 * indices. DrawUI shows one foldout per list, with add and remove buttons and per-entry popups
 * that write the chosen names back into the settings. Save points the settings at the balance
 * folder and persists them. Load has to run before drawing, because the popups index into the
 * arrays it fills.
 */
using UnityEngine;
using System.Collections.Generic;
using Quavetro.Game.Settings;
using AudioSettings = Quavetro.Game.Settings.AudioSettings;

namespace Quavetro.Game.Utils
{
    public class GEAudio : GEEditor
    {
        /// <summary>
        /// Shared settings object taken from Kernel.GameBalance.Audio, so every edit in this panel
        /// writes straight into it.
        /// </summary>
        private AudioSettings mAudioData;
        /// <summary>
        /// Filled by Load; the indexScene and indexSound values of each entry are positions in
        /// these arrays.
        /// </summary>
        string[] scenesList;
        string[] soundsList;

        public GEAudio(string name) : base(name) 
        {
            mAudioData = Kernel.GameBalance.Audio;
        }

        public string[] GetAllScenes()
        {
            string[] res = Kernel.ScenePaths.GetAllNames();
            
            return res;
        }

        public string[] GetAllSounds()
        {
            List<string> result = new List<string>();
            // Only the clip names are kept, taken from every AudioClip that Resources finds under
            // this path.
            var files = Resources.LoadAll<AudioClip>("Sounds/Tracks");
            for (int i = 0; i < files.Length; i++)
            {
                result.Add(files[i].name);
            }

            return result.ToArray();
        }

        public override void DrawTop ()
        {
            this.DrawActiveIDField ();
        }

        public override void DrawUI()
        {
            base.DrawUI();
            
            if (ShowFoldout("Ambients"))
            {
                this.DrawAddRemoveButton("new Ambient", mAudioData.ambientSounds, new SoundData());
                DrawList(mAudioData.ambientSounds);
            }

            if (ShowFoldout("Sound tracks"))
            {
                this.DrawAddRemoveButton("new Sound", mAudioData.soundTracks, new SoundData());
                DrawList(mAudioData.soundTracks);
            }
        }

        void DrawList(List<SoundData> list)
        {
            IndentLevel++;
            foreach (var sound in list)
            {
                DrawSoundSettings(sound);
            }
            IndentLevel--;
        }

        void DrawSoundSettings(SoundData sound)
        {
            // A value of -1 marks an index that has not been resolved yet; drawing forces it to 0
            // so the popup and the array lookups below stay in range.
            if (sound.indexScene == -1)
                sound.indexScene = 0;

            if (sound.indexSound == -1)
                sound.indexSound = 0;
            
            if (ShowFoldout(sound.sceneName + ": " + sound.soundName))
            {
                IndentLevel++;
                sound.indexSound = Popup("sound name", sound.indexSound, soundsList);
                sound.indexScene = Popup("scene name", sound.indexScene, scenesList);
                // The stored names are derived from the chosen indices, so changing the popup
                // changes the saved name. For example, indexSound 2 gives soundName =
                // soundsList[2].
                sound.soundName = soundsList[sound.indexSound];
                sound.sceneName = scenesList[sound.indexScene];
                sound.pauseDuration.Min = Field("Pause min", sound.pauseDuration.Min);
                sound.pauseDuration.Max = Field("Pause max", sound.pauseDuration.Max);
                IndentLevel--;
            }
        }

        /// <summary>
        /// Searches the array in order and returns the first match, or 0 when the name is absent,
        /// so a missing name falls back to the first entry.
        /// </summary>
        int GetIndex(string[] list, string etalon)
        {
            for (int i = 0; i < list.Length; i++)
                if (etalon == list[i])
                    return i;
            
            return 0;
        }

        void InitializeValues()
        {
            InitializeDataList(ref mAudioData.ambientSounds);
            InitializeDataList(ref mAudioData.soundTracks);
        }
        
        void InitializeDataList(ref List<SoundData> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Only unresolved (-1) indices are looked up by name; indices that are already set
                // are kept as they are.
                if (list[i].indexScene == -1)
                    list[i].indexScene = GetIndex(scenesList, list[i].sceneName);
                
                if (list[i].indexSound == -1)
                    list[i].indexSound = GetIndex(soundsList, list[i].soundName);
            }
        }
        public override void Load()
        {
            scenesList = GetAllScenes();
            soundsList = GetAllSounds();
            // The name arrays are filled first because InitializeValues reads them through
            // GetIndex; the settings are loaded before that so the names being resolved are the
            // current ones.
            mAudioData.Load();

            InitializeValues();
        }

        public override void Save()
        {
            // Sets the folder from the current balance path before writing.
            mAudioData.FolderPath = Kernel.GameBalance.BalancePath;
            mAudioData.Save();
        }
    }
}
