/*
 * Each concrete creature AI differs only in which behaviours it pushes onto the inherited
 * behaviour stack, and in what order. The stack asks behaviours in insertion order, so an earlier
 * behaviour wins whenever both could supply an action. Insertion order also decides which block of
 * action ids each behaviour gets. The factory maps a type-name string to one of these AIs.
 */
using UnityEngine;

namespace Quavetro.Game.Fauna.SimpleAi
{
    public class DeathPristAi : CreatureAi
    {
        public DeathPristAi()
        {
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
        }
    };

    public class DestroyerAi : CreatureAi
    {
        public DestroyerAi()
        {
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
        }
    };

    public class HellAi : CreatureAi
    {
        public HellAi()
        {
            var movebehaviour = new MoveBehaviour();
            // MoveBehaviour uses only the x component, so this creature walks to x = -2 and then
            // idles there.
            movebehaviour.TargetPosition = new Vector2(-2, 0);
            mBehaviourStack.AddBehaviour(movebehaviour);
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
        }
    };

    public class RobberAi : CreatureAi
    {
        public RobberAi()
        {
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            // DestroyerBehaviour is asked first, so RobberBehaviour's passive actions are reached
            // only when DestroyerBehaviour supplies none.
            mBehaviourStack.AddBehaviour(new RobberBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
        }
    };

    public class SkeletonBossAi : CreatureAi
    {
        public SkeletonBossAi()
        {
            mBehaviourStack.AddBehaviour(new DestroyerBehaviour());
            mBehaviourStack.AddBehaviour(new BaseBehaviour());
        }
    };

    public class Factory
    {
        public static CreatureAi CreateAi(string theTypeName)
        {
            switch (theTypeName)
            {
                case "RobberSkeletonAI": return new RobberAi();
                case "OvergroundSkeletonAI": return new DestroyerAi();
                case "DeathPriestAI": return new DeathPristAi();
                case "SkeletonBossAI": return new SkeletonBossAi();
                case "HellAI": return new HellAi();
            }
            // Any unlisted name, including null, falls through the switch and yields null.
            return null;
        }
    }
}
