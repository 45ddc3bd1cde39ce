/*
 * Lets a creature flee from the nearest player sharing its location when its behaviour is flagged
 * Outgoing, and otherwise defers to GenerateAction. GeneratePassiveAction calls FindMarker, which
 * stores the chosen player's object in mMarker. RunAwayAction, registered in Initialize, later
 * reads that field, so the marker must be found before the action runs.
 */
using System.ComponentModel;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Quavetro.Game.Fauna
{
    // Represents an outgoing action behaviour
    public class OutgoingBehaviour : AiBehaviour
    {
        /// <summary>
        /// RunAway shares value 0 with Begin and End is 1, so this behaviour owns exactly one local
        /// action.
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
        };

        /// <summary>
        /// Player object picked by the last successful FindMarker call; RunAwayAction flees from it
        /// when there is no contact.
        /// </summary>
        private GameObject mMarker;

        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            var ai = Ai;
            if (ai != null)
            {
                ai.AddAction(GetGlobalActionId((byte)Action.RunAway), RunAwayAction);
            }
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var ai = Ai;
            if (ai == null
                || ai.Behaviour == null
                || !ai.Behaviour.Outgoing)
            {
                return GenerateAction(out theActionId);
            }

            // Writes mMarker as a side effect; if no player shares the location, fall back to
            // GenerateAction.
            if (!FindMarker(out mMarker))
            {
                return GenerateAction(out theActionId);
            }

            theActionId = GetGlobalActionId((byte)Action.RunAway);
            return true;
        }

        public override void BeforeActionStart(byte theLocalActionId)
        {
            base.BeforeActionStart(theLocalActionId);

            var ai = Ai;
            if (ai != null)
            {
                switch ((Action)theLocalActionId)
                {
                    case Action.RunAway:
                        {
                            ai.MoverAnimationIndex = 1;
                            ai.Mover.Speed = ai.RunSpeed;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Picks the player in the same Location whose x coordinate is closest to the creature's; y
        /// is ignored, and on a tie the first player found wins. Returns false with a null marker
        /// when no player qualifies.
        /// </summary>
        public bool FindMarker(out GameObject theMarker)
        {
            var ai = Ai;
            if (ai == null
                || ai.Behaviour == null
                || !ai.Behaviour.Outgoing)
            {
                return FindTarget(out theMarker);
            }

            theMarker = null;
            var nearDist = float.MaxValue;
            var creature = ai.Behaviour.Creature;
            foreach (var player in ai.Behaviour.GameSession.Actors.Players)
            {
                if (player.Location != creature.Location)
                {
                    continue;
                }

                var dist = Mathf.Abs(ai.Behaviour.Creature.Position.x - player.Position.x);
                if (dist < nearDist)
                {
                    theMarker = player.GameObject;
                    nearDist = dist;
                }
            }

            return theMarker != null;
        }

        private bool RunAwayAction()
        {
            var ai = Ai;
            if (ai == null)
            {
                return false;
            }

            // Destination x for MoveTo. A contact takes priority: the creature moves a full
            // VisibleRange away from it, e.g. at x=10 with range 8 and a contact at x=12 it heads
            // to x=2.
            float moveRightSpace = 0.0f;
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

            if (mMarker != null)
            {
                if (mMarker.transform.position.x > ai.Position.x)
                {
                    // Fleeing a marker covers a random 2 to VisibleRange/4 units, e.g. 2 to 4 with
                    // range 16, away from the marker.
                    moveRightSpace = ai.Position.x - Random.Range(2.0f, ai.VisibleRange / 4.0f);
                }
                else
                {
                    moveRightSpace = ai.Position.x + Random.Range(2.0f, ai.VisibleRange / 4.0f);
                }

                return ai.MoveTo(GetGlobalActionId((byte)Action.RunAway), moveRightSpace);
            }

            // With neither a contact nor a marker the action fails.
            return false;
        }
    }
}
