/*
 * Builds the AI for an overground skeleton from six behaviours added in order: destroyer,
 * aggressive, return, move, base and stun.
 */
using UnityEngine;
using Quavetro.Game.Fauna;
using Quavetro.Game.Items;

namespace Quavetro.Game.Fauna
{
    // Подняный скелет
    public class OvergroundSkeletonAI : CreatureAI
    {
        /// <summary>
        /// Unlike the boss AIs, this uses destroyer, aggressive and return in place of dungeon,
        /// anger and cautious.
        /// </summary>
        public OvergroundSkeletonAI()
        {
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            mBehaviourStack.AddBehaviour(new AggressiveBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
