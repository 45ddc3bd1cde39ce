/*
 * Adds a howl that is registered with the parent's random action pool and is also offered
 * passively while a SittingBehaviour on the same parent is fixed. The howl animation depends on
 * that sitting state, and the howl reports that it cannot be stopped while the creature sits.
 */
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    public class HowlBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            Begin = 0,
            Howl = 0,
            End,
        }

        public HowlBehaviour()
        {
        }

        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            CreatureAI nowAi = Ai;
            if(nowAi != null)
            {
                nowAi.AddAction(GetGlobalActionId((byte)Action.Howl), new CreatureAI.Action(HowlAction));
            }

            if(mParent!=null)
            {
                mParent.AddRandomAction(GetGlobalActionId((byte)Action.Howl));
            }
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            if(mParent != null)
            {
                SittingBehaviour sitBehaviour = mParent.GetBehaviour<SittingBehaviour>();
                // Random.Range with int bounds excludes the upper bound, so 0, 1 or 2 is drawn and
                // a howl is chosen one time in three.
                if(sitBehaviour != null && sitBehaviour.Fixed && Random.Range(0, 3)==0) // 33.3% goes to howl
                {
                    theActionId = GetGlobalActionId((byte)Action.Howl);
                    return true;
                }
            }

            theActionId = 255;
            return false;
        }

        public override bool CanStopAction()
        {
            // Returns false while the sitting stance is fixed, so a seated howl reports itself as
            // not stoppable.
            SittingBehaviour sitBehaviour = mParent.GetBehaviour<SittingBehaviour>();
            if (sitBehaviour != null && sitBehaviour.Fixed)
            {
                return false;
            }
            return true;
        }

        //============================================================
        private bool HowlAction()
        {
            CreatureAI nowAi = Ai;
            if(nowAi == null || mParent==null)
            {
                return false;
            }

            SittingBehaviour sitBehaviour = mParent.GetBehaviour<SittingBehaviour>();
            // The animation is picked from the sitting state at the moment the action starts:
            // "howl_sit" when fixed, "howl_stand" otherwise.
            if(sitBehaviour!=null && sitBehaviour.Fixed)
            {
                return nowAi.StartAction(GetGlobalActionId((byte)Action.Howl), "howl_sit");
            }
            return nowAi.StartAction(GetGlobalActionId((byte)Action.Howl), "howl_stand");
        }
    }
}
