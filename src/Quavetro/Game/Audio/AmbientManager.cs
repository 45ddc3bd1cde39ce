/*
 * Specialises the engine AudioManager for ambient sound. The constructor passes the clip loader
 * straight to the base class, and GetManagerName supplies the fixed name "Ambient" that the base
 * class asks for.
 */
using UnityEngine;
using UnityEngine.Audio;
using Engine.Audio;

namespace Quavetro.Game.Audio
{
    //========================================================
    // AmbientManager :
    //========================================================

    public class AmbientManager : AudioManager
    {
        //========================================================
        // Methods :
        //========================================================

        public AmbientManager(IAudioClipLoader theLoader) : base(theLoader)
        {
        }

        protected override string GetManagerName()
        {
            return "Ambient";
        }
    }
}
