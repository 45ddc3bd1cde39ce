/*
 * Makes a runaway creature flee at run speed: on top of RunawayBehaviour's setup, the Running
 * action switches to mover animation 1 and the AI's RunSpeed.
 */
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    public class JitteryBehaviour : RunawayBehaviour
    {
        public JitteryBehaviour()
        {
        }

        public override void BeforeActionStart(byte theLocalActionId)
        {
            base.BeforeActionStart(theLocalActionId);
            CreatureAI nowAi = Ai;
            if (nowAi != null)
            {
                Action action = (Action)theLocalActionId;
                switch (action)
                {
                    case Action.Running:
                        // These are set after the base call, so they are the last values written
                        // before running starts.
                        nowAi.MoverAnimationIndex = 1;
                        nowAi.Mover.Speed = nowAi.RunSpeed;
                        break;
                }
            }
        }
    }
}
