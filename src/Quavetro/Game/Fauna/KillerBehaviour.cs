/*
 * Adds one action that walks the creature towards the player. It is chosen only when the
 * creature's simple AI has no target, the player is a valid target at about the same height, and
 * no rock lies in between. GeneratePassiveAction makes this choice and otherwise falls back to the
 * base behaviour. Initialize binds the action's global id to MoveToPlayer on the AI.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils.Physics;
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    // Represents a killer behaviour
    public class KillerBehaviour : AiBehaviour
    {
        /// <summary>
        /// MoveToPlayer equals Begin, which is 0, and End is 1, so this behaviour owns a single
        /// global id.
        /// </summary>
        public enum Action : byte
        {
            // Begin
            [Description("ID_BEGIN_ACTION")]
            Begin = 0,
            // Move to player
            [Description("ID_MOVE_TO_PLAYER")]
            MoveToPlayer = Begin,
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
                ai.AddAction(GetGlobalActionId((byte)Action.MoveToPlayer), MoveToPlayer);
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
                    return base.GeneratePassiveAction(out theActionId);
                }

                // Reached only when the simple AI has no target; any target there leaves the
                // choice to the base behaviour.
                var player = ai.GameSession.Actors.Player;
                if(player != null && player.Behaviour != null)
                {
                    var playerHp = player.Behaviour.GetComponent<HpOwner>();
                    if(playerHp != null && playerHp.ValidTarget)
                    {
                        // A chase is considered only when the player is less than 1 unit above or
                        // below the creature.
                        if(Mathf.Abs(player.Position.y - ai.Position.y) < 1.0f)
                        {
                            // Objects from the Linecast towards the player with "Dungeon" that
                            // carry an HpOwner whose Entity is a Rock count as a wall; any such
                            // object cancels the chase.
                            var wall = ai.Position.Linecast(player.Position, "Dungeon").Where(
                                    go =>
                                        {
                                            var goHp = go.GetComponent<HpOwner>();
                                            return goHp != null && goHp.Entity is Rock;
                                        });

                            if(!wall.Any())
                            {
                                theActionId = GetGlobalActionId((byte)Action.MoveToPlayer);
                                return true;
                            }
                        }
                    }
                }
            }

            return base.GeneratePassiveAction(out theActionId);
        }

        protected bool MoveToPlayer()
        {
            var ai = Ai;
            if(ai == null || ai.GameSession.Actors.Player == null || ai.GameSession.Actors.Player.Behaviour == null)
            {
                return false;
            }

            var playerHp = ai.GameSession.Actors.Player.Behaviour.GetComponent<HpOwner>();
            if(playerHp == null || !playerHp.ValidTarget)
            {
                return false;
            }

            // Only the side the player is on matters, and the creature steps half its VisibleRange
            // that way. Example: at x 10 with range 8 and the player at 3, the target is 6. An
            // equal x moves right.
            var moveToPos = ai.GameSession.Actors.Player.Behaviour.transform.position.x;
            if(moveToPos < ai.Position.x)
            {
                moveToPos = ai.Position.x - ai.VisibleRange * 0.5f;
            }
            else
            {
                moveToPos = ai.Position.x + ai.VisibleRange * 0.5f;
            }

            return ai.MoveTo(GetGlobalActionId((byte)Action.MoveToPlayer), moveToPos);
        }
    }
}
