/*
 * Plays an AudioSource's clip through one of two kernel sound managers, chosen by mIsUISound, at
 * the serialized volume. It can play at once or after a delay, and the source itself only supplies
 * the clip.
 */
using UnityEngine;

using Engine;
using Engine.Components;

using Quavetro.Game.Session;

namespace Quavetro.Game.Audio
{
    public class AudioClipPlayer : MonoBehaviour
    {
        [SerializeField]
        private AudioSource mAudio = null;

        [SerializeField]
        private bool mIsUISound = true;

        [SerializeField]
        private float mVolume = 1.0f;

        private void Awake()
        {
            // Falls back to an AudioSource on the same object when none is assigned. If there is
            // none, Play and PlayDelayed do nothing.
            if (mAudio == null)
            {
                mAudio = GetComponent<AudioSource>();
            }
        }

        public void Play()
        {
            if (mAudio != null)
            {
                if (mIsUISound)
                {
                    // The serialized volume is passed on each call, and the source's own volume is
                    // not read here.
                    Kernel.UISoundManager.Play(mAudio.clip, false, mVolume, null, true);
                }
                else
                {
                    Kernel.SoundManager.Play(mAudio.clip, false, mVolume, null, true);
                }
            }
        }

        public void PlayDelayed(float delay)
        {
            if (mAudio != null)
            {
                if (mIsUISound)
                {
                    Kernel.UISoundManager.PlayDelayed(mAudio.clip, delay, false, mVolume, null, true);
                }
                else
                {
                    Kernel.SoundManager.PlayDelayed(mAudio.clip, delay, false, mVolume, null, true);
                }
            }
        }
    }
}
