/*
 * Registers return, move, base and stun behaviours on the inherited stack, the same four types in
 * the same order as FireflyAI.
 */
using Quavetro.Game.Items;

namespace Quavetro.Game.Fauna
{
    public class WitchAI : CreatureAI
    {
        public WitchAI()
        {
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
