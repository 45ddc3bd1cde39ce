/*
 * Returns one of four sprites set in the inspector, picked by the location the scene loader
 * reports.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Quavetro.Game.Base;
using Quavetro.Game.Chests;

namespace Quavetro.Game.Buildings
{
    public class TotemBehaviour : MonoBehaviour
    {
        public Sprite siberia;
        public Sprite stone;
        public Sprite swamp;
        public Sprite forest;

        public TotemBehaviour()
            : base()
        {
        }

        public Sprite GetTotemSprite()
        {
            switch (Kernel.SceneLoader.location)
            {
                case Location.Siberia:
                    return siberia;
                case Location.Swamp:
                    return swamp;
                case Location.Stone:
                    return stone;
                case Location.Forest:
                    return forest;
                // Other locations log the active scene's name and return null, so callers must
                // accept a missing sprite.
                default:
                    this.DebugMsg(SceneManager.GetActiveScene().name);
                    return null;
            }
        }

    }
}
