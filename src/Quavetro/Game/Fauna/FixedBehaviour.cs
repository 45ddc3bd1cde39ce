/*
 * Tracks whether a creature is fixed in place by registering three AI actions (fix, fixed, unfix)
 * with its CreatureAI and switching a flag as they start or complete. Initialize binds each local
 * action id to a private method, and each method starts the matching global action using a name
 * from an overridable hook. mFixed turns true only when Fix completes and false as soon as Unfix
 * starts.
 */
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    public class FixedBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            Begin = 0,
            /// <summary>
            /// Fix shares value 0 with Begin, so the local ids run Fix 0, Unfix 1, Fixed 2, and End
            /// (3) doubles as the action count.
            /// </summary>
            Fix = 0,
            Unfix,
            Fixed,
            End,
            // Names used by SittingBehaviour
            Sit = Fix,
            Stay = Fixed,
            Stand = Unfix,
        }

        protected bool mFixed;

        public FixedBehaviour()
        {
        }

        public bool Fixed
        {
            get
            {
                return mFixed;
            }
        }

        public override byte GetActionCount()
        {
            // Yields 3, covering Fix, Unfix and Fixed, because Begin and Fix share one id.
            return (byte)Action.End;
        }

        protected virtual string GetFixAnimationName()
        {
            // All three name hooks return empty here, and a subclass overrides them to supply the
            // name passed to StartAction.
            return string.Empty;
        }

        protected virtual string GetFixedAnimationName()
        {
            return string.Empty;
        }

        protected virtual string GetUnfixAnimationName()
        {
            return string.Empty;
        }

        public override void Initialize()
        {
            CreatureAI nowAi = Ai;

            if (nowAi != null)
            {
                nowAi.AddAction(GetGlobalActionId((byte)Action.Unfix), new CreatureAI.Action(UnfixAction));
                nowAi.AddAction(GetGlobalActionId((byte)Action.Fix), new CreatureAI.Action(FixAction));
                nowAi.AddAction(GetGlobalActionId((byte)Action.Fixed), new CreatureAI.Action(FixedAction));
            }
        }

        public override void OnActionStart(byte theLocalActionId)
        {
            Action action = (Action)theLocalActionId;
            switch (action)
            {
                case Action.Unfix:
                    // Cleared when Unfix starts rather than when it ends, so Fixed already reads
                    // false while the unfix runs.
                    mFixed = false;
                    break;
            }
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            Action action = (Action)theLocalActionId;
            switch (action)
            {
                case Action.Fix:
                    // Set only on completion, so Fixed stays false while the Fix action is still
                    // running.
                    mFixed = true;
                    break;
            }
        }

        public override bool CanStopAction()
        {
            return false;
        }

        //============================================================
        private bool FixAction()
        {
            CreatureAI nowAi = Ai;
            if(nowAi == null)
            {
                // Each action method reports false when no AI is attached.
                return false;
            }
            return nowAi.StartAction(GetGlobalActionId((byte)Action.Fix), GetFixAnimationName());
        }

        private bool FixedAction()
        {
            CreatureAI nowAi = Ai;
            if (nowAi == null)
            {
                return false;
            }
            if(nowAi.StartAction(GetGlobalActionId((byte)Action.Fixed), GetFixedAnimationName()))
            {
                return true;
            }

            // If starting with the fixed animation name fails, the action is started again through
            // the overload that takes 0.1f.
            return nowAi.StartAction(GetGlobalActionId((byte)Action.Fixed), 0.1f);
        }

        private bool UnfixAction()
        {
            CreatureAI nowAi = Ai;
            if (nowAi == null)
            {
                return false;
            }
            return nowAi.StartAction(GetGlobalActionId((byte)Action.Unfix), GetUnfixAnimationName());
        }
    }
}
