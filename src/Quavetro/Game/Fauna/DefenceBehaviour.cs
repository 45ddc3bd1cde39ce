/*
 * Makes a creature switch into a fixed stance when its target is tagged "Pawn", and leave that
 * stance again during passive decisions. The three animation names are handed to FixedBehaviour,
 * which owns the Fix, Fixed and Unfix actions and the mFixed flag that these overrides read.
 */
using UnityEngine;
using Quavetro.Game;
using Quavetro.Game.Base;

namespace Quavetro.Game.Fauna
{
    public class DefenceBehaviour : FixedBehaviour
    {
        public DefenceBehaviour()
        {
        }

        protected override string GetFixAnimationName()
        {
            return "idle_3";
        }

        protected override string GetFixedAnimationName()
        {
            return "idle_4";
        }

        protected override string GetUnfixAnimationName()
        {
            return "idle_5";
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override bool GenerateAction(out byte theActionId)
        {
            // Once fixed, every active decision keeps choosing Fixed, so the Pawn check below is
            // only reached while unfixed.
            if(mFixed)
            {
                theActionId = GetGlobalActionId((byte)FixedBehaviour.Action.Fixed);
                return true;
            }

            CreatureAI nowAi = Ai;
            if (nowAi == null)
            {
                return base.GenerateAction(out theActionId);
            }

            if (nowAi.Target != null && nowAi.Target.tag == "Pawn")
            {
                theActionId = GetGlobalActionId((byte)FixedBehaviour.Action.Fix);
                return true;
            }

            return base.GenerateAction(out theActionId);
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            CreatureAI nowAi = Ai;
            if(nowAi == null)
            {
                return base.GeneratePassiveAction(out theActionId);
            }

            // In passive decisions a fixed creature is always given Unfix; an unfixed one defers
            // to the base choice.
            if (mFixed)
            {
                theActionId = GetGlobalActionId((byte)FixedBehaviour.Action.Unfix);
                return true;
            }

            return base.GeneratePassiveAction(out theActionId);
        }
    }
}
