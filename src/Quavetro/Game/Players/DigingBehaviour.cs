/*
 * Lets the player controller dig. One command and one action are registered, and the action plays
 * a pickaxe floor-blow animation toward the current target. Each "hit" animation event strikes the
 * target's HpOwner entity. Dig queues the command, GenerateAction turns it into the dig action
 * only while a target exists, and after a dig finishes GeneratePassiveAction falls back to the
 * simple idle action.
 */
namespace Quavetro.Game.Players
{
    using Quavetro.Game.Actors;
    using Engine.Components.Extenstions;
    using Quavetro.Game.Rpgs;
    using System;
    using UnityEngine;

    public class DigingBehaviour : ControllerBehaviour
    {
        public override void Initialize()
        {
            PlayerController controller = base.Controller;
            if (controller != null)
            {
                // Binding the command to the action id lets a queued Dig command resolve to
                // DigAction.
                controller.AddAction(base.GetGlobalActionId((byte)Action.Dig), new PlayerController.Action(this.DigAction));
                controller.AddCommand(base.GetGlobalCommandId((byte)Command.Dig), base.GetGlobalActionId((byte)Action.Dig));
            }
        }

        /// <summary>
        /// Turns toward the target before starting so the blow faces it, then returns whatever
        /// StartAction reports.
        /// </summary>
        private bool DigAction()
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            controller.LookAtTarget();
            return controller.StartAction(base.GetGlobalActionId((byte)Action.Dig), ActorAnimator.AnimationId.pickAxeBlowFloor);
        }

        /// <summary>
        /// No action of this behaviour reports itself as stoppable.
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            return false;
        }

        /// <summary>
        /// The result reflects only the controller and pause checks, not the outcome of SetCommand.
        /// theCommandComplete is passed on to SetCommand unchanged.
        /// </summary>
        public bool Dig(System.Action theCommandComplete = null)
        {
            PlayerController controller = base.Controller;
            if ((controller == null) || controller.Player.IsPause)
            {
                return false;
            }
            if (!controller.SetCommand(base.GetGlobalCommandId((byte)Command.Dig), theCommandComplete))
            {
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
        /// 0xff is the out value on every failure path. A missing target blocks the dig even while
        /// the Dig command is set.
        /// </summary>
        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = 0xff;
            PlayerController controller = base.Controller;
            if ((controller == null) || (controller.Target == null))
            {
                return false;
            }
            byte num = 0;
            if (!base.GetLocalCommandId(controller.CommandId, out num))
            {
                return false;
            }
            // Local command 0 is Command.Dig, the only command this behaviour owns.
            if (num == 0)
            {
                theActionId = base.GetGlobalActionId((byte)Action.Dig);
                return true;
            }
            return false;
        }
   
        public override bool GeneratePassiveAction(out byte theActionId)
        {
            PlayerController controller = base.Controller;
            // Any previous action other than dig defers to the base choice. Right after a dig, the
            // controller is sent to BaseBehaviour's simple idle action.
            if ((controller == null) || (controller.PrevActionId != base.GetGlobalActionId((byte)Action.Dig)))
            {
                return base.GeneratePassiveAction(out theActionId);
            }
            theActionId = controller.GetBehaviour<BaseBehaviour>().SimpleIdleActionId;
            return true;
        }

        public override void OnAnimationEvent(ActorAnimator theAnimator, string theEvent)
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return;
            }
            // Damage is applied on the animation's "hit" event, not when the action starts. It is
            // applied only if an HpOwner found in the target's hierarchy is a valid target.
            if (theEvent == "hit")
            {
                HpOwner componentInHeirarchy = GameObjectEx.GetComponentInHeirarchy<HpOwner>(controller.Target);
                if ((componentInHeirarchy != null) && componentInHeirarchy.ValidTarget)
                {
                    controller.Player.Hit(componentInHeirarchy.Entity);
                }
            }
        }
    

        /// <summary>
        /// Count equals the value GetActionCount returns, just as Command.Count matches
        /// GetCommandCount.
        /// </summary>
        public enum Action : byte
        {
            Dig = 0,
            Count = 1
        }

        public enum Command : byte
        {
            Dig = 0,
            Count = 1
        }
    }
}
