/*
 * Hides a creature in the nearest hole from the fauna holes container, reusing the whole hiding
 * cycle of HidingBehaviour and changing only how the refuge is found.
 */
using UnityEngine;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Fauna
{
    public class HidingInHoleBehaviour : HidingBehaviour
    {
        public HidingInHoleBehaviour()
        {
        }

        protected override bool TryFindRefunge(out Transform theRefunge)
        {
            theRefunge = null;
            CreatureAI nowAi = Ai;
            if (nowAi != null && nowAi.transform != null
                && Kernel.GameSession.Fauna.HolesContainer != null
                && nowAi.Target != null
                && nowAi.Target.transform != null)
            {
                // A search needs a current target; the side flag tells whether the creature is to
                // the right of it.
                return Kernel.GameSession.Fauna.HolesContainer.GetNearestHole(nowAi.transform, nowAi.Position.x > nowAi.Target.transform.position.x, out theRefunge);
            }
            return false;
        }
    }
}
