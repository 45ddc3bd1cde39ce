/*
 * Keeps a creature within a fixed horizontal radius of its home position. Initialize registers the
 * single ForceReturn action with the CreatureAI. Each passive decision measures the distance from
 * home and, when it is too large, picks that action, whose handler walks the creature back to
 * Creature.HomePositionX; otherwise the choice falls to the base behaviour.
 */
using UnityEngine;
using Quavetro.Game;

namespace Quavetro.Game.Fauna
{
    public class CautiousBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            Begin = 0,
            ForceReturn = 0,
            End,
        }
        /// <summary>
        /// The limit applies along x only: with home at 10 and a limit of 4, a creature at 15 is 5
        /// away and is sent back, while one at 13 is not.
        /// </summary>
        public float maxDistanceFormHome = 4.0f;

        public override byte GetActionCount()
        {
            return (byte)1;
        }

        public override void Initialize()
        {
            CreatureAI nowAi = Ai;
            if (nowAi != null)
            {
                nowAi.AddAction(GetGlobalActionId((byte)Action.ForceReturn), new CreatureAI.Action(ForceReturnAction));
            }
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            CreatureAI nowAi = Ai;
            if(nowAi!=null && nowAi.transform!= null && nowAi.Creature != null)
            {
                if(Mathf.Abs(nowAi.Position.x-nowAi.Creature.HomePositionX)> maxDistanceFormHome)
                {
                    theActionId = GetGlobalActionId((byte)Action.ForceReturn);
                    return true;
                }
            }
            return base.GeneratePassiveAction(out theActionId);
        }

        protected bool ForceReturnAction()
        {
            CreatureAI nowAi = Ai;
            if (nowAi == null || nowAi.Creature == null)
            {
                return false;
            }

            return nowAi.MoveTo(GetGlobalActionId((byte)Action.ForceReturn), nowAi.Creature.HomePositionX);
        }
    }
}
