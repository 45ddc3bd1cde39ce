/*
 * Pulls a creature back towards its HomePositionX once it is VisibleRange or farther away, moving
 * half a range per action. Its single action is also added to the stack's random pool, and it
 * always reports that it can be stopped.
 */
using System.ComponentModel;
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    // Represents a return behaviour
    public class ReturnBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            // Begin
            [Description("ID_BEGIN_ACTION")]
            Begin = 0,
            // Return
            [Description("ID_RETURN")]
            Return = Begin,
            // End
            [Description("ID_END_ACTION")]
            End,
        };

        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            var ai = Ai;
            if(ai != null)
            {
                ai.AddAction(GetGlobalActionId((byte)Action.Return), ReturnAction);
            }

            if(mParent != null)
            {
                mParent.AddRandomAction(GetGlobalActionId((byte)Action.Return));
            }
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            theActionId = 255;
            var ai = Ai;
            // Stays quiet within VisibleRange of home. Example: at x 30 with home 10 and range 8,
            // the gap of 20 triggers Return.
            if(Mathf.Abs(ai.Position.x - ai.Creature.HomePositionX)  < ai.VisibleRange)
            {
                return false;
            }

            theActionId = GetGlobalActionId((byte)Action.Return);
            return true;
        }

        public override bool CanStopAction()
        {
            return true;
        }

        protected bool ReturnAction()
        {
            var ai = Ai;
            if(ai == null || ai.Mover == null || ai.Creature == null)
            {
                return false;
            }

            // Steps half of VisibleRange towards home, so the example above moves to 26. An equal
            // x steps right.
            float move = ai.Position.x + ai.VisibleRange * 0.5f;
            if (ai.Creature.HomePositionX < ai.Position.x)
            {
                move = ai.Position.x - ai.VisibleRange * 0.5f;
            }

            return ai.MoveTo(GetGlobalActionId((byte)Action.Return), move);
        }
    }
}
