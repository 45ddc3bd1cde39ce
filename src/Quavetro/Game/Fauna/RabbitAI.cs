/*
 * Registers seven behaviours on the stack inherited from CreatureAI, beginning with
 * HidingInHoleBehaviour; HedgehogAI uses the same list with DefenceBehaviour inserted after
 * hiding, so changes meant for both go in two places.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Fauna
{
    // Инициализирует поведение кролика
    public class RabbitAI : CreatureAI
    {
        public RabbitAI()
        {
            mBehaviourStack.AddBehaviour(new HidingInHoleBehaviour());
            mBehaviourStack.AddBehaviour(new JitteryBehaviour());
            mBehaviourStack.AddBehaviour(new OutgoingBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
