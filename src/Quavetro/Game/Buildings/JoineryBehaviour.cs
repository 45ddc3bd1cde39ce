/*
 * Gives the shared workshop behaviour the joinery of the building group for the currently loaded
 * land.
 */
using UnityEngine;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Buildings
{
    public class JoineryBehaviour : WorkshopBehaviour
    {
        public JoineryBehaviour ()
        {
        }

        protected override Workshop GetWorkshop()
        {
            // A missing session or group yields null.
            var group = (mGameSession != null) ? mGameSession.Buildings.GetGroup(Kernel.SceneLoader.CurrentLand) : null;
            return (group != null) ? group.Joinery : null;
        }
    }
}
