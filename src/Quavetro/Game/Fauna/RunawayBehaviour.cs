/*
 * Makes a creature always choose to flee, moving away horizontally from its current contact or
 * otherwise from its target. GenerateAction returns the single RunAway action, whose handler was
 * registered in Initialize.
 */
using System.ComponentModel;
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    // Represents a runaway behaviour
    public class RunawayBehaviour : AiBehaviour
    {
        /// <summary>
        /// Running is another name for RunAway, value 0; End is 1, the action count.
        /// </summary>
        public enum Action : byte
        {
            // Begin
            [Description("ID_BEGIN_ACTION")]
            Begin = 0,
            // Run away
            [Description("ID_RUN_AWAY")]
            RunAway = Begin,
            // End
            [Description("ID_END_ACTION")]
            End,
            // Name used by JitteryBehaviour
            Running = RunAway,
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
                ai.AddAction(GetGlobalActionId((byte)Action.RunAway), RunAwayAction);
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = GetGlobalActionId((byte)Action.RunAway);
            return true;
        }

        private bool RunAwayAction()
        {
            var ai = Ai;
            // Requires a target even when fleeing a contact; without one the action fails.
            if (ai == null || ai.transform == null || ai.Target == null || ai.Target.transform == null)
            {
                return false;
            }

            float moveRightSpace = 0.0f;
            // A contact wins over the target: flee a full VisibleRange from it, the same rule as
            // OutgoingBehaviour.
            if (ai.Contact != null)
            {
                if (ai.Contact.transform.position.x > ai.Position.x)
                {
                    moveRightSpace = ai.Position.x - ai.VisibleRange;
                }
                else
                {
                    moveRightSpace = ai.Position.x + ai.VisibleRange;
                }

                return ai.MoveTo(GetGlobalActionId((byte)Action.RunAway), moveRightSpace);
            }

            // Otherwise flee the target by a random 2 to VisibleRange/4 units; a target at exactly
            // the creature's x sends it right.
            if (ai.Target.transform.position.x > ai.Position.x)
            {
                moveRightSpace = ai.Position.x - Random.Range(2.0f, ai.VisibleRange / 4.0f);
            }
            else
            {
                moveRightSpace = ai.Position.x + Random.Range(2.0f, ai.VisibleRange / 4.0f);
            }

            return ai.MoveTo(GetGlobalActionId((byte)Action.RunAway), moveRightSpace);
        }
    }
}
