/*
 * Registers eight behaviours on the inherited stack, combining DungeonBehaviour, SittingBehaviour,
 * AngerBehaviour and KillerBehaviour with the usual return, move, base and stun entries;
 * ZombieWolfAI is this list with HowlBehaviour after DungeonBehaviour.
 */
using Quavetro.Game.Items;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Fauna
{
    public class RatAI : CreatureAI
    {
        public RatAI()
        {
            mBehaviourStack.AddBehaviour(new DungeonBehaviour());
            mBehaviourStack.AddBehaviour(new SittingBehaviour());
            mBehaviourStack.AddBehaviour(new AngerBehaviour());
            mBehaviourStack.AddBehaviour(new KillerBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
