/*
 * Aggressive behaviour that makes the creature run while chasing. Just before a Catch action
 * starts, it switches the mover to animation index 1 and sets the mover speed to RunSpeed. All
 * other actions start unchanged.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Fauna
{
    public class AngerBehaviour : AggressiveBehaviour
    {
        public AngerBehaviour()
        {
        }

        public override void BeforeActionStart(byte theLocalActionId)
        {
            base.BeforeActionStart(theLocalActionId);
            CreatureAI aAi = Ai;
            if (aAi != null)
            {
                switch ((Action)theLocalActionId)
                {
                    case Action.Catch:
                        {
                            aAi.MoverAnimationIndex = 1;
                            aAi.Mover.Speed = aAi.RunSpeed;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
