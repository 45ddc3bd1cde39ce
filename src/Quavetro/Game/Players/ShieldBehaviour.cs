/*
 * ShieldBehaviour adds a three-stage shield to the player controller: ShieldUp raises it, Shield
 * holds it and ShieldDown lowers it, and the single Defence command maps to the hold action.
 * Initialize registers these handlers with the controller. Each frame, GenerateCommand turns the
 * shield button into Defence, GenerateAction picks the stage from the controller's ShieldActivated
 * flag, and GeneratePassiveAction lowers the shield once Defence is no longer the current command.
 * OnActionComplete fixes the controller's Shield state after raising and clears it after lowering,
 * and the hold and lower handlers report the shield state to the multiplayer module.
 */
using Quavetro.Game.Base;

namespace Quavetro.Game.Players
{
	/// <summary>
	/// Represent data for protection/shield behaviour.
	/// </summary>
	public class ShieldBehaviour : ControllerBehaviour
	{
		/// <summary>
		/// Supported actions.
		/// </summary>
		public enum Action : byte { ShieldUp = 0, Shield, ShieldDown, Count }

		/// <summary>
		/// Supported commands.
		/// </summary>
		public enum Command : byte { Defence = 0, Count }

        #region ControllerBehaviour implementation

        /// <summary>
        /// Count is the last entry of each enum, so these return the number of commands and actions
        /// this behaviour defines.
        /// </summary>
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
                // Defence maps to the Shield hold action rather than to ShieldUp; GenerateAction
                // picks ShieldUp instead while the shield is not yet activated.
                controller.AddAction(GetGlobalActionId((byte)Action.ShieldUp), ShieldUpAction);
                controller.AddAction(GetGlobalActionId((byte)Action.Shield), ShieldAction);
                controller.AddAction(GetGlobalActionId((byte)Action.ShieldDown), ShieldDownAction);
                controller.AddCommand(GetGlobalCommandId((byte)Command.Defence), GetGlobalActionId((byte)Action.Shield));
            }
        }

        public override bool GenerateCommand(out byte theCommandId)
        {
            var controller = Controller;
            var player = controller != null ? controller.Player : null;
            
            if (controller == null || player == null) {
                return base.GenerateCommand(out theCommandId);
            }

            // While the button is held, ProvideShield is called every frame, and Defence is issued
            // only if the controller already has the shield activated and the player can use a
            // shield.
            if (Kernel.InputModule.GetButton(ButtonSlot.Shield)) {

                controller.Behaviour.ProvideShield(); // refresh shield

                if (controller.ShieldActivated && player.IsShieldAvailable()) {
                    theCommandId = GetGlobalCommandId((byte)Command.Defence);
                    return true; // always true
                }
            }

            // On the frame the button goes down, Defence is issued whenever a shield is available,
            // even before ShieldActivated is set; otherwise the PlayerMustUseShield message is
            // shown and the base decides.
            if (Kernel.InputModule.GetButtonDown(ButtonSlot.Shield)) {
                
                var isActivating = controller.Behaviour.ProvideShield();

                if(player.IsShieldAvailable()) {
                    theCommandId = GetGlobalCommandId((byte)Command.Defence);
                    return true; // always true
                }
                else {
                    var playerController = Controller != null ? Controller.Behaviour : null;
                    if (playerController != null) {
                        playerController.FlyMsgTextId(Kernel.Config.GameLog.PlayerMustUseShield.MessageId, null);
                    }
                }
            }
            
            return base.GenerateCommand(out theCommandId);
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            theActionId = (byte)Player.ActionId.None;
            
            var controller = Controller;
            if (controller == null) {
                return false;
            }

            theActionId = (byte)Player.ActionId.None;
            
            // Once the shield is up and the current command is anything other than Defence,
            // ShieldDown is proposed as a passive action to lower it.
            if (controller.ShieldActivated && controller.CommandId != GetGlobalCommandId((byte)Command.Defence)) {
                theActionId = GetGlobalActionId((byte)Action.ShieldDown);
                return true;
            }
            
            return false;
        }

        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = (byte)Player.ActionId.None;

            var controller = Controller;
            if (controller == null) {
                return false;
            }

            byte localCommandId;
            // Commands that belong to other behaviours are not handled here.
            if (!GetLocalCommandId(controller.CommandId, out localCommandId)) {
                return false;
            }
            
            var command = (Command)localCommandId;
            switch (command) {
                case Command.Defence:
                    // If another fixed state with a removal action is active, that removal action
                    // runs first (the sitting and turn behaviours register Standup and TurnBack
                    // this way). Otherwise an active shield keeps looping Shield, and an inactive
                    // one starts ShieldUp.
                    if (!controller.ShieldActivated && controller.IsFixedStateWithRemoveAction) {
                        theActionId = controller.ResetFixedStateActionId;
                    }
                    else if (controller.ShieldActivated) {
                        theActionId = GetGlobalActionId((byte)Action.Shield);
                    }
                    else {
                        theActionId = GetGlobalActionId((byte)Action.ShieldUp);
                    }
                    return true;
            }
            
            return true;
        }

        public override bool CanStopAction(byte theLocalActionId)
        {
            // The raise and lower animations cannot be interrupted; the hold can be stopped at any
            // time.
            switch ((Action) theLocalActionId) {
                case Action.ShieldUp:
                case Action.ShieldDown:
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

            switch ((Action) theLocalActionId) {
                case Action.ShieldUp:
                    // After raising, the Shield state is fixed with ShieldDown as its removal
                    // action; completing ShieldDown clears it again.
                    controller.SetFixedState(PlayerController.State.Shield, GetGlobalActionId((byte)Action.ShieldDown));
                    break;
                case Action.ShieldDown:
                    controller.ResetFixedState(PlayerController.State.Shield);
                    break;
            }
        }

        #endregion

        #region Action handlers
        
        private bool ShieldUpAction()
        {
            var controller = Controller;
            if (controller == null) {
                return false;
            }

            return controller.StartAction(GetGlobalActionId((byte)Action.ShieldUp), Quavetro.Game.Actors.ActorAnimator.AnimationId.defendBegin);
        }
        
        private bool ShieldAction()
        {
            var controller = Controller;
            if (controller == null) {
                return false;
            }

            // Every start of the hold action reports an active shield in multiplayer;
            // ShieldDownAction reports it off.
            if(Kernel.GameSession.IsMultiplayer) {
                Kernel.Multiplayers.ActivateShield(true);
            }

            return controller.StartAction(GetGlobalActionId((byte)Action.Shield), Quavetro.Game.Actors.ActorAnimator.AnimationId.defend);
        }
        
        private bool ShieldDownAction()
        {
            var controller = Controller;
            if (controller == null) {
                return false;
            }

            if (Kernel.GameSession.IsMultiplayer) {
                Kernel.Multiplayers.ActivateShield(false);
            }
            
            return controller.StartAction(GetGlobalActionId((byte)Action.ShieldDown), Quavetro.Game.Actors.ActorAnimator.AnimationId.defendEnd);
        }

        #endregion

        public bool ProvideShield()
        {
            var controller = Controller;
            // False when there is no controller or no PlayerBehaviour; otherwise this is the
            // PlayerBehaviour's own result.
            return controller != null && controller.Behaviour != null && controller.Behaviour.ProvideShield();
        }
    }
}
