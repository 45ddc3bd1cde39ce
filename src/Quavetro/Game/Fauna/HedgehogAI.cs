/*
 * Registers eight behaviours on the behaviour stack inherited from CreatureAI, with
 * HidingInHoleBehaviour and DefenceBehaviour ahead of JitteryBehaviour; apart from
 * DefenceBehaviour, the list matches RabbitAI's in content and order.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Fauna
{
    public class HedgehogAI : CreatureAI
    {
        public HedgehogAI()
        {
            mBehaviourStack.AddBehaviour(new HidingInHoleBehaviour());
            mBehaviourStack.AddBehaviour(new DefenceBehaviour());
            mBehaviourStack.AddBehaviour(new JitteryBehaviour());
            mBehaviourStack.AddBehaviour(new OutgoingBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
