/*
 * Drives a scripted finale. For its first six calls, GenerateSpecialAction plays a standing wait
 * action, and on the next call it plays the strike once. On the call after that it kills the
 * losing teams and shows the game statistics, and from then on it offers no action. The three
 * fields hold this progress, so the sequence runs once per instance. Initialize registers
 * StrikeAction and WaitStrikeAction with the Ai so that the ids handed out can be started.
 */
using System.ComponentModel;
using static Quavetro.Game.Kernel;

namespace Quavetro.Game.Fauna
{
    // Represents an odin behaviour
    public class OdinBehaviour : AiBehaviour
    {
        private bool strike;
        private bool kill;
        /// <summary>
        /// Counts down the wait calls; starting from 6, the strike comes on the seventh call.
        /// </summary>
        private int waitCount = 6;
        /// <summary>
        /// WaitStrike shares value 0 with Begin and Strike is 1, so End is 2 and GetActionCount
        /// reports two local actions.
        /// </summary>
        public enum Action : byte
        {
            // Begin
            [Description("ID_BEGIN_ACTION")]
            Begin = 0,
            // Wait strike
            [Description("ID_WAIT_STRIKE")]
            WaitStrike = Begin,
            // Strike
            [Description("ID_Strike")]
            Strike,
            // End
            [Description("ID_END_ACTION")]
            End,
        };

        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            var ai = Ai;
            if(ai != null)
            {
                ai.AddAction(GetGlobalActionId((byte)Action.Strike), StrikeAction);
                ai.AddAction(GetGlobalActionId((byte)Action.WaitStrike), WaitStrikeAction);
            }
        }

        public override bool GenerateSpecialAction(out byte theActionId)
        {
            theActionId = 255;
            // Once both flags are set, every later call falls through to false.
            if(!strike || !kill)
            {
                if (waitCount <= 0)
                {
                    if (!strike)
                    {
                        strike = true;
                        theActionId = GetGlobalActionId((byte)Action.Strike);
                        return true;
                    }
                    // Reached on the call after the strike: theActionId stays 255 and the method
                    // returns false, so the kill runs without starting an action.
                    if (!kill)
                    {
                        kill = true;
                        KillLoserTeams();
                        Multiplayers.ShowGameStatistics(true);
                    }
                }
                else
                {
                    --waitCount;
                    theActionId = GetGlobalActionId((byte)Action.WaitStrike);
                    return true;
                }
            }
            
            return false;
        }

        protected bool StrikeAction()
        {
            var ai = Ai;
            if(ai == null || ai.Animator == null)
            {
                return false;
            }

            return ai.StartAction(GetGlobalActionId((byte)Action.Strike), "attack_2");
        }

        private void KillLoserTeams()
        {
            if (!GameSession.IsMultiplayer)
            {
                GameSession.Teams.KillLoserTeams();
            }
            else
            {
                Multiplayers.KillLoserTeams();
            }
        }

        protected bool WaitStrikeAction()
        {
            var ai = Ai;
            if (ai == null || ai.Animator == null)
            {
                return false;
            }

            return ai.StartAction(GetGlobalActionId((byte)Action.WaitStrike), "stand_1");
        }

    }
}
