/*
 * Registers seven behaviours on the inherited stack, from DungeonBehaviour down to StunBehaviour;
 * PorcupineAI and SimpleSkeletonAI add the very same types in the same order, so edits may need
 * repeating there.
 */
namespace Quavetro.Game.Fauna
{
    public class DungeonMobAI : CreatureAI
    {
        public DungeonMobAI()
        {
            mBehaviourStack.AddBehaviour(new DungeonBehaviour());
            mBehaviourStack.AddBehaviour(new AggressiveBehaviour());
            mBehaviourStack.AddBehaviour(new KillerBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
