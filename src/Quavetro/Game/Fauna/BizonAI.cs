/*
 * Registers six behaviours, in this order, on the inherited stack: the same list as BearAI, so
 * both creatures pick actions alike.
 */
namespace Quavetro.Game.Fauna {
    public class BizonAI : CreatureAI {
        public BizonAI() {
            mBehaviourStack.AddBehaviour(new AngerBehaviour());
            mBehaviourStack.AddBehaviour(new OutgoingBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
