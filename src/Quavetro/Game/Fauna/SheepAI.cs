/*
 * Registers six behaviours on the stack inherited from CreatureAI, with JitteryBehaviour first;
 * this is the RabbitAI list without HidingInHoleBehaviour, in the same order.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Fauna
{
    public class SheepAI : CreatureAI
    {
        public SheepAI()
        {
            mBehaviourStack.AddBehaviour(new JitteryBehaviour());
            mBehaviourStack.AddBehaviour(new OutgoingBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
