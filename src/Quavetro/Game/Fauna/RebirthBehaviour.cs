/*
 * When the creature dies, spawns a one-member temporary troop of the enemy id given to the
 * constructor, at the creature's position and in its group's location. Nothing is spawned if the
 * Ai, behaviour, creature or group is missing.
 */
using static Quavetro.Game.Kernel;

namespace Quavetro.Game.Fauna
{
    // Represents a rebirth behaviour
    public class RebirthBehaviour : AiBehaviour
    {
        private string mEnemyId;

        public RebirthBehaviour(string theEnemyId)
        {
            mEnemyId = theEnemyId;
        }

        public override void OnDeath()
        {
            base.OnDeath();

            var ai = Ai;
            if(ai == null
                || ai.Behaviour == null
                || ai.Behaviour.Creature == null
                || ai.Behaviour.Creature.Group == null)
            {
                return;
            }

            GameSession.Fauna.CreateTemporaryTroop(ai.Behaviour.Creature.Group.Location, 
                ai.Behaviour.Position, mEnemyId, 1, "ID_TEMP_TROOP");
        }
    }
}
