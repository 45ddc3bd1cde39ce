/*
 * Registers nine behaviours, more than any other AI here. The list is RatAI's with HowlBehaviour
 * right after DungeonBehaviour, or equally WolfAI's with DungeonBehaviour first and
 * KillerBehaviour in place of OutgoingBehaviour.
 */
namespace Quavetro.Game.Fauna
{
    // Инициализирует поведение волка
    public class ZombieWolfAI : CreatureAI
    {
        public ZombieWolfAI()
        {
            mBehaviourStack.AddBehaviour(new DungeonBehaviour());
            mBehaviourStack.AddBehaviour(new HowlBehaviour());
            mBehaviourStack.AddBehaviour(new SittingBehaviour());
            mBehaviourStack.AddBehaviour(new AngerBehaviour());
            mBehaviourStack.AddBehaviour(new KillerBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
