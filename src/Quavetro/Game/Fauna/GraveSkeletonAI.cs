/*
 * Registers four new behaviours on the inherited stack: AggressiveBehaviour and KillerBehaviour,
 * then BaseBehaviour and StunBehaviour; GraveSkeletonBossAI builds exactly the same list.
 */
using Quavetro.Game.Items;

namespace Quavetro.Game.Fauna
{
    // Скелет из могилы
    public class GraveSkeletonAI : CreatureAI
    {
        public GraveSkeletonAI()
        {
            mBehaviourStack.AddBehaviour(new AggressiveBehaviour());
            mBehaviourStack.AddBehaviour(new KillerBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
