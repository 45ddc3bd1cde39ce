/*
 * Registers seven behaviours on the inherited stack; the list matches DungeonMobAI's, except that
 * AngerBehaviour takes the place of AggressiveBehaviour as the second entry.
 */
namespace Quavetro.Game.Fauna
{
    public class SpiderAI : CreatureAI
    {
        public SpiderAI()
        {
            mBehaviourStack.AddBehaviour(new DungeonBehaviour());
            mBehaviourStack.AddBehaviour(new AngerBehaviour());
            mBehaviourStack.AddBehaviour(new KillerBehaviour());
            mBehaviourStack.AddBehaviour(new ReturnBehaviour());
            mBehaviourStack.AddBehaviour(new MoveBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
            mBehaviourStack.AddBehaviour(new StunBehaviour());
        }
    }
}
