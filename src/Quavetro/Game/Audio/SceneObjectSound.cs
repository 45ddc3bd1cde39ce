/*
 * Starts a named sound for this object when Unity calls Start, through Kernel.SoundManager with
 * the object's transform, loop flag and volume, and delays it when soundDelay is above 0.01
 * seconds. The returned AudioPlayer is kept in mAudioPlayer. OnSoundStop drops that reference once
 * the player reports a stop, and OnDestroy fades out any player still held over 0.2 seconds.
 */
using Engine;
using Engine.Audio;
using UnityEngine;

/// <summary>
/// Проигрывает звук
/// </summary>
namespace Quavetro.Game.Audio
{
    public class SceneObjectSound : MonoBehaviour
    {
        public string soundName;
        public float soundDelay; // Задержка включения звука
        public bool soundLoop = true;
        public float soundVolume = 1.0f;

        private AudioPlayer mAudioPlayer;
        
        // Use this for initialization
        void Start()
        {
            // Если аудипроигрыватель есть - удаляем его
            if (mAudioPlayer != null)
            {
                mAudioPlayer.StopEvent -= OnSoundStop;
                mAudioPlayer.Stop();
                mAudioPlayer = null;
            }

            // Глобальное включение звука
            if (string.IsNullOrEmpty(soundName) == false)
            {
                // Delays of 0.01 seconds or less count as none, so 0.005 takes the immediate Play
                // branch below.
                if (soundDelay > 0.01f)
                {
                    mAudioPlayer = Kernel.SoundManager.PlayDelayed(soundName, soundDelay, soundLoop, soundVolume, transform, true);
                }
                else
                {
                    mAudioPlayer = Kernel.SoundManager.Play(soundName, soundLoop, soundVolume, transform, true);
                }

                // Подключляем обработчик для самоуничтожения
                if (mAudioPlayer != null)
                {
                    mAudioPlayer.StopEvent += OnSoundStop;
                }
            }
        }

        void OnDestroy()
        {
            // Удаляем звуковой объект
            if (mAudioPlayer != null)
            {
                mAudioPlayer.StopEvent -= OnSoundStop;
                mAudioPlayer.FadeOut(0.2f);
                mAudioPlayer = null;
            }
        }

        void OnSoundStop(AudioPlayer player)
        {
            // Detaching here and clearing the field keeps OnDestroy from fading out a player that
            // has already stopped.
            player.StopEvent -= OnSoundStop;
            mAudioPlayer = null;
        }
    }
}
