/*
 * Gives the shared workshop behaviour the smithy of the building group for the currently loaded
 * land.
 */
using UnityEngine;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Buildings
{
    public class SmithyBehaviour : WorkshopBehaviour
    {
        public SmithyBehaviour ()
        {
        }

        protected override Workshop GetWorkshop()
        {
            // Without a session or matching group, null is returned.
            var group = (mGameSession != null) ? mGameSession.Buildings.GetGroup(Kernel.SceneLoader.CurrentLand) : null;
            return (group != null) ? group.Smithy : null;
        }
    }
}
