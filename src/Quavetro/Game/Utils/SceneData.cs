/*
 * Holds wind timing for one location. SetWindTimer resets dt and draws a random duration from the
 * game balance's pause range or active range, depending on isWind.
 */
using Quavetro.Game.Base;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class SceneData
    {
        public Location location;

        public bool isWind;
        public float timeWind;
        public float dt;

        public SceneData(Location location)
        {
            this.location = location;
        }

        public bool NeedStart()
        {
            // A timeWind of 0.01 or less never triggers. dt is not advanced here, so it has to
            // grow elsewhere before this returns true.
            return timeWind > 0.01 && dt > timeWind;
        }

        public void SetWindTimer()
        {
            dt = 0;
            if (!isWind)
            {
                timeWind = Random.Range(Kernel.GameBalance.Different.WindPauseMin, Kernel.GameBalance.Different.WindPauseMax);
            }
            else
            {
                timeWind = Random.Range(Kernel.GameBalance.Different.WindActiveMin, Kernel.GameBalance.Different.WindActiveMax);
            }
        }

    }
}
