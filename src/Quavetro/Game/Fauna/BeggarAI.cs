/*
 * Gives the creature only BaseBehaviour on the inherited stack.
 */
namespace Quavetro.Game.Fauna {
    public class BeggarAI : CreatureAI {
        public BeggarAI() {
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
        }
    }
}
