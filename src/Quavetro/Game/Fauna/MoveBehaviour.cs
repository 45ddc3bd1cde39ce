/*
 * Gives a creature idle wandering: a step left, a step right or a short pause, with both steps
 * also put in the stack's shared random pool. GeneratePassiveAction pauses while the simple AI has
 * a target and steps away from a touching contact. Otherwise it draws from the random pool, which
 * can hold other behaviours' actions too.
 */
using System.ComponentModel;
using Quavetro.Game.Rpgs;
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    // Represents a move behaviour
    public class MoveBehaviour : AiBehaviour
    {
        /// <summary>
        /// Local ids are MoveLeft 0, MoveRight 1 and Pause 2; End is 3, the number of global ids
        /// this behaviour takes.
        /// </summary>
        public enum Action : byte
        {
            // Begin
            [Description("ID_BEGIN_ACTION")]
            Begin = 0,
            // Move left
            [Description("ID_MOVE_LEFT")]
            MoveLeft = Begin,
            // Move right
            [Description("ID_MOVE_RIGHT")]
            MoveRight,
            // Pause
            [Description("ID_PAUSE")]
            Pause,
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
                ai.AddAction(GetGlobalActionId((byte)Action.MoveLeft), MoveLeftAction);
                ai.AddAction(GetGlobalActionId((byte)Action.MoveRight), MoveRightAction);
                ai.AddAction(GetGlobalActionId((byte)Action.Pause), PauseAction);
            }

            if(mParent != null)
            {
                // Only the two steps join the random pool; Pause comes only from the target check
                // below.
                mParent.AddRandomAction(GetGlobalActionId((byte)Action.MoveLeft));
                mParent.AddRandomAction(GetGlobalActionId((byte)Action.MoveRight));
            }
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var ai = Ai;
            if(ai != null)
            {
                var simpleAi = ai.SimpleAi;
                if(simpleAi != null && simpleAi.Target != null)
                {
                    theActionId = GetGlobalActionId((byte)Action.Pause);
                    return true;
                }

                if(ai.Contact != null)
                {
                    // The creature moves away from the contact: a contact to the right gives
                    // MoveLeft, and one at the same or lower x gives MoveRight.
                    if(ai.Contact.transform.position.x > ai.Position.x)
                    {
                        theActionId = GetGlobalActionId((byte)Action.MoveLeft);
                        return true;
                    }
                    else
                    {
                        theActionId = GetGlobalActionId((byte)Action.MoveRight);
                        return true;
                    }
                }
            }

            if(mParent != null)
            {
                // The draw covers the whole stack's pool, so it may return a sibling behaviour's
                // id, such as a return or sit action.
                return mParent.GenerateRandomAction(out theActionId);
            }

            theActionId = 255;
            return false;
        }

        /// <summary>
        /// Empty override: nothing runs for this behaviour on a target change, and the same holds
        /// for hits below.
        /// </summary>
        public override void OnTargetChanged(GameObject theTarget)
        {
        }

        public override void OnGetHit(IHit theHit)
        {
        }

        protected bool MoveLeftAction()
        {
            var ai = Ai;
            if(ai == null || ai.Mover == null)
            {
                return false;
            }

            // The distance is random between 2 and a quarter of VisibleRange. Example: with range
            // 20, the creature goes 2 to 5 units left.
            float moveLeftSpace = ai.Position.x - Random.Range(2.0f, ai.VisibleRange / 4.0f);
            return ai.MoveTo(GetGlobalActionId((byte)Action.MoveLeft), moveLeftSpace);
        }

        protected bool MoveRightAction()
        {
            var ai = Ai;
            if(ai == null || ai.Mover == null)
            {
                return false;
            }

            float moveRightSpace = ai.Position.x + Random.Range(2.0f, ai.VisibleRange / 4.0f);

            return ai.MoveTo(GetGlobalActionId((byte)Action.MoveRight), moveRightSpace);
        }

        protected bool PauseAction()
        {
            var ai = Ai;
            if(ai == null)
            {
                return false;
            }

            // Unlike the steps, Pause goes through StartAction with 0.1 instead of MoveTo.
            return ai.StartAction(GetGlobalActionId((byte)Action.Pause), 0.1f);
        }
    }
}
