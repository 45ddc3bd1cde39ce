/*
 * Runs two per-scene playlists, ambient and music, with track names taken from the game balance
 * data for the scene. StartSceneTracks loads both lists and starts one track of each. When an
 * ambient track stops, the next one begins at once. When a music track stops, a pause is set, and
 * Update counts it down before the next music track fades in; the owner must call Update every
 * frame. Both playlists wrap to their start after the last track.
 */
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine.Audio;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Audio
{
    public class TrackManager
    {
        /// <summary>
        /// Positions in ambientTracks and musicTracks; the PlayNext methods advance them before
        /// playing and wrap them to 0.
        /// </summary>
        private int mAmbientIndex;
        private int mMusicIndex;

        private string mSceneName = string.Empty;
        private List<string> ambientTracks = new List<string>();
        private List<string> musicTracks = new List<string>();

        private AudioPlayer mAmbientPlayer;
        private AudioPlayer mMusicPlayer;

        /// <summary>
        /// Seconds left before the next music track; 0 means no pause is running.
        /// </summary>
        private float mMusicPauseTime = 0.0f;

        private readonly MusicManager mMusicManager;
        private readonly AmbientManager mAmbientManager;
        private readonly GameBalance mGameBalance;

        public TrackManager(
            MusicManager theMusicManager,
            AmbientManager theAbientManager,
            GameBalance theGameBalance)
        {
            mMusicManager = theMusicManager;
            mAmbientManager = theAbientManager;
            mGameBalance = theGameBalance;
        }

        public void Update(float theDelta)
        {
            // Example: with 0.05 s left and a 0.1 s frame the value drops to -0.05, is clamped to
            // 0, and the next track starts in the same call.
            if (mMusicPauseTime > 0)
            {
                mMusicPauseTime -= theDelta;
                if (mMusicPauseTime <= 0)
                {
                    mMusicPauseTime = 0;
                    PlayNextMusic();
                }
            }

        }

        public void StartSceneTracks(string theSceneName)
        {
            // Передираем треки для текущей сцены
            if (mGameBalance == null || mMusicManager == null)
            {
                // Without balance data or a music manager nothing changes, not even mSceneName, so
                // a later call for the same scene still loads its tracks.
                return;
            }

            //Если мы на той же локации оставляем старые треки
            if (mSceneName == theSceneName)
            {
                // Asking again for the current scene leaves the running tracks and playlist
                // positions untouched.
                return;
            }

            mSceneName = theSceneName;

            // Переодически звуки
            string[] ambientSounds = mGameBalance.Audio.GetAllAmbientSounds(theSceneName);

            ambientTracks.Clear();
            for (int i = 0; i < ambientSounds.Length; ++i)
            {
                ambientTracks.Add(ambientSounds[i]);
            }

            // Переодически звуки
            musicTracks.Clear();
            string[] tracks = mGameBalance.Audio.GetAllSoundTracks(theSceneName);
            for (int i = 0; i < tracks.Length; ++i)
            {
                musicTracks.Add(tracks[i]);
            }

            // Сбрасываем прошлый трэк
            mAmbientIndex = 0;
            // Because PlayNext advances before it plays, resetting to 0 means that with three
            // tracks the order is index 1, then 2, then 0; a single track stays at 0.
            mMusicIndex = 0;
            mMusicPauseTime = 0;

            // Проигрываем первый звук
            PlayNextAmbient();
            PlayNextMusic();
        }

        public void PlayNextAmbient()
        {
            // Если есть предыдущий фоновый трэк - выключаем
            if (mAmbientPlayer != null)
            {
                mAmbientPlayer.StopEvent -= OnAmbientPlayerStop;
                // The old player is detached first so that its later stop event cannot call
                // PlayNextAmbient again.
                mAmbientPlayer.FadeOut(0.0f);
                mAmbientPlayer = null;
            }

            // Выбираем новый трек
            string newTrack = string.Empty;

            if (ambientTracks.Count > 0)
            {
                if (mAmbientIndex < ambientTracks.Count - 1)
                {
                    mAmbientIndex += 1;
                }
                else
                {
                    mAmbientIndex = 0;
                }

                newTrack = ambientTracks[mAmbientIndex];
            }
            else
            {
                newTrack = string.Empty;
            }

            // Проигрываем звук
            if (string.IsNullOrEmpty(newTrack) == false && mAmbientManager != null)
            {
                // Ambient tracks fade in with no fade time, without looping, at full volume;
                // OnAmbientPlayerStop moves on when each one ends.
                mAmbientPlayer = mAmbientManager.FadeIn(newTrack, 0.0f, false, 1.0f, null, true);

                // Подключляем обработчик для перехода к новому ambient треку
                if (mAmbientPlayer != null)
                {
                    mAmbientPlayer.StopEvent += OnAmbientPlayerStop;
                }
            }
        }

        void OnAmbientPlayerStop(AudioPlayer thePlayer)
        {
            thePlayer.StopEvent -= OnAmbientPlayerStop;
            // No pause here: the next ambient track starts as soon as the current one stops.
            PlayNextAmbient();
        }
        
        public void PlayNextMusic()
        {
            // Если есть предыдущий фоновый трэк - выключаем
            if (mMusicPlayer != null)
            {
                mMusicPlayer.StopEvent -= OnMusicPlayerStop;
                mMusicPlayer.FadeOut(2.0f);
                mMusicPlayer = null;
            }

            // Выбираем новый трек
            string newTrack = string.Empty;

            if (musicTracks.Count > 0)
            {
                if (mMusicIndex < musicTracks.Count - 1)
                {
                    mMusicIndex += 1;
                }
                else
                {
                    mMusicIndex = 0;
                }

                newTrack = musicTracks[mMusicIndex];
            }
            else
            {
                newTrack = string.Empty;
            }

            // Проигрываем звук
            if (string.IsNullOrEmpty(newTrack) == false && mMusicManager != null)
            {
                // Music fades in over 3 seconds at volume 0.5, while the previous track fades out
                // over 2 seconds above.
                mMusicPlayer = mMusicManager.FadeIn(newTrack, 3.0f, false, 0.5f, null, true);

                // Подключляем обработчик для перехода к новому music треку
                if (mMusicPlayer != null)
                {
                    mMusicPlayer.StopEvent += OnMusicPlayerStop;
                }
            }
        }

        void OnMusicPlayerStop(AudioPlayer thePlayer)
        {
            thePlayer.StopEvent -= OnMusicPlayerStop;

            if (mGameBalance != null)
            {
                // mMusicIndex has not moved since the ended track started, so this looks up that
                // track's own pause setting.
                SoundData data = mGameBalance.Audio.GetMusicSoundData(mSceneName, musicTracks[mMusicIndex]);
                if (data != null)
                {
                    mMusicPauseTime = data.pauseDuration.GetValue();
                }
                else
                {
                    // Without per-track data the pause is a random whole number of seconds; the
                    // integer Random.Range excludes its upper bound, so the range is 30 to 179.
                    mMusicPauseTime = UnityEngine.Random.Range(30, 180);
                }
            }
        }
    }
}
