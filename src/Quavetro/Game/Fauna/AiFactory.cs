/*
 * Builds a CreatureAI from a configured name by adding a fixed list of behaviours in order.
 * BearAI, BizonAI and BoarAI share the Anger, Outgoing, Return, Move, Base list. BearBossAI and
 * BossAI share Dungeon, Anger, Cautious, Move, Base. BeggarAI gets only BaseBehaviour, and an
 * unrecognised name returns a CreatureAI with no behaviours.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Fauna
{
    public class AiFactory
    {
        /// <summary>
        /// Names are matched exactly and case-sensitively by the switch.
        /// </summary>
        public static CreatureAI Create(string theName)
        {
            CreatureAI aAI = new CreatureAI();
            switch (theName)
            {
                // Every list ends with BaseBehaviour, which supplies the hit, death and idle
                // actions and default targeting.
                case ("BearAI"):
                    {
                        // BearAI, BizonAI and BoarAI build identical lists, so a change to one
                        // usually belongs in all three.
                        aAI.AddBehaviour(new AngerBehaviour());
                        aAI.AddBehaviour(new OutgoingBehaviour());
                        aAI.AddBehaviour(new ReturnBehaviour());
                        aAI.AddBehaviour(new MoveBehaviour());
                        aAI.AddBehaviour(new BaseBehaviour());
                    }
                    break;
                case ("BearBossAI"):
                    {
                        // BearBossAI and BossAI share this list, which puts DungeonBehaviour first
                        // and uses CautiousBehaviour in place of Outgoing and Return.
                        aAI.AddBehaviour(new DungeonBehaviour());
                        aAI.AddBehaviour(new AngerBehaviour());
                        aAI.AddBehaviour(new CautiousBehaviour());
                        aAI.AddBehaviour(new MoveBehaviour());
                        aAI.AddBehaviour(new BaseBehaviour());
                    }
                    break;
                case ("BeggarAI"):
                    {
                        // Only the base actions: getting hit, dying and random idling, with no
                        // chase or attack.
                        aAI.AddBehaviour(new BaseBehaviour());
                    }
                    break;
                case ("BizonAI"):
                    {
                        aAI.AddBehaviour(new AngerBehaviour());
                        aAI.AddBehaviour(new OutgoingBehaviour());
                        aAI.AddBehaviour(new ReturnBehaviour());
                        aAI.AddBehaviour(new MoveBehaviour());
                        aAI.AddBehaviour(new BaseBehaviour());
                    }
                    break;
                case ("BoarAI"):
                    {
                        aAI.AddBehaviour(new AngerBehaviour());
                        aAI.AddBehaviour(new OutgoingBehaviour());
                        aAI.AddBehaviour(new ReturnBehaviour());
                        aAI.AddBehaviour(new MoveBehaviour());
                        aAI.AddBehaviour(new BaseBehaviour());
                    }
                    break;
                case ("BossAI"):
                    {
                        aAI.AddBehaviour(new DungeonBehaviour());
                        aAI.AddBehaviour(new AngerBehaviour());
                        aAI.AddBehaviour(new CautiousBehaviour());
                        aAI.AddBehaviour(new MoveBehaviour());
                        aAI.AddBehaviour(new BaseBehaviour());
                    }
                    break;
            }
            // With no matching case, the AI is returned without behaviours.
            return aAI;
        }
    }
}
