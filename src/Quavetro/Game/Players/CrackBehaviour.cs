/*
 * Lets the player break an obstacle with a pickaxe. Crack sets the crack command. While that
 * command is current, GenerateAction steps back first when the target is too close horizontally;
 * otherwise it picks the crack action, which faces the target and plays the floor-blow animation.
 * The "hit" animation event applies the hit to the entity of the target's HpOwner. Once the crack
 * action is the previous action, the passive choice is the fighting idle.
 */
using UnityEngine;
using System;

using Engine.Components.Extenstions;
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Players
{
    public class CrackBehaviour : ControllerBehaviour
    {
        public enum Action : byte
        {
            Crack = 0,
            /// <summary>
            /// Count sits one past the last member, so it equals the number of ids in the range;
            /// the Command enum follows the same pattern.
            /// </summary>
            Count
        }

        public enum Command : byte
        {
            Crack = 0,
            Count
        }

        public CrackBehaviour()
        {
        }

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
            PlayerController controller = Controller;
            if (controller != null)
            {
                controller.AddAction(GetGlobalActionId((byte)Action.Crack),
                    new PlayerController.Action(CrackAction));
                controller.AddCommand(GetGlobalCommandId((byte)Command.Crack),
                    GetGlobalActionId((byte)Action.Crack));
            }
        }

        public override bool CanStopAction(byte theLocalActionId)
        {
            // A crack cannot be stopped once it has started.
            return false;
        }

        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = Byte.MaxValue;

            PlayerController controller = Controller;
            if (controller == null || controller.Target == null)
            {
                return false;
            }

            byte id;
            if (GetLocalCommandId(controller.CommandId, out id))
            {
                switch ((Command)id)
                {
                    case Command.Crack:
                        // Keeps a margin from the target. With TargetContactRange 2 the limit is
                        // 1.6, so a target 1.0 away horizontally leads to a step back and one 1.8
                        // away leads to the crack.
                        if (Mathf.Abs(controller.Target.transform.position.x - controller.Position.x) <
                            controller.TargetContactRange * 0.8f)
                        {
                            theActionId = controller.GetBehaviour<MoveBehaviour>().StepBackActionId;
                            return true;
                        }

                        theActionId = GetGlobalActionId((byte)Action.Crack);
                        return true;

                    default:
                        break;
                }
            }

            return false;
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            PlayerController controller = Controller;
            if (controller == null)
            {
                return base.GeneratePassiveAction(out theActionId);
            }

            // Right after a crack the player returns to the fighting idle, and other behaviours'
            // passive actions are not asked.
            if (controller.PrevActionId == GetGlobalActionId((byte)Action.Crack))
            {
                theActionId = controller.GetBehaviour<BaseBehaviour>().FightingIdleActionId;
                return true;
            }

            return base.GeneratePassiveAction(out theActionId);
        }

        public override void OnAnimationEvent(ActorAnimator animator, string eventName)
        {
            if (Controller == null)
            {
                throw new ArgumentNullException("Controller");
            }

            // Only the "hit" event deals damage; the HpOwner is found with GetComponentInHeirarchy
            // and must still be a valid target.
            if (eventName == "hit")
            {
                HpOwner target = Controller.Target.GetComponentInHeirarchy<HpOwner>();
                if (target != null && target.ValidTarget)
                {
                    Controller.Player.Hit(target.Entity);
                }
            }
        }

        public bool Crack(System.Action theCommandComplete = null)
        {/// <summary>
/// 砸开障碍物指令
/// </summary>
            PlayerController controller = Controller;
            // Returns true whenever there is a controller and the player isn't paused; the result
            // of SetCommand does not change it.
            if (controller == null || controller.Player.IsPause)
            {
                return false;
            }

            if (controller.SetCommand(GetGlobalCommandId((byte)Command.Crack),
                theCommandComplete))
            {
            }

            return true;
        }

        private bool CrackAction()
        {/// <summary>
/// 砸开障碍物动作
/// </summary>
            PlayerController controller = Controller;
            if (controller == null)
            {
                return false;
            }

            // 转向目标
            controller.LookAtTarget();

            ActorAnimator.AnimationId id = ActorAnimator.AnimationId.pickAxeBlowFloor;
            return controller.StartAction(GetGlobalActionId((byte)Action.Crack), id);
        }
    }
}
