/*
 * Registers HellBehaviour, aggressive, base and stun behaviours, and on initialization turns the
 * creature toward the player's object when there is one.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Fauna
{
    public class HellAI : CreatureAI
    {
        public HellAI()
        {
            // HellBehaviour receives two string names, whose use is decided inside that class.
            mBehaviourStack.AddBehaviour(new HellBehaviour("appear", "attack_1"));
            mBehaviourStack.AddBehaviour(new AggressiveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }

        public override void Initialize(CreatureBehaviour theBehaviour)
        {
            base.Initialize(theBehaviour);

            var player = Kernel.GameSession.Actors.Player;
            // Both checks avoid a null reference when there is no player or it has no GameObject;
            // in that case the turn is simply skipped.
            if (player != null && player.GameObject != null)
                LookAt(player.GameObject.transform);
        }
    }
}
