/*
 * Registers four behaviours on the inherited behaviour stack, putting DestroyerBehaviour first,
 * then the move, base and stun behaviours.
 */
using Quavetro.Game.Items;

namespace Quavetro.Game.Fauna
{
    public class DeathPriestAI : CreatureAI
    {
        public DeathPriestAI()
        {
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
