/*
 * Puts a bot into a stun action whenever its behaviour reports IsStunned, unless it is dying or
 * showing a hit reaction. The check runs in GenerateSpecialAction, so it competes there with other
 * behaviours in the stack's add order. The action plays simpleIdle, and CanStopAction always
 * allows it to be interrupted.
 */
using UnityEngine;

namespace Quavetro.Game.Bot
{
    public class StunBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            Begin = 0,
            Stun = Begin,
            End,
        }

        public StunBehaviour()
        {
        }

        //  Public
        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            base.Initialize();

            BotAi ai = Ai;
            if (ai != null)
            {
                //  Stun
                ai.AddAction(GetGlobalActionId((byte)Action.Stun), new BotAi.Action(StunAction));
            }
        }

        public override bool GenerateSpecialAction(out byte theActionId)
        {
            BotAi ai = Ai;
            // Dying and hit reactions take precedence, so stun is not proposed while either one is
            // active.
            if (ai != null && !ai.Dying && !ai.ShowGettingHit && ai.Behaviour != null)
            {
                if (ai.Behaviour.IsStunned)
                {
                    theActionId = GetGlobalActionId((byte)Action.Stun);
                    return true;
                }
            }

            return base.GenerateSpecialAction(out theActionId);
        }

        public override bool CanStopAction()
        {
            // The stun action can always be interrupted by another action.
            return true;
        }

        bool StunAction()
        {
            BotAi ai = Ai;
            if (ai == null || ai.Behaviour == null) return false;

            Actors.ActorAnimator.AnimationId animationId = Actors.ActorAnimator.AnimationId.simpleIdle;
            // The StartAction result is ignored, so the handler reports success whenever the AI
            // and its behaviour exist.
            ai.StartAction(GetGlobalActionId((byte)Action.Stun), animationId, 1f);
            return true;
        }
    }
}
