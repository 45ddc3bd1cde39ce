/*
 * Drives a three-stage prayer: sitting down, a looping pray idle, and standing up. Pray sets the
 * single BowDown command, and GenerateAction answers it with Bowdown while the player is not
 * Prayed and with Bow once it is. When Bowdown completes, the controller enters the Prayed fixed
 * state with the Standup action id handed over. Completing Standup resets that state. While
 * Prayed, GeneratePassiveAction keeps the Bow loop playing.
 */
using Quavetro.Game.Actors;
using System;
using UnityEngine;

namespace Quavetro.Game.Players
{
    /// <summary>
    /// 기도 동작을 정의하는 클래스입니다.
    /// </summary>
    public class PrayedBehaviour : ControllerBehaviour
    {
        public PrayedBehaviour()
        {
        }
        #region public properties
        /// <summary>
        /// Global id of the stand-up action that ends the prayer.
        /// </summary>
        public byte StandUpActionId
        {
            get { return GetGlobalActionId((byte)Action.Standup); }
        }
        #endregion
        #region ControllerBehaviour implementations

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
            var aPlayer = Controller;
            if (aPlayer)
            {
                aPlayer.AddAction(GetGlobalActionId((byte)(Action.Bowdown)), BowdownAction);
                aPlayer.AddAction(GetGlobalActionId((byte)(Action.Bow)), BowAction);
                aPlayer.AddAction(GetGlobalActionId((byte)(Action.Standup)), StandupAction);

                // Only Bowdown has a command. Bow and Standup are reached through GenerateAction,
                // GeneratePassiveAction or the id given to SetFixedState.
                aPlayer.AddCommand(GetGlobalCommandId((byte)(Command.BowDown)), GetGlobalActionId((byte)(Action.Bowdown)));
            }
        }

        /// <summary>
        /// Sitting down and standing up play to the end; only the Bow loop may be interrupted.
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            switch ((Action)theLocalActionId)
            {
                case Action.Bowdown:
                case Action.Standup:
                    return false;
            }

            return true;
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return;

            switch ((Action)theLocalActionId)
            {
                case Action.Bowdown:
					aPlayer.SetFixedState(PlayerController.State.Prayed, GetGlobalActionId((byte)(Action.Standup)));
                    break;
                case Action.Standup:
					aPlayer.ResetFixedState(PlayerController.State.Prayed);
                    break;
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            var aPlayer = Controller;

            byte aLocalCommandId;
            if (aPlayer && GetLocalCommandId(aPlayer.CommandId, out aLocalCommandId))
            {
                switch ((Command)aLocalCommandId)
                {
                    case Command.BowDown:
                        {
                            // A fixed state other than Prayed is cleared first. The Prayed state
                            // itself is not reset here, so repeating the command keeps bowing.
                            if (aPlayer.IsFixedStateWithRemoveAction && !aPlayer.Prayed)
                            {
                                theActionId = aPlayer.ResetFixedStateActionId;
                                return true;
                            }

                            // When already Prayed, the command keeps the Bow loop running instead
                            // of sitting again.
                            if (aPlayer.Prayed)
                            {
                                theActionId = GetGlobalActionId((byte)Action.Bow);
                            }
                            else
                            {
                                theActionId = GetGlobalActionId((byte)Action.Bowdown);
                                return true;
                            }

                            return true;
                        }
                }
            }

            return base.GenerateAction(out theActionId);
        }

        /// <summary>
        /// Keeps the Bow loop as the idle action for as long as Prayed holds, even without a
        /// command.
        /// </summary>
        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var aPlayer = Controller;

            if (aPlayer && aPlayer.Prayed)
            {
                theActionId = GetGlobalActionId((byte)(Action.Bow));
                return true;
            }

            return base.GeneratePassiveAction(out theActionId);
        }

        #endregion
        #region public methods
        /// <summary>
        /// Fails only for a missing controller or a paused player. Past that check it returns true
        /// whether or not SetCommand accepted BowDown. theCommandComplete is forwarded to
        /// SetCommand.
        /// </summary>
        public bool Pray(System.Action theCommandComplete = null)
        {
            var aPlayer = Controller;

            if (!aPlayer || aPlayer.Player.IsPause)
                return false;

            if (aPlayer.SetCommand(GetGlobalCommandId((byte)(Command.BowDown)), theCommandComplete))
            {
            }

            return true;
        }
        #endregion

        #region Action methods

        /// <summary>
        /// Each action method starts its own global id with one pray animation: praySit, prayIdle
        /// or prayStand.
        /// </summary>
        private bool BowdownAction()
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return false;

            return aPlayer.StartAction(GetGlobalActionId((byte)Action.Bowdown), ActorAnimator.AnimationId.praySit);
        }

        private bool BowAction()
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return false;

            return aPlayer.StartAction(GetGlobalActionId((byte)Action.Bow), ActorAnimator.AnimationId.prayIdle);
        }

        private bool StandupAction()
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return false;

            return aPlayer.StartAction(GetGlobalActionId((byte)Action.Standup), ActorAnimator.AnimationId.prayStand);
        }

        /// <summary>
        /// Bowdown 0, Bow 1, Standup 2; Count 3 is what GetActionCount reports.
        /// </summary>
        public enum Action : byte
        {
            Bowdown,

            Bow,
            Standup,
            
            Count,
        };

        public enum Command : byte
        {
            BowDown,

            Count,
        };

        #endregion
    }
}
