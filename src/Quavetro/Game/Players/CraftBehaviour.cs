/*
 * Runs a timed crafting session for the player. Craft and SimpleCraft set a command; if the
 * controller accepts it, they store the duration and the cancel callback and clear the completion
 * flag. GenerateAction then turns first when a TurnBehaviour exists and plays the craft action for
 * the stored duration. Under Craft only, it turns back once the action has completed. Completion
 * sets the flag, and if the craft action stops before the flag is set, the cancel callback runs.
 */
using UnityEngine;
using System;

using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Players
{
    public class CraftBehaviour : ControllerBehaviour
    {
        public enum Action : byte
        {
            Craft = 0,
            Count
        }

        public enum Command : byte
        {
            Craft = 0,
            /// <summary>
            /// SimpleCraft uses the same craft action but never turns back afterwards.
            /// </summary>
            SimpleCraft,
            Count
        }

        public CraftBehaviour()
        {
        }

        public bool IsCrafting
        {
            get
            {
                PlayerController controller = Controller;
                if (controller == null)
                {
                    return false;
                }

                // True only for the full Craft command; SimpleCraft does not count as crafting
                // here.
                return controller.CommandId == GetGlobalCommandId((byte)Command.Craft);
            }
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
                controller.AddAction(GetGlobalActionId((byte)Action.Craft),
                    new PlayerController.Action(CraftAction));

                TurnBehaviour behaviour = mParent.GetBehaviour<TurnBehaviour>();
                if (behaviour != null)
                {
                    // With a TurnBehaviour, the Craft command is registered with the turn-back id;
                    // otherwise Byte.MaxValue marks that no turn back follows.
                    mTurnBackActionId = behaviour.TurnBackActionId;
                    controller.AddCommand(GetGlobalCommandId((byte)Command.Craft),
                        mTurnBackActionId);
                }
                else
                {
                    mTurnBackActionId = Byte.MaxValue;
                    controller.AddCommand(GetGlobalCommandId((byte)Command.Craft),
                        GetGlobalActionId((byte)Action.Craft));
                }

                // SimpleCraft is always registered with the craft action directly, whether or not
                // a TurnBehaviour exists.
                controller.AddCommand(GetGlobalCommandId((byte)Command.SimpleCraft),
                        GetGlobalActionId((byte)Action.Craft));
            }
        }

        /// <summary>
        /// 可以停止动作
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            // Crafting may be stopped; OnActionStop then decides whether the stop counts as a
            // cancel.
            return true;
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            PlayerController controller = Controller;
            if (controller == null)
            {
                return;
            }

            Action action = (Action)theLocalActionId;
            switch (action)
            {
                case Action.Craft:
                    // Marks success, so that OnActionStop for this action skips the cancel
                    // callback.
                    mCraftCompleted = true;
                    break;
            }
        }

        public override void OnActionStop(byte theLocalActionId)
        {
            PlayerController controller = Controller;
            if (controller == null)
            {
                return;
            }

            Action action = (Action)theLocalActionId;
            switch (action)
            {
                case Action.Craft:
                    // Cancel runs only for a craft that stops before completing; the callback
                    // stays stored until the next accepted Craft or SimpleCraft replaces it.
                    if (mCraftCompleted == false && mCraftCancelEvent != null)
                    {
                        mCraftCancelEvent();
                    }
                    break;
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            PlayerController controller = Controller;

            byte id;
            if (controller != null && GetLocalCommandId(controller.CommandId, out id))
            {
                switch ((CraftBehaviour.Command)id)
                {
                    case CraftBehaviour.Command.Craft:
                        // Example under Craft with a TurnBehaviour: before turning, the turn
                        // action is chosen; once turned, the craft action; after completion, the
                        // turn-back id, or false when that id is Byte.MaxValue.
                        if (controller.Turned == true || mParent.GetBehaviour<TurnBehaviour>() == null)
                        {
                            if (mCraftCompleted == true)
                            {
                                theActionId = mTurnBackActionId;
                                return theActionId != Byte.MaxValue;
                            }

                            theActionId = GetGlobalActionId((byte)Action.Craft);
                            return true;
                        }
                        else
                        {
                            theActionId = mParent.GetBehaviour<TurnBehaviour>().TurnActionId;
                            return true;
                        }

                    case CraftBehaviour.Command.SimpleCraft:
                        // Same turn-first logic, but the completion flag is not checked, so the
                        // craft action is chosen again for as long as this command stays current.
                        if (controller.Turned == true || mParent.GetBehaviour<TurnBehaviour>() == null)
                        {
                            theActionId = GetGlobalActionId((byte)Action.Craft);
                            return true;
                        }
                        else
                        {
                            theActionId = mParent.GetBehaviour<TurnBehaviour>().TurnActionId;
                            return true;
                        }

                    default:
                        break;
                }
            }

            return base.GenerateAction(out theActionId);
        }

        public bool Craft(float theDuration, System.Action theCraftComplete = null,
            System.Action theCraftCancel = null)
        {/// <summary>
/// 制作指令
/// </summary>
            PlayerController controller = Controller;
            if (controller == null || controller.Player.IsPause)
            {
                return false;
            }

            // State is overwritten only when SetCommand accepts the command, so a refused request
            // leaves the running craft's duration and callbacks as they were.
            if (controller.SetCommand(GetGlobalCommandId((byte)Command.Craft),
                theCraftComplete))
            {
                mCraftDuration = theDuration;
                mCraftCompleted = false;
                mCraftCancelEvent = theCraftCancel;
                return true;
            }

            return false;
        }

        public bool SimpleCraft(float theDuration, System.Action theCraftComplete = null,
            System.Action theCraftCancel = null)
        {/// <summary>
/// 简单制作指令
/// </summary>
            PlayerController controller = Controller;
            if (controller == null || controller.Player.IsPause)
            {
                return false;
            }

            if (controller.SetCommand(GetGlobalCommandId((byte)Command.SimpleCraft),
                theCraftComplete))
            {
                mCraftDuration = theDuration;
                mCraftCompleted = false;
                mCraftCancelEvent = theCraftCancel;
                return true;
            }

            return false;
        }

        private bool CraftAction()
        {/// <summary>
/// 玩家制作动作
/// </summary>
            PlayerController controller = Controller;
            if (controller == null)
            {
                return false;
            }

            // Plays the collect animation for mCraftDuration, the value stored by the last
            // accepted Craft or SimpleCraft call.
            ActorAnimator.AnimationId id = ActorAnimator.AnimationId.collect;
            return controller.StartAction(GetGlobalActionId((byte)Action.Craft),
                id, mCraftDuration);
        }

        /// <summary>
        /// State shared between the command methods and the action callbacks; it is reset only by
        /// an accepted Craft or SimpleCraft.
        /// </summary>
        protected bool mCraftCompleted;
        protected float mCraftDuration;
        protected System.Action mCraftCancelEvent;
        /// <summary>
        /// Turn-back id taken in Initialize, or Byte.MaxValue when the stack has no TurnBehaviour.
        /// </summary>
        protected byte mTurnBackActionId;
    }
}
