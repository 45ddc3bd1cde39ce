/*
 * Adds a victory dance. Pressing the Victory button queues the Victory command, and GenerateAction
 * turns it into the Victory action, or first into a reset of a removable fixed state. The action
 * plays the victory dancing animation. It is the only action here that reports itself as
 * stoppable.
 */
namespace Quavetro.Game.Players
{
    using Quavetro.Game.Actors;
    using System;
    using UnityEngine;

    public class EmotionBehaviour : ControllerBehaviour
    {
        public override void Initialize()
        {
            PlayerController controller = base.Controller;
            if (controller != null)
            {
                controller.AddAction(base.GetGlobalActionId((byte)Action.Victory), new PlayerController.Action(this.VictoryAction));
                controller.AddCommand(base.GetGlobalCommandId((byte)Command.Victory), base.GetGlobalActionId((byte)Action.Victory));
            }
        }

        protected bool VictoryAction()
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            // Plays the victory animation with no target or distance checks.
            return controller.StartAction(base.GetGlobalActionId((byte)Action.Victory), ActorAnimator.AnimationId.victoriDancing);
        }

        /// <summary>
        /// Only Victory can be stopped, so any other local id returns false.
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            if (((Action) theLocalActionId) != Action.Victory)
            {
                return false;
            }
            return true;
        }

        public override byte GetActionCount()
        {
            return 1;
        }

        public override byte GetCommandCount()
        {
            return 1;
        }

        /// <summary>
        /// For local command 0, a fixed state with a removal action is exited first, and only
        /// without one is Victory chosen. Other commands, or a failed lookup, defer to the base.
        /// </summary>
        public override bool GenerateAction(out byte theActionId)
        {
            byte num;
            PlayerController controller = base.Controller;
            if ((controller != null) && base.GetLocalCommandId(controller.CommandId, out num))
            {
                if (num == 0)
                {
                    if (controller.IsFixedStateWithRemoveAction)
                    {
                        theActionId = controller.ResetFixedStateActionId;
                        return true;
                    }
                    theActionId = base.GetGlobalActionId((byte)Action.Victory);
                    return true;
                }
            }
            return base.GenerateAction(out theActionId);
        }

        /// <summary>
        /// GetButtonDown queues the command once per press, not on every frame the button is held.
        /// </summary>
        public override bool GenerateCommand(out byte theCommandId)
        {
            if (Kernel.InputModule.GetButtonDown(RewiredActions.Victory))
            {
                theCommandId = base.GetGlobalCommandId((byte)Command.Victory);
                return true;
            }
            return base.GenerateCommand(out theCommandId);
        }

        /// <summary>
        /// Begin and End bound the action values: Victory is 0 and End is 1, matching
        /// GetActionCount.
        /// </summary>
        public enum Action : byte
        {
            Victory = 0,
            End = 1,
            Begin = Victory
        }

        public enum Command : byte
        {
            Victory = 0,
            Count = 1
        }
    }
}
