/*
 * TurnBehaviour drives the turn animations: Turn puts the controller into the fixed Turned state
 * and TurnBack leaves it. Only TurnBack has a command, and the public TurnBack methods queue it
 * when the controller is Turned and the player is not paused. Turn is registered as an action with
 * no command, and TurnActionId exposes its global id. Neither animation can be interrupted.
 */
using UnityEngine;
using Quavetro.Game.Base;

namespace Quavetro.Game.Players
{
	/// <summary>
	/// Represent data for turning animations.
	/// </summary>
	public class TurnBehaviour : ControllerBehaviour
	{
		/// <summary>
		/// Supported actions.
		/// </summary>
		public enum Action : byte { Turn = 0, TurnBack, Count }

		/// <summary>
		/// Supported commands.
		/// </summary>
		public enum Command : byte { TurnBack = 0, Count }

        /// <summary>
        /// Get turn back action id.
        /// </summary>
        public byte TurnBackActionId {
            get { return GetGlobalActionId((byte)Action.TurnBack); }
        }
        
        /// <summary>
        /// Get turn action id.
        /// </summary>
        public byte TurnActionId {
            // Turn has no command in this class; this property is its only public handle here.
            get { return GetGlobalActionId((byte)Action.Turn); }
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
                controller.AddAction(GetGlobalActionId((byte)Action.Turn), TurnAction);
                controller.AddAction(GetGlobalActionId((byte)Action.TurnBack), TurnBackAction);
                // Only TurnBack gets a command; Turn stays an action alone.
                controller.AddCommand(GetGlobalCommandId((byte)Command.TurnBack), GetGlobalActionId((byte)Action.TurnBack));
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = (byte)Player.ActionId.None;

            var controller = Controller;
            if (controller == null) {
                return false;
            }

            byte localCommandId;
            // Commands from other behaviours are ignored.
            if (!GetLocalCommandId(controller.CommandId, out localCommandId)) {
                return false;
            }
            
            var command = (Command)localCommandId;
            switch (command) {
                case Command.TurnBack:
                    theActionId = GetGlobalActionId((byte)Action.TurnBack);
                    return true;
            }
            
            return true;
        }

        public override bool CanStopAction(byte theLocalActionId)
        {
            return false;
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            var controller = Controller;
            if (controller == null) {
                return;
            }

            // The base stop handler runs before the fixed state changes.
            base.OnActionStop(theLocalActionId);
            switch ((Action) theLocalActionId) {
                case Action.Turn:
                    // Completing Turn fixes the Turned state with TurnBack as its removal action,
                    // which the shield and sitting behaviours run first before their own actions.
                    controller.SetFixedState(PlayerController.State.Turned, GetGlobalActionId((byte)Action.TurnBack));
                    break;
                case Action.TurnBack:
                    controller.ResetFixedState(PlayerController.State.Turned);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Perform command to turn back command.
        /// </summary>
        /// <param name="theCommandComplete">Callback which will be called if command is complete.</param>
        public bool TurnBack(System.Action theCommandComplete)
        {
            var controller = Controller;
            // Refused unless the controller is in the Turned state and the player is not paused;
            // if SetCommand rejects the command, that is logged and false is returned.
            if (controller == null || !controller.Turned || controller.Player.IsPause) {
                return false;
            }
            
            if (!controller.SetCommand(GetGlobalCommandId((byte)Command.TurnBack), theCommandComplete)) {
                Debug.Log("turn back - false");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Perform command to turn back command.
        /// </summary>
        public void TurnBack()
        {
            // Same request with no completion callback; the bool result is discarded.
            TurnBack(null);
        }
        
        #region Action handlers

        private bool TurnAction()
        {
            var controller = Controller;
            if (controller == null) {
                return false;
            }

            return controller.StartAction(GetGlobalActionId((byte)Action.Turn), Quavetro.Game.Actors.ActorAnimator.AnimationId.turn);
        }
        
        private bool TurnBackAction()
        {
            var controller = Controller;
            if (controller == null) {
                return false;
            }

            return controller.StartAction(GetGlobalActionId((byte)Action.TurnBack), Quavetro.Game.Actors.ActorAnimator.AnimationId.turnBack);
        }

        #endregion
    }
}
