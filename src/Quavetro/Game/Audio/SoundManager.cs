/*
 * Specializes AudioManager: the constructor passes the clip loader to the base and calls
 * InitListener, and the manager reports its name as "Sounds".
 */
using Engine.Audio;

namespace Quavetro.Game.Audio
{
    public class SoundManager : AudioManager
    {
        public SoundManager(IAudioClipLoader theLoader) :
            base(theLoader)
        {
            InitListener();
        }

        protected override string GetManagerName()
        {
            return "Sounds";
        }
    }
}
