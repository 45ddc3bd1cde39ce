/*
 * SittingBehaviour lets the player sit: Sitdown lowers the character, Sit loops while seated and
 * Standup raises it again, with the SitDown command mapped to the lowering action. The public
 * Sitdown method queues the command. GenerateAction then picks the stage from the controller's
 * Sitting flag, and GeneratePassiveAction keeps Sit running while seated. OnActionComplete fixes
 * or clears the Sitting state and reports it in multiplayer, and the lowering handler turns the
 * character to face a chair found on the controller's target.
 */
using UnityEngine;
using Quavetro.Game.Base;
using Quavetro.Game.Actors;
using Quavetro.Game.Entities;

namespace Quavetro.Game.Players
{
	/// <summary>
	/// Represent data for sitting.
	/// </summary>
	public class SittingBehaviour : ControllerBehaviour
	{
		/// <summary>
		/// Supported actions.
		/// </summary>
		public enum Action : byte { Sitdown = 0, Sit, Standup, Count }

		/// <summary>
		/// Supported commands.
		/// </summary>
		public enum Command : byte { SitDown = 0, Count }

        /// <summary>
        /// Get stand up action id.
        /// </summary>
        public byte StandUpActionId {
            // Global id of Standup, the same id that OnActionComplete registers as the Sitting
            // state's removal action.
            get { return GetGlobalActionId((byte)Action.Standup); }
        }

        #region ControllerBehaviour implementation

        public override byte GetCommandCount()
        {
            return (byte)Command.Count;
        }
        
        public override byte GetActionCount()
        {
            return (byte)Action.Count;
        }

        public override void Initialize()
        {
            var controller = Controller;
            if (controller != null) {
                controller.AddAction(GetGlobalActionId((byte)Action.Sitdown), SitdownAction);
                controller.AddAction(GetGlobalActionId((byte)Action.Sit), SitAction);
                controller.AddAction(GetGlobalActionId((byte)Action.Standup), StandupAction);
                // The SitDown command starts with the lowering action; GenerateAction swaps in Sit
                // or a removal action depending on state.
                controller.AddCommand(GetGlobalCommandId((byte)Command.SitDown), GetGlobalActionId((byte)Action.Sitdown));
            }
        }

        public override bool CanStopAction(byte theLocalActionId)
        {
            // The Sitdown and Standup transitions cannot be interrupted; only the seated loop can
            // be stopped.
            switch ((Action) theLocalActionId) {
                
                case Action.Sitdown:
                case Action.Standup:
                    return false;
            }
            
            return true;
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            var controller = Controller;
            if (controller == null) {
                return;
            }

            switch ((Action)theLocalActionId) {
                case Action.Sitdown:
                    // Sitting is fixed only after the lowering animation completes, with Standup
                    // as its removal action, and the multiplayer module is told after that state
                    // change rather than when the animation starts.
                    controller.SetFixedState(PlayerController.State.Sitting, GetGlobalActionId((byte)Action.Standup));

                    if (GM.IsMultiplayer())
                    {
                        Kernel.Multiplayers.SetPlayerSitting(true);
                    }

                    break;
                case Action.Standup:
                    controller.ResetFixedState(PlayerController.State.Sitting);

                    if (GM.IsMultiplayer())
                    {
                        Kernel.Multiplayers.SetPlayerSitting(false);
                    }

                    break;
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            var controller = Controller;

            byte localCommandId;
            if (controller != null && GetLocalCommandId(controller.CommandId, out localCommandId)) {

                var command = (Command)localCommandId;
                switch (command) {
                    case Command.SitDown:
                        // If another fixed state with a removal action is active and the player is
                        // not seated (for example a raised shield), that removal runs first; a
                        // seated player keeps looping Sit, and anyone else starts Sitdown.
                        if (controller.IsFixedStateWithRemoveAction && !controller.Sitting) {
                            theActionId = controller.ResetFixedStateActionId;
                        }
                        else if (controller.Sitting) {
                            theActionId = GetGlobalActionId((byte)Action.Sit);
                        }
                        else {
                            theActionId = GetGlobalActionId((byte)Action.Sitdown);
                        }
                        return true;
                }
            }
            
            return base.GenerateAction(out theActionId);
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var controller = Controller;
            if (controller != null) {
                // A seated player keeps the Sit loop as a passive action even without a command.
                if (controller.Sitting) {
                    theActionId = GetGlobalActionId((byte)Action.Sit);
                    return true;
                }
            }

            return base.GeneratePassiveAction(out theActionId);
        }

        #endregion

        #region Action handlers

        /// <summary>
        /// Perform siting command.
        /// </summary>
        /// <param name="theCommandComplete">Callback which is called when command is completed.</param>
		/// <returns><c>true</c>, if command was registered, <c>false</c> otherwise.</returns>
        public bool Sitdown(System.Action theCommandComplete = null)
        {
            var controller = Controller;
            // Returns false when there is no controller or the player is paused; otherwise the
            // completion callback is handed to the controller with the command.
            if (controller == null || controller.Player.IsPause) {
                return false;
            }
            
            if (controller.SetCommand(GetGlobalCommandId((byte)Command.SitDown), theCommandComplete)) {
            }
            
            return true;
        }
        
        private bool SitdownAction()
        {
            var controller = Controller;
            // Sitting down needs a target; without one the action fails.
            if (controller == null || controller.Target == null) {
                return false;
            }

            // When the target has a ChairTrigger, the character turns to its lookLeft side before
            // the animation; any other target is sat on without turning.
            var chair = controller.Target.GetComponent<ChairTrigger>();
            if (chair != null) {
                controller.LookTo(chair.lookLeft);
            }

            return controller.StartAction(GetGlobalActionId((byte)Action.Sitdown), ActorAnimator.AnimationId.sitdown);
        }
        
        private bool SitAction()
        {
            var controller = Controller;
            if (controller == null) {
                return false;
            }

            return controller.StartAction(GetGlobalActionId((byte)Action.Sit), ActorAnimator.AnimationId.sit);
        }
        
        private bool StandupAction()
        {
            var controller = Controller;
            if (controller == null) {
                return false;
            }

            return controller.StartAction(GetGlobalActionId((byte)Action.Standup), ActorAnimator.AnimationId.standup);
        }

        #endregion
    }
}
