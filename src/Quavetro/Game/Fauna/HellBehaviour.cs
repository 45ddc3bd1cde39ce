/*
 * Plays a two-step opening for a creature. The first special decision starts the rising animation,
 * optionally with a visual effect at the creature's position, and the second starts the attack
 * animation. After that GenerateSpecialAction returns false, as nothing here sets the flags again,
 * so each step is offered once per instance. Animation and effect names come from the constructor,
 * and the field defaults are kept for any null argument.
 */
using UnityEngine;
using Quavetro.Game;
using Quavetro.Game.Effects;

namespace Quavetro.Game.Fauna
{
    public class HellBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            Begin = 0,
            Rising = 0,
            Attack,
            End,
        }

        private string mRisingAnimationName = "death_2";
        private string mAttackAnimationName = "attack";
        private string mRisingEffectName;

        /// <summary>
        /// Flags for steps not yet issued; each is cleared when its action id is handed out, before
        /// the action runs, so a failed start is not retried.
        /// </summary>
        private bool mRising = true;
        private bool mAttack = true;

        public HellBehaviour(string theRisingAnimationName = null, string theAttackAnimationName = null, string theRisingEffectName = null)
        {
            if(theRisingAnimationName != null)
            {
                mRisingAnimationName = theRisingAnimationName;
            }

            if(theAttackAnimationName != null)
            {
                mAttackAnimationName = theAttackAnimationName;
            }

            // A null or empty effect name means the rising step plays no effect.
            mRisingEffectName = theRisingEffectName;
        }

        public override byte GetActionCount()
        {
            return (byte)HellBehaviour.Action.End;
        }

        public override void Initialize()
        {
            CreatureAI nowAi = Ai;
            if(nowAi != null)
            {
                nowAi.AddAction(GetGlobalActionId((byte)Action.Rising), new CreatureAI.Action(RiseAction));
                nowAi.AddAction(GetGlobalActionId((byte)Action.Attack), new CreatureAI.Action(AttackAction));
            }
        }

        public override bool GenerateSpecialAction(out byte theActionId)
        {
            // 255 is the id paired with a false return.
            theActionId = 255;
            if(mRising)
            {
                mRising = false;
                theActionId = GetGlobalActionId((byte)Action.Rising);
                return true;
            }
            
            if(mAttack)
            {
                mAttack = false;
                theActionId = GetGlobalActionId((byte)Action.Attack);
                return true;
            }

            return false;
        }

        protected bool RiseAction()
        {
            CreatureAI nowAi = Ai;
            if(nowAi==null || nowAi.Animator==null)
            {
                return false;
            }

            if (!nowAi.StartAction(GetGlobalActionId((byte)Action.Rising), mRisingAnimationName))
            {
                return false;
            }

            // The effect is created only after the animation has started, so a failed start leaves
            // no effect behind.
            if(!string.IsNullOrEmpty(mRisingEffectName))
            {
                EffectPlayer effect = Kernel.Effects.CreateEffect(mRisingEffectName);
                if(effect != null)
                {
                    effect.transform.position = nowAi.Position;
                    effect.Play();
                }
            }
            return true;
        }

        protected bool AttackAction()
        {
            CreatureAI nowAi = Ai;
            if(nowAi == null || nowAi.Animator==null)
            {
                return false;
            }

            return nowAi.StartAction(GetGlobalActionId((byte)Action.Attack), mAttackAnimationName);
        }
    }
}
