/*
 * Gives a creature a fighting routine: chase and hit a current target, and otherwise march toward
 * the nearest standing part of a landlord's castle. It registers three actions with the AI. An
 * aggressive creature with a target walks until it is inside attack distance (ComeUp) and then
 * attacks; damage is dealt when the one-second Attack timer completes. Without a target, the
 * passive path picks a castle part through FindTarget and walks toward it in half-visible-range
 * steps. FindTarget also serves the stack's general target search, so castle parts can become the
 * AI's target.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using UnityEngine;

namespace Quavetro.Game.Fauna.SimpleAi
{
    public class DestroyerBehaviour : AiBehaviour
    {
        /// <summary>
        /// Local ids run 0 to 2; End equals the action count reported to the stack.
        /// </summary>
        public enum Action : byte
        {
            Begin = 0,
            ComeUp = Begin,
            Attack,
            MoveToBuilding,
            End
        };

        /// <summary>
        /// The castle part being marched to, kept until it stops being a valid target.
        /// </summary>
        protected IHpOwner mBuilding;

        public override byte GetActionCount() { return (byte)Action.End; }

        public override void Initialize()
        {
            var ai = Ai;
            if (ai != null)
            {
                ai.AddAction(GetGlobalActionId((byte)Action.ComeUp), ComeUpAction);
                ai.AddAction(GetGlobalActionId((byte)Action.Attack), AttackAction);
                ai.AddAction(GetGlobalActionId((byte)Action.MoveToBuilding), MoveToBuilding);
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
                    // Begin has the same value as ComeUp, so both approach and march use walk
                    // speed; Attack leaves the speed unchanged.
                    case Action.Begin:
                    case Action.MoveToBuilding:
                        ai.Mover.Speed = ai.WalkSpeed;
                        break;
                }
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = 255;
            var ai = Ai;
            if (ai != null)
            {
                // Only the aggressive type produces target actions; the other two types decline
                // and leave the choice to later behaviours.
                switch (ai.Creature.TypeAgressive)
                {
                    case Settings.CreatureBehaviours.AGRESSIVE:
                    {
                        var need_target = !ai.CanAttackTarget(ai.Target);
                        if (need_target)
                        {
                            theActionId = GetGlobalActionId((byte)Action.ComeUp);
                            return true;
                        }
                        theActionId = GetGlobalActionId((byte)Action.Attack);
                        return true;
                    }
                    case Settings.CreatureBehaviours.NO_AGRESSIVE: return false;
                    case Settings.CreatureBehaviours.PASSIVE_AGRESSIVE: return false;
                }
            }
            return false;
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var ai = Ai;
            if (ai != null)
            {
                // The remembered part is replaced only once it is gone or invalid.
                if (mBuilding == null || !mBuilding.ValidTarget)
                {
                    FindTarget(out mBuilding);
                }

                if (mBuilding != null && mBuilding.ValidTarget)
                {
                    theActionId = GetGlobalActionId((byte)Action.MoveToBuilding);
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
                // Damage is applied at the end of the timer, not at its start; AttackTarget itself
                // returns false when there is no target.
                case Action.Attack:
                {
                    var ai = Ai;
                    if (ai != null) ai.AttackTarget();
                }
                break;
            }
        }

        public override void OnTargetChanged(IHpOwner theTarget) { }

        public override bool FindTarget(out IHpOwner theTarget)
        {
            var ai = Ai;
            if (ai != null && ai.Creature != null)
            {
                var land = Locations.GetLand(ai.Creature.Group.Location);
                var group = Kernel.GameSession.Buildings.GetGroup(land);
                // No target when the land has no building group, the group's land has no landlord,
                // or the castle has no hp.
                if (group == null ||
                    Kernel.GameSession.Actors.IsLandlord(group.Land) == false ||
                    group.Castle.Hp <= 0)
                {
                    theTarget = null;
                    return false;
                }
                // Starts with the citadel as the default and keeps whichever usable part is
                // horizontally nearest. For example, with the creature at x 10, the citadel at 0
                // and a part at 6, dx drops from 10 to 4 and the part at 6 wins. Ties keep the
                // earlier part.
                var part = group.Castle.GetPart(CastlePartPlace.Citadel);
                var dx = Mathf.Abs(part.Position.x - ai.Position.x);
                var count = group.Castle.PartCount;
                for (var i = 1; i < count; ++i)
                {
                    var tp = group.Castle.GetPart(i);
                    // Parts with no material or a state of 0 are skipped.
                    if (tp == null || tp.Material == CastlePartMaterial.None || tp.State == 0)
                    {
                        continue;
                    }
                    var tx = Mathf.Abs(tp.Position.x - ai.Position.x);
                    if (tx < dx)
                    {
                        dx = tx;
                        part = tp;
                    }
                }
                theTarget = part;
                return true;
            }
            theTarget = null;
            return false;
        }

        protected bool AttackAction()
        {
            var ai = Ai;
            if (ai == null || ai.Target == null || ai.Target.ValidTarget == false)
            {
                return false;
            }
            return ai.StartAction(1.0f, GetGlobalActionId((byte)Action.Attack));
        }

        protected bool ComeUpAction()
        {
            var ai = Ai;
            if (ai == null || ai.Target == null || ai.Creature == null)
            {
                return false;
            }
            var px = ai.Target.Position.x;
            // Stops 0.01 inside attack distance, so the next CanAttackTarget check passes. For
            // example, with the creature at 0, the target at 12 and AttackDistance 3, dx is 12 -
            // 2.99 = 9.01, and the creature ends 2.99 away. The step is capped at VisibleRange.
            var dx = Mathf.Abs(px - ai.Creature.Position.x) - (ai.AttackDistance - 0.01f);
            if (dx > ai.VisibleRange) dx = ai.VisibleRange;
            if (px > ai.Creature.Position.x) { px = ai.Creature.Position.x + dx; }
            else { px = ai.Creature.Position.x - dx; }
            return ai.MoveTo(px, GetGlobalActionId((byte)Action.ComeUp));
        }

        protected bool MoveToBuilding()
        {
            var ai = Ai;
            if (ai == null || ai.Creature == null ||
                mBuilding == null || mBuilding.ValidTarget == false)
            {
                return false;
            }
            var px = mBuilding.Position.x;
            // The step is always half of VisibleRange toward the building, whatever the remaining
            // distance. With VisibleRange 10, a creature at 30 with the building at 0 moves to 25.
            if (px < ai.Creature.Position.x) { px = ai.Creature.Position.x - ai.VisibleRange*0.5f; }
            else { px = ai.Creature.Position.x + ai.VisibleRange*0.5f; }
            return ai.MoveTo(px, GetGlobalActionId((byte)Action.MoveToBuilding));
        }
    };
}
