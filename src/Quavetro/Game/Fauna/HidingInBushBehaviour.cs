/*
 * Hides a creature in the nearest bush from the fauna holes container, and makes the bush play its
 * "active" animation as the creature enters or leaves it.
 */
using UnityEngine;
using Spine.Unity;

namespace Quavetro.Game.Fauna
{
    public class HidingInBushBehaviour : HidingBehaviour
    {
        public HidingInBushBehaviour()
        {
        }

        protected override bool TryFindRefunge(out Transform theRefunge)
        {
            theRefunge = null;
            CreatureAI nowAi = Ai;
            if(nowAi != null && nowAi.transform != null
                && Kernel.GameSession.Fauna.HolesContainer != null
                && nowAi.Target!=null
                && nowAi.Target.transform != null)
            {
                // Passes whether the creature stands to the right of its target; with no target or
                // no container, no bush is sought.
                return Kernel.GameSession.Fauna.HolesContainer.GetNearestBush(nowAi.transform, nowAi.Position.x > nowAi.Target.transform.position.x, out theRefunge);
            }
            return false;
        }

        public override void BeforeActionStart(byte theLocalActionId)
        {
            base.BeforeActionStart(theLocalActionId);
            CreatureAI nowAi = Ai;
            if (nowAi != null && mRefunge != null)
            {
                Action action = (Action)theLocalActionId;
                switch (action)
                {
                    case Action.Lurk:
                    case Action.Appear:
                        // The bush visuals are taken from the refuge's first child, and its Spine
                        // animation is replayed for both Lurk and Appear.
                        Transform bushTransform = mRefunge.GetChild(0);
                        if(bushTransform != null)
                        {
                            SkeletonAnimation spine = bushTransform.GetComponent<SkeletonAnimation>();
                            if (spine != null)
                            {
                                // Clearing the name first makes the next assignment a change, so
                                // "active" starts over even if it was already set.
                                spine.AnimationName = string.Empty;
                                spine.AnimationName = "active";
                            }
                        }
                        break;
                }
            }
        }
    }
}
