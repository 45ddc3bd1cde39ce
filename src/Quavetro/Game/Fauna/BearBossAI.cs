/*
 * Registers six behaviours, in this order, on the inherited stack: the BearAI list with
 * DungeonBehaviour first and CautiousBehaviour replacing OutgoingBehaviour and ReturnBehaviour.
 */
namespace Quavetro.Game.Fauna {
    public class BearBossAI : CreatureAI {
        public BearBossAI() {
            mBehaviourStack.AddBehaviour(new DungeonBehaviour());
            mBehaviourStack.AddBehaviour(new AngerBehaviour());
            mBehaviourStack.AddBehaviour(new CautiousBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
