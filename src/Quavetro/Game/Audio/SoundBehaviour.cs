/*
 * Keeps a looping sound, named by mSoundName at volume mVolume, playing while the component is
 * enabled. Start and OnEnable both go through PlaySound, OnDisable stops the current player, and
 * OnDestroy stops it and forgets it. Each new player reports stop and destroy events to handlers
 * that clear mAudioPlayer when the event comes from the player it still holds.
 */
using Engine.Attributes;
using Engine.Audio;
using UnityEngine;

namespace Quavetro.Game.Audio
{
    public class SoundBehaviour : MonoBehaviour
    {
        [SerializeField]
        [FieldName("Sound Name")]
        protected string mSoundName;

        [SerializeField]
        [FieldName("Sound Volume")]
        protected float mVolume = 0.5f;

        private AudioPlayer mAudioPlayer;

        // Use this for initialization
        void Start()
        {
            // On first activation Unity calls OnEnable before Start, so this call stops the player
            // OnEnable created and starts a new one.
            PlaySound();
        }

        void OnDestroy()
        {
            if (mAudioPlayer != null)
            {
                mAudioPlayer.Stop();
                mAudioPlayer = null;
            }
        }

        void OnEnable()
        {
            PlaySound();
        }

        void OnDisable()
        {
            if (mAudioPlayer != null)
            {
                mAudioPlayer.Stop();
            }
        }

        private void PlaySound()
        {
            // Если аудипроигрыватель есть - удаляем его
            if (mAudioPlayer != null)
            {
                mAudioPlayer.Stop();
                mAudioPlayer = null;
            }

            // Глобальное включение звука
            mAudioPlayer = Kernel.SoundManager.Play(mSoundName, true, mVolume, transform, true);
            if (mAudioPlayer != null)
            {
                mAudioPlayer.StopEvent += OnAudioPlayerStop;
                mAudioPlayer.DestroyEvent += OnAudioPlayerDestroy;
            }
        }

        void OnAudioPlayerDestroy(AudioPlayer thePlayer)
        {
            // PlaySound stops a replaced player without detaching these handlers, so this identity
            // check keeps that player's late events from clearing the newer one.
            if (thePlayer == mAudioPlayer)
            {
                mAudioPlayer = null;
            }
        }

        void OnAudioPlayerStop(AudioPlayer thePlayer)
        {
            if (thePlayer == mAudioPlayer)
            {
                mAudioPlayer = null;
            }
        }
    }
}
