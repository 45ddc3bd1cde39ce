/*
 * Specialises the engine AudioManager for music. The constructor passes the clip loader straight
 * to the base class, and GetManagerName supplies the fixed name "Music" that the base class asks
 * for.
 */
using UnityEngine;
using UnityEngine.Audio;
using Engine.Audio;

namespace Quavetro.Game.Audio
{
    //========================================================
    // MusicManager :
    //========================================================

    public class MusicManager : AudioManager
    {
        //========================================================
        // Methods :
        //========================================================

        public MusicManager(IAudioClipLoader theLoader) : base(theLoader)
        {
        }

        protected override string GetManagerName()
        {
            return "Music";
        }
    }
}
