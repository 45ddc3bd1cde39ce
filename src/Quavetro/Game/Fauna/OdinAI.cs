/*
 * Registers an OdinBehaviour, also kept in a private field, followed by BaseBehaviour; unlike most
 * AIs here, no StunBehaviour is added.
 */
using Quavetro.Game.Items;

namespace Quavetro.Game.Fauna
{
    // Инициализирует поведение Одина
    public class OdinAI : CreatureAI
    {
        private OdinBehaviour behaviour = null;

        public OdinAI()
        {
            behaviour = new OdinBehaviour();
            mBehaviourStack.AddBehaviour(behaviour);
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
        }
    }
}
