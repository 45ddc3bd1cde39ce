/*
 * Plays a one-time rising animation as a special action when constructed with theRising true. The
 * flag is cleared the first time GenerateSpecialAction sees it, so each instance offers the action
 * at most once.
 */
using System.ComponentModel;

namespace Quavetro.Game.Fauna
{
    // Represents a rising behaviour
    public class RisingBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            // Begin
            [Description("ID_BEGIN_ACTION")]
            Begin = 0,
            // Rising
            [Description("ID_RISING")]
            Rising = Begin,
            // End
            [Description("ID_END_ACTION")]
            End,
        };

        private bool mRising = false;

        /// <summary>
        /// Default animation name, also used by the constructor when no name or a null name is
        /// passed.
        /// </summary>
        private string mRisingAnimationName = "death_2";

        public RisingBehaviour(bool theRising, string theRisingAnimationName = null)
        {
            mRising = theRising;
            mRisingAnimationName = theRisingAnimationName ?? "death_2";
        }

        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            var ai = Ai;
            if(ai != null)
            {
                ai.AddAction(GetGlobalActionId((byte)Action.Rising), RiseAction);
            }
        }

        public override bool GenerateSpecialAction(out byte theActionId)
        {
            theActionId = 255;
            if(mRising)
            {
                // Clearing the flag before returning leaves later special-action requests to other
                // behaviours.
                mRising = false;
                theActionId = GetGlobalActionId((byte)Action.Rising);
                return true;
            }

            return false;
        }

        protected bool RiseAction()
        {
            var ai = Ai;
            // Needs an Animator, because the action is started by animation name.
            if(ai == null || ai.Animator == null)
            {
                return false;
            }

            return ai.StartAction(GetGlobalActionId((byte)Action.Rising), mRisingAnimationName);
        }
    }
}
