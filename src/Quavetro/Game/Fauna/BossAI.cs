/*
 * Builds the AI used for boss creatures by adding six behaviours to the inherited behaviour stack
 * when it is constructed.
 */
using UnityEngine;
using Quavetro.Game;
using Quavetro.Game.Chests;
using Quavetro.Game.Items;
using Quavetro.Game.Storages;
using Quavetro.Game.Utils;
using Quavetro.Game.Fauna;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Fauna
{
    public class BossAI : CreatureAI
    {
        /// <summary>
        /// Adds dungeon, anger, cautious, move, base and stun behaviours in that order, the same
        /// set and order as BossSpiderAI.
        /// </summary>
        public BossAI()
        {
            mBehaviourStack.AddBehaviour(new DungeonBehaviour());
            mBehaviourStack.AddBehaviour(new AngerBehaviour());
            mBehaviourStack.AddBehaviour(new CautiousBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
