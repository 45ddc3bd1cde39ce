/*
 * Registers only return, move and base behaviours; no StunBehaviour is added to this stack.
 */
namespace Quavetro.Game.Fauna
{
    public class PriestAI : CreatureAI
    {
        public PriestAI()
        {
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
        }
    }
}
