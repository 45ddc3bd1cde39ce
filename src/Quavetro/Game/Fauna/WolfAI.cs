/*
 * Registers eight behaviours on the stack inherited from CreatureAI, beginning with HowlBehaviour,
 * SittingBehaviour and AngerBehaviour, then the outgoing, return, move, base and stun behaviours;
 * ZombieWolfAI adds DungeonBehaviour in front and swaps OutgoingBehaviour for KillerBehaviour.
 */
using Quavetro.Game.Actors;


namespace Quavetro.Game.Fauna
{
    // Инициализирует поведение волка
    public class WolfAI : CreatureAI
    {
        public WolfAI()
        {
            mBehaviourStack.AddBehaviour(new HowlBehaviour());
            mBehaviourStack.AddBehaviour(new SittingBehaviour());
            mBehaviourStack.AddBehaviour(new AngerBehaviour());
            mBehaviourStack.AddBehaviour(new OutgoingBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
