/*
 * Sets the fixed-pose animations to sit, sitting and standup, and puts Sit in the stack's random
 * pool. While mFixed is set, it keeps the creature in place or makes it stand, using the Sit, Stay
 * and Stand actions from FixedBehaviour.
 */
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    // Represents a sitting behaviour
    public class SittingBehaviour : FixedBehaviour
    {
        protected override string GetFixAnimationName()
        {
            return "sit";
        }

        protected override string GetFixedAnimationName()
        {
            return "sitting";
        }

        protected override string GetUnfixAnimationName()
        {
            return "standup";
        }

        public override void Initialize()
        {
            // base.Initialize runs first so the actions are registered before Sit joins the shared
            // pool.
            base.Initialize();

            if(mParent != null)
            {
                mParent.AddRandomAction(GetGlobalActionId((byte)Action.Sit));
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            // While fixed, Stay is the ordinary action; otherwise this behaviour offers none.
            if(mFixed)
            {
                theActionId = GetGlobalActionId((byte)Action.Stay);
                return true;
            }

            theActionId = 255;
            return false;
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            theActionId = 255;

            var ai = Ai;
            if(ai == null)
            {
                return false;
            }

            if(mFixed)
            {
                // An attacked creature stays put, and right after Sit it stands. Otherwise
                // Random.Range(0, 4) gives 0 one time in four, so Stay has a 1 in 4 chance and
                // Stand 3 in 4.
                if(ai.Attacked)
                {
                    theActionId = GetGlobalActionId((byte)Action.Stay);
                    return true;
                }

                if (ai.PrevActionId == GetGlobalActionId((byte)Action.Sit))
                {
                    theActionId = GetGlobalActionId((byte)Action.Stand);
                    return true;
                }

                if(Random.Range(0, 4) == 0)
                {
                    theActionId = GetGlobalActionId((byte)Action.Stay);
                }
                else
                {
                    theActionId = GetGlobalActionId((byte)Action.Stand);
                }

                return true;
            }

            return false;
        }
    }
}
