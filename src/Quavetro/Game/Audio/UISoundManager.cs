/*
 * Specializes AudioManager: the constructor passes the clip loader to the base and calls
 * InitListener, and the manager reports its name as "UISounds".
 */
using Engine.Audio;

namespace Quavetro.Game.Audio
{
    public class UISoundManager : AudioManager
    {
        public UISoundManager(IAudioClipLoader theLoader) :
            base(theLoader)
        {
            InitListener();
        }

        protected override string GetManagerName()
        {
            return "UISounds";
        }
    }
}
