/*
 * Holds a stunned creature in place by playing a random idle animation as a special action. It
 * fires while the AI's Behaviour reports IsStunned, unless the creature is dying or showing a hit.
 */
using System.ComponentModel;
using Quavetro.Game.Base;

namespace Quavetro.Game.Fauna
{
    // Represents a stun behaviour
    public class StunBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            // Begin
            [Description("ID_BEGIN_ACTION")]
            Begin = 0,
            // Stun
            [Description("ID_STUN")]
            Stun = Begin,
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
            base.Initialize();

            var ai = Ai;
            if (ai != null)
            {
                ai.AddAction(GetGlobalActionId((byte)Action.Stun), StunAction);
            }
        }

        public override bool GenerateSpecialAction(out byte theActionId)
        {
            var ai = Ai;
            if(ai != null
                && !ai.Dying
                && !ai.ShowGettingHit
                && ai.Behaviour != null
                && ai.Behaviour.IsStunned)
            {
                theActionId = GetGlobalActionId((byte)Action.Stun);
                return true;
            }

            // Any failed check falls back to the base special action.
            return base.GenerateSpecialAction(out theActionId);
        }

        public override bool CanStopAction()
        {
            // Returns true, so the stack's CanStopAction reports a running stun as stoppable.
            return true;
        }

        private bool StunAction()
        {
            var ai = Ai;
            if(ai == null || ai.Behaviour == null)
            {
                return false;
            }

            var idle_1 = Randomizer.GetOne(ai.Animator.idleAnimaton);
            // Uses a random idle animation with 1.0 passed to StartAction.
            return ai.StartAction(GetGlobalActionId((byte)Action.Stun), idle_1, 1.0f);
        }
    }
}
