/*
 * Registers six behaviours on the inherited stack: first a RisingBehaviour built with the flag
 * true, then the destroyer, aggressive, move, base and stun behaviours, each a fresh instance.
 */
using Quavetro.Game.Items;

namespace Quavetro.Game.Fauna
{
    public class SkeletonBossAI : CreatureAI
    {
        public SkeletonBossAI()
        {
            mBehaviourStack.AddBehaviour(new RisingBehaviour(true));
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            mBehaviourStack.AddBehaviour(new AggressiveBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
