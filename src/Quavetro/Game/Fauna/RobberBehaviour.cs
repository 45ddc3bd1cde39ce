/*
 * Sends a creature towards the castle door at x 0 when its land passes the IsLandlord check, and
 * at the door makes it rob the castle and then removes it. GeneratePassiveAction picks Rob at the
 * door and MoveToCastleDoor elsewhere. When Rob finishes, OnActionComplete, which the stack calls
 * with a local id, applies the robbery. GenerateAction offers nothing while an AI exists, leaving
 * ordinary actions to later behaviours.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Quavetro.Game.Base;
using Quavetro.Game.Fauna.SimpleAi;
using Quavetro.Game.Players;
using Quavetro.Game.Utils.Physics;

namespace Quavetro.Game.Fauna
{
    // Represents a robber behaviour
    public class RobberBehaviour : AiBehaviour
    {
        /// <summary>
        /// Local ids are MoveToCastleDoor 0 and Rob 1; End, which is 2, is the id count.
        /// </summary>
        public enum Action : byte
        {
            // Begin
            [Description("ID_BEGIN_ACTION")]
            Begin = 0,
            // Move to castle door
            [Description("ID_MOVE_TO_CASTLE_DOOR")]
            MoveToCastleDoor = Begin,
            // Rob
            [Description("ID_ROB")]
            Rob,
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
                ai.AddAction(GetGlobalActionId((byte)Action.MoveToCastleDoor), MoveToCastleDoor);
                ai.AddAction(GetGlobalActionId((byte)Action.Rob), Rob);
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            // The base is asked only when there is no AI; with an AI present, this behaviour never
            // offers an ordinary action.
            var ai = Ai;
            if(ai == null)
            {
                return base.GenerateAction(out theActionId);
            }

            theActionId = 255;
            return false;
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var ai = Ai;
            if(ai != null)
            {
                var simpleAi = ai.SimpleAi;
                if(simpleAi != null && simpleAi.Target != null)
                {
                    return base.GeneratePassiveAction(out theActionId);
                }

                if(ai.GameSession != null && ai.GameSession.Actors.IsLandlord(ai.Land))
                {
                    // The door counts as reached within 0.1 of x 0.
                    if (Math.Abs(ai.Position.x) < 0.1f)
                    {
                        theActionId = GetGlobalActionId((byte)Action.Rob);
                        return true;
                    }
                }

                // The landlord test is repeated so that a creature not yet at the door heads for
                // it.
                if (ai.GameSession != null && ai.GameSession.Actors.IsLandlord(ai.Land))
                {
                    theActionId = GetGlobalActionId((byte)Action.MoveToCastleDoor);
                    return true;
                }
            }

            return base.GeneratePassiveAction(out theActionId);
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
                            if (ai.GameSession != null)
                            {
                                // The castle is robbed by a share split by the creature's Parent
                                // count. Example: a count of 4 gives 0.5 / 4 = 0.125 per robber.
                                var building = ai.GameSession.Buildings.Get(ai.Land);
                                if(building != null)
                                {
                                    building.Castle.RobCastle(0.5f / ai.Creature.Parent.Count);
                                }
                            }

                            // The creature dies silently after robbing, whether or not a building
                            // was found.
                            ai.Creature.SilentDie();         
                        }
                    }
                    break;
            }
        }

        protected bool MoveToCastleDoor()
        {
            var ai = Ai;
            if(ai == null)
            {
                return false;
            }

            float door = 0.0f;

            var dist = Math.Abs(door - ai.Position.x);
            // Far from x 0, the creature steps half of VisibleRange towards it. Example: from -20
            // with range 8, it goes to -16. Within range, it goes straight to 0.
            if (dist > ai.VisibleRange)
            {
                if (door < ai.Position.x)
                {
                    door = ai.Position.x - ai.VisibleRange / 2.0f;
                }
                else
                {
                    door = ai.Position.x + ai.VisibleRange / 2.0f;
                }
            }
            else
            {
                door = 0.0f;
            }
            return ai.MoveTo(GetGlobalActionId((byte)Action.MoveToCastleDoor), door);
        }

        private bool Rob()
        {
            var ai = Ai;
            if(ai == null)
            {
                return false;
            }

            // Rob plays a random idle animation through StartAction with 0.1.
            var name = Randomizer.GetOne(ai.Animator.idleAnimaton);
            return ai.StartAction(GetGlobalActionId((byte)Action.Rob), name, 0.1f);
        }
    }
}
