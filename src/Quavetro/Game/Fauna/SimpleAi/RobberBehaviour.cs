/*
 * A robbing routine for creatures on land that has a landlord. The creature walks toward x = 0, in
 * half-visible-range steps while farther than VisibleRange and directly once within it. Once
 * within 0.1 of x = 0, it starts a 0.3-second Rob action. When that action completes, the castle
 * on that land is robbed by a share divided across the creature's group, and the creature is
 * removed silently. On land without a landlord the behaviour offers nothing.
 */
using System;
using System.Linq;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using UnityEngine;

namespace Quavetro.Game.Fauna.SimpleAi
{
    public class RobberBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            Begin = 0,
            Rob = Begin,
            MoveToCastleDoor,
            End
        };

        public override byte GetActionCount() { return (byte)Action.End; }

        public override void Initialize()
        {
            var ai = Ai;
            if (ai != null)
            {
                ai.AddAction(GetGlobalActionId((byte)Action.Rob), Rob);
                ai.AddAction(GetGlobalActionId((byte)Action.MoveToCastleDoor), MoveToBuilding);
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
                    case Action.Rob: break;
                    case Action.MoveToCastleDoor:
                        ai.Mover.Speed = ai.WalkSpeed;
                        break;
                }
            }
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var ai = Ai;
            if (ai != null)
            {
                // Within 0.1 of x = 0 the robbery begins.
                if (ai.GameSession != null && ai.GameSession.Actors.IsLandlord(ai.Land) && Math.Abs(ai.Position.x) < 0.1f)
                {
                    theActionId = GetGlobalActionId((byte)Action.Rob);
                    return true;
                }
                // Otherwise the creature keeps heading toward x = 0.
                if (ai.GameSession != null && ai.GameSession.Actors.IsLandlord(ai.Land))
                {
                    theActionId = GetGlobalActionId((byte)Action.MoveToCastleDoor);
                    return true;
                }
                
            }
            theActionId = 255;
            return false;
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            var action = (Action)theLocalActionId;
            switch (action)
            {
                case Action.Rob:
                {
                    var ai = Ai;
                    if (ai != null)
                    {
                        if(ai.GameSession != null)
                        {
                            var group = ai.GameSession.Buildings.Get(ai.Land);
                            if(group != null)
                            {
                                // The 0.5 amount is split across the parent's count. For example,
                                // with 5 members each robbery takes 0.1.
                                group.Castle.RobCastle(0.5f / ai.Creature.Parent.Count);
                            }
                        }
                        // The creature is removed even when no session or building group was
                        // found.
                        ai.Creature.SilentDie();
                    }
                }
                break;
            }
        }

        protected bool Rob()
        {
            var ai = Ai;
            if (ai == null)
            {
                return false;
            }
			// A short 0.3-second timer; the robbery effect happens on completion.
			return ai.StartAction(0.3f, GetGlobalActionId((byte)Action.Rob));
        }

        protected bool MoveToBuilding()
        {
            var ai = Ai;
            if (ai == null)
            {
                return false;
            }
            var px = 0.0f;
            var dx = Math.Abs(px - ai.Position.x);
            // With VisibleRange 10, a creature at x 25 moves to 20, while one at x 8 goes straight
            // to 0.
            if (dx > ai.VisibleRange)
            {
                // Move by part of way
                if (px < ai.Position.x) { px = ai.Position.x - ai.VisibleRange / 2; }
                else { px = ai.Position.x + ai.VisibleRange / 2; }
            }
            else
            {
                px = 0.0f;
            }
			return ai.MoveTo(px, GetGlobalActionId((byte)Action.MoveToCastleDoor));
        }
    };
}
