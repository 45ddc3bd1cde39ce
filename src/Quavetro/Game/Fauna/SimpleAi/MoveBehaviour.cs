/*
 * A passive behaviour that walks the creature to a fixed x position and then idles there in
 * ten-second waits. Each passive selection compares the current x with the target within a 0.01
 * tolerance and chooses either the move or the wait. After each wait the position is rechecked.
 */
using Quavetro.Game.Rpgs;
using UnityEngine;

namespace Quavetro.Game.Fauna.SimpleAi
{
    public partial class MoveBehaviour : AiBehaviour
    {
        #region Actions
        public enum Action : byte
        {
            Begin = 0,
            MoveToPosition = Begin,
            Wait,
            End
        };
        #endregion

        public MoveBehaviour()
        {
            // Defaults to the origin until TargetPosition is set.
            mTargetPosition = new Vector2(0, 0);
        }

        public Vector2 TargetPosition
        {
            get { return mTargetPosition; }
            set { mTargetPosition = value; }
        }

        public override byte GetActionCount() { return (byte)Action.End; }

        public override void Initialize()
        {
            var ai = Ai;
            if (ai != null)
            {
                ai.AddAction(GetGlobalActionId((byte)Action.MoveToPosition), MoveAction);
                ai.AddAction(GetGlobalActionId((byte)Action.Wait), WaitAction);
            }
        }

        public override void BeforeActionStart(byte theLocalActionId)
        {
            var ai = Ai;
            if (ai != null)
            {
                var action = (Action)theLocalActionId;
                switch (action)
                {
                    // Walk speed is set here so MoveTo computes its duration with it.
                    case Action.MoveToPosition:
                        ai.Mover.Speed = ai.WalkSpeed;
                        break;
                    case Action.Wait: break;
                }
            }
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var ai = Ai;
            if (ai != null && ai.Creature != null)
            {
                // Within 0.01 the creature counts as arrived and waits instead.
                if (Mathf.Abs(mTargetPosition.x - ai.Creature.Position.x) > 0.01f)
                {
                    theActionId = GetGlobalActionId((byte)Action.MoveToPosition);
                    return true;
                }
                theActionId = GetGlobalActionId((byte)Action.Wait);
                return true;
            }
            theActionId = 255;
            return false;
        }

        protected bool MoveAction()
        {
            var ai = Ai;
            if (ai == null || ai.Creature == null)
            {
                return false;
            }
            // Refuses a move when already at the target, so no action starts and selection is
            // retried.
            if (Mathf.Abs(mTargetPosition.x - ai.Creature.Position.x) <= 0.01f)
            {
                return false;
            }
            return ai.MoveTo(mTargetPosition.x, GetGlobalActionId((byte)Action.MoveToPosition));
        }

        protected bool WaitAction()
        {
            var ai = Ai;
            if (ai == null || ai.Creature == null)
            {
                return false;
            }
            // Idles for 10 seconds before the next passive selection re-evaluates position.
            return ai.StartAction(10.0f, GetGlobalActionId((byte)Action.Wait));
        }
    };
}
