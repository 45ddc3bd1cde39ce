/*
 * Registers six behaviours on the inherited stack; RobberBehaviour is added after
 * DestroyerBehaviour and AggressiveBehaviour, and the move, base and stun behaviours follow, with
 * no return behaviour among them.
 */
using Quavetro.Game.Items;

namespace Quavetro.Game.Fauna
{
    // Скелет бандита
    public class RobberSkeletonAI : CreatureAI
    {
        public RobberSkeletonAI()
        {
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            mBehaviourStack.AddBehaviour(new AggressiveBehaviour());
            mBehaviourStack.AddBehaviour(new RobberBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
