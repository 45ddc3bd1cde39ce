/*
 * Registers on the inherited stack the same four behaviour types, in the same order, as
 * GraveSkeletonAI does; the two classes have identical bodies.
 */
using Quavetro.Game.Items;

namespace Quavetro.Game.Fauna
{
    // Скелет из могилы
    public class GraveSkeletonBossAI : CreatureAI
    {
        public GraveSkeletonBossAI()
        {
            mBehaviourStack.AddBehaviour(new AggressiveBehaviour());
            mBehaviourStack.AddBehaviour(new KillerBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
