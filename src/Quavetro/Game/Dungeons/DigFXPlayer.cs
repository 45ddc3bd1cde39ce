/*
 * Plays the dust particles on start and destroys its game object once they stop playing.
 */
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
    public class DigFXPlayer : MonoBehaviour
    {
        public ParticleSystem dust;

        void Start()
        {
            if (dust != null)
                dust.Play();
        }

        void Update()
        {
            if (dust != null && !dust.isPlaying)
                Destroy(gameObject);
        }
    }
}
