/*
 * Registers seven behaviours on the inherited stack, starting with a plain HidingBehaviour rather
 * than the bush or hole variants other creatures use; the rest matches SheepAI's list and order.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Fauna
{
    public class SmallBoarAI : CreatureAI
    {
        public SmallBoarAI()
        {
            mBehaviourStack.AddBehaviour(new HidingBehaviour());
            mBehaviourStack.AddBehaviour(new JitteryBehaviour());
            mBehaviourStack.AddBehaviour(new OutgoingBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
