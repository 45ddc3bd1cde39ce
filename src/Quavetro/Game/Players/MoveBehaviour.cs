/*
 * Turns left and right input into step and run commands. It also supplies target-relative moves
 * (StepBack, ComeUp, Catch) that other behaviours request by action id. GenerateCommand reads the
 * move buttons or a captured mouse drag, choosing a run only when the previous action already
 * moved the same way. GenerateAction maps each command to its action and clears the target. Each
 * action method computes a destination x and hands it to the controller's MoveTo with an animation
 * from GetMoveAnimation. OnAnimationStart and OnAnimationComplete share mStartAnimationX to stop a
 * run that no longer makes progress.
 */
using UnityEngine;
using Engine.Input;
using Quavetro.Game.Actors;
using Quavetro.Game.Entities;

namespace Quavetro.Game.Players
{
    /// <summary>
    /// 이동 동작을 정의하는 클래스입니다.
    /// </summary>
    public class MoveBehaviour : ControllerBehaviour
    {
        /// <summary>
        /// Local action ids 0 to 6. The first four match the Command values one to one, while
        /// StepBack, ComeUp and Catch have no command and are reached through their id properties.
        /// </summary>
        public enum Action : byte
        {
            StepLeft,
            StepRight,
            RunLeft,
            RunRight,
            StepBack,
            ComeUp,
            Catch,

            Count,
        };

        /// <summary>
        /// Locomotion commands only; command n is bound to action n in Initialize.
        /// </summary>
        public enum Command : byte
        {
            StepLeft,
            StepRight,
            RunLeft,
            RunRight,

            Count,
        };

        /// <summary>
        /// Set by a Movement button press that starts over empty scene space and not over UI while
        /// CarrierManager is inactive. While set, holding the button steers toward the mouse, and
        /// it clears on release.
        /// </summary>
        private bool mCaptureMouse;
        /// <summary>
        /// Player x when a move animation starts, compared on completion to detect a stalled run.
        /// </summary>
        protected float mStartAnimationX;

        /// <summary>
        /// Global ids that other behaviours return from their GenerateAction to request these
        /// movements.
        /// </summary>
        public byte ComeUpActionId
        {
            get { return GetGlobalActionId((byte)Action.ComeUp); }
        }
        
        public byte CatchActionId
        {
            get { return GetGlobalActionId((byte)Action.Catch); }
        }
        
        public byte StepBackActionId
        {
            get { return GetGlobalActionId((byte)Action.StepBack); }
        }

        /// <summary>
        /// False when the controller, its behaviour or the actor is missing; otherwise the actor's
        /// own flag.
        /// </summary>
        public bool CanUseStamina
        {
            get
            {
                if (!Controller || !Controller.Behaviour || Controller.Behaviour.Actor == null)
                    return false;

                return Controller.Behaviour.Actor.CanUseStamina;
            }
        }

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
                aPlayer.AddAction(GetGlobalActionId((byte)Action.StepLeft), StepLeftAction);
                aPlayer.AddAction(GetGlobalActionId((byte)Action.StepRight), StepRightAction);
                aPlayer.AddAction(GetGlobalActionId((byte)Action.RunLeft), RunLeftAction);
                aPlayer.AddAction(GetGlobalActionId((byte)Action.RunRight), RunRightAction);
                aPlayer.AddAction(GetGlobalActionId((byte)Action.StepBack), StepBackAction);
                aPlayer.AddAction(GetGlobalActionId((byte)Action.ComeUp), ComeUpAction);
                aPlayer.AddAction(GetGlobalActionId((byte)Action.Catch), CatchAction);
                
                aPlayer.AddCommand(GetGlobalCommandId((byte)Command.StepLeft), GetGlobalActionId((byte)Action.StepLeft));
                aPlayer.AddCommand(GetGlobalCommandId((byte)Command.StepRight), GetGlobalActionId((byte)Action.StepRight));
                aPlayer.AddCommand(GetGlobalCommandId((byte)Command.RunLeft), GetGlobalActionId((byte)Action.RunLeft));
                aPlayer.AddCommand(GetGlobalCommandId((byte)Command.RunRight), GetGlobalActionId((byte)Action.RunRight));
            }
        }

        /// <summary>
        /// StepBack runs to completion; every other movement can be interrupted.
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            switch ((Action)theLocalActionId)
            {
                case Action.StepBack:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Priority is the left key, then the right key, then the mouse; a returned key command
        /// skips the mouse handling entirely.
        /// </summary>
        public override bool GenerateCommand(out byte theCommandId)
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return base.GenerateCommand(out theCommandId);

            IInputModule aInputModule = aPlayer.InputModule;
            SceneCamera aSceneCamera = aPlayer.SceneCamera;

            if (aInputModule == null)
                return base.GenerateCommand(out theCommandId);

            if (aInputModule.GetButton((byte)ActionParam.MoveLeft))
            {
                // A run only follows a left step or run that is still under way or has just ended,
                // so the first press steps and holding it turns into running.
                if (CanRunLeft())
                    theCommandId = GetGlobalCommandId((byte)Command.RunLeft);
                else
                    theCommandId = GetGlobalCommandId((byte)Command.StepLeft);

                return true;
            }
            else if (aInputModule.GetButton((byte)ActionParam.MoveRight))
            {
                if (CanRunRight())
                    theCommandId = GetGlobalCommandId((byte)Command.RunRight);
                else
                    theCommandId = GetGlobalCommandId((byte)Command.StepRight);

                return true;
            }
            else if (aPlayer.CarrierManager.Inactive && aInputModule.GetButtonDown((byte)(ActionParam.Movement)))
            {
                mCaptureMouse = aSceneCamera != null && aSceneCamera.IsOverEmpty && !aSceneCamera.IsPointerOverUiObject();
            }

            if (mCaptureMouse && aSceneCamera != null && aInputModule.GetButton((byte)(ActionParam.Movement)))
            {
                // Reads the mouse straight from UnityEngine.Input rather than the input module and
                // converts it to world space.
                Vector3 aMousePosition = aSceneCamera.GetComponent<Camera>().ScreenToWorldPoint(UnityEngine.Input.mousePosition);
                float aSubRange = Mathf.Abs(aPlayer.transform.position.x - aMousePosition.x);
                // Dead zone of 0.5 world units. With the player at x 3.0, a mouse at 2.7 issues no
                // command, while a mouse at 1.2 is 1.8 away and gives a left move.
                if (aSubRange > 0.5f)
                {
                    if (aPlayer.transform.position.x > aMousePosition.x)
                    {
                        if (CanRunLeft())
                            theCommandId = GetGlobalCommandId((byte)Command.RunLeft);
                        else
                            theCommandId = GetGlobalCommandId((byte)Command.StepLeft);
                    }
                    else
                    {
                        if (CanRunRight())
                            theCommandId = GetGlobalCommandId((byte)Command.RunRight);
                        else
                            theCommandId = GetGlobalCommandId((byte)Command.StepRight);
                    }

                    return true;
                }
            }

            // Only reached when the drag produced no command, which includes the frame the button
            // is released.
            if (mCaptureMouse && aInputModule.GetButtonUp((byte)(ActionParam.Movement)))
            {
                mCaptureMouse = false;
            }

            // byte.MaxValue means no command.
            theCommandId = byte.MaxValue;
            return false;
        }

        /// <summary>
        /// While a removable fixed state is active, each locomotion command yields the controller's
        /// reset action, so the player leaves that state before moving. Otherwise it yields the
        /// matching movement action and clears Target, dropping any interaction target.
        /// </summary>
        public override bool GenerateAction(out byte theActionId)
        {
            var aPlayer = Controller;

            byte aLocalCommandId;
            if (aPlayer && GetLocalCommandId(aPlayer.CommandId, out aLocalCommandId))
            {
                switch ((Command)aLocalCommandId)
                {
                    case Command.StepLeft:
                        {
                            if (aPlayer.IsFixedStateWithRemoveAction)
                            {
                                theActionId = aPlayer.ResetFixedStateActionId;
                                return true;
                            }

                            theActionId = GetGlobalActionId((byte)Action.StepLeft);
                            aPlayer.Target = null;
                            return true;
                        }
                    case Command.StepRight:
                        {
                            if (aPlayer.IsFixedStateWithRemoveAction)
                            {
                                theActionId = aPlayer.ResetFixedStateActionId;
                                return true;
                            }

                            theActionId = GetGlobalActionId((byte)Action.StepRight);
                            aPlayer.Target = null;
                            return true;
                        }
                    case Command.RunLeft:
                        {
                            if (aPlayer.IsFixedStateWithRemoveAction)
                            {
                                theActionId = aPlayer.ResetFixedStateActionId;
                                return true;
                            }

                            theActionId = GetGlobalActionId((byte)Action.RunLeft);
                            aPlayer.Target = null;
                            return true;
                        }
                    case Command.RunRight:
                        {
                            if (aPlayer.IsFixedStateWithRemoveAction)
                            {
                                theActionId = aPlayer.ResetFixedStateActionId;
                                return true;
                            }

                            theActionId = GetGlobalActionId((byte)Action.RunRight);
                            aPlayer.Target = null;
                            return true;
                        }
                }
            }

            // With no matching command this reports no action without consulting the base
            // implementation.
            theActionId = byte.MaxValue;
            return false;
        }

        #endregion
        #region AnimationEventHandler implementations

        public override void OnAnimationStart(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            var aPlayer = Controller;

            if (!aPlayer || !theAnimator.IsMoveAnimation(theAnimationId))
                return;

            // Recorded for every move animation, including walks and steps.
            mStartAnimationX = aPlayer.Position.x;
        }

        /// <summary>
        /// Acts only on move animations while the mover is running. A locomotion action is stopped
        /// at the end of each animation cycle. Any move animation that advanced less than 0.1 also
        /// ends the command: a start of 5.00 and an end of 5.04 gives 0.04. The start x is then
        /// reset for the next cycle.
        /// </summary>
        public override void OnAnimationComplete(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            var aPlayer = Controller;

            if (!aPlayer || !theAnimator.IsMoveAnimation(theAnimationId))
                return;

            ActorMover aMover = aPlayer.Mover;
            if (!aMover || !aMover.IsRun)
                return;
            
            byte aLocalActionId;
            if (GetLocalActionId(aPlayer.ActionId, out aLocalActionId))
            {
                switch ((Action)aLocalActionId)
                {
                    case Action.StepLeft:
                    case Action.StepRight:
                    case Action.RunLeft:
                    case Action.RunRight:
                        {
                            aMover.Stop();
                        }
                        break;
                }
            }

            if (Mathf.Abs(aPlayer.Position.x - mStartAnimationX) < 1e-1f)
            {
                aMover.Stop();
                aPlayer.StopCommand();
            }

            mStartAnimationX = aPlayer.Position.x;
        }

        #endregion
        #region public methods

        /// <summary>
        /// 행동 ID로 이동 애니메이션을 반환합니다.
        /// </summary>
        /// <param name="theActionId">(in)행동 ID</param>
        /// <returns>애니메이션 ID</returns>
        public ActorAnimator.AnimationId GetMoveAnimation(MoveBehaviour.Action theActionId)
        {
            // Run-style actions pass Run and steps pass Walk through the controller's
            // ProcessMoveAnimation. StepBack uses stepBack unprocessed, and any other value gives
            // none.
            switch (theActionId)
            {
                case global::Quavetro.Game.Players.MoveBehaviour.Action.RunLeft:
                case global::Quavetro.Game.Players.MoveBehaviour.Action.RunRight:
                case global::Quavetro.Game.Players.MoveBehaviour.Action.ComeUp:
                case global::Quavetro.Game.Players.MoveBehaviour.Action.Catch:
                    return Controller.ProcessMoveAnimation(ActorAnimator.AnimationId.Run);
                case global::Quavetro.Game.Players.MoveBehaviour.Action.StepBack:
                    return ActorAnimator.AnimationId.stepBack;
                case global::Quavetro.Game.Players.MoveBehaviour.Action.StepLeft:
                case global::Quavetro.Game.Players.MoveBehaviour.Action.StepRight:
                    return Controller.ProcessMoveAnimation(ActorAnimator.AnimationId.Walk);
            }

            return ActorAnimator.AnimationId.none;
        }

        #endregion
        #region protected methods

        #region Action methods

        protected bool StepLeftAction()
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return false;

            // Destination is 2 units left of the current x; the run actions use 4.
            var aRange = aPlayer.Position.x - 2.0f;
            return aPlayer.MoveTo(GetGlobalActionId((byte)Action.StepLeft), aRange, GetMoveAnimation(Action.StepLeft), true);
        }

        protected bool StepRightAction()
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return false;

            var aRange = aPlayer.Position.x + 2.0f;
            return aPlayer.MoveTo(GetGlobalActionId((byte)Action.StepRight), aRange, GetMoveAnimation(Action.StepRight), true);
        }

        protected bool RunLeftAction()
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return false;

            var aRange = aPlayer.Position.x - 4.0f;
            return aPlayer.MoveTo(GetGlobalActionId((byte)Action.RunLeft), aRange, GetMoveAnimation(Action.RunLeft), true);
        }

        protected bool RunRightAction()
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return false;

            var aRange = aPlayer.Position.x + 4.0f;
            return aPlayer.MoveTo(GetGlobalActionId((byte)Action.RunRight), aRange, GetMoveAnimation(Action.RunRight), true);
        }

        /// <summary>
        /// Moves along the line to the target so the gap becomes exactly TargetContactRange. With
        /// target 10, player 9 and range 1.5, the offset is 0.5 and the player goes to 8.5. From
        /// player 8 the offset is -0.5, and the player also ends at 8.5.
        /// </summary>
        private bool StepBackAction()
        {
            var aPlayer = Controller;
            if (!aPlayer || !aPlayer.Target)
                return false;

            float aRange = aPlayer.Target.transform.position.x;
            float aSubRange = aPlayer.TargetContactRange - Mathf.Abs(aRange - aPlayer.Position.x);

            if (aRange < aPlayer.Position.x)
            {
                aRange = aPlayer.Position.x + aSubRange;
            }
            else
            {
                aRange = aPlayer.Position.x - aSubRange;
            }
            return aPlayer.MoveTo(GetGlobalActionId((byte)Action.StepBack), aRange, GetMoveAnimation(Action.StepBack), false);
        }

        /// <summary>
        /// Approaches to TargetContactRange from the target. Player 2, target 8 and range 1.5 give
        /// an offset of 4.5 and a destination of 6.5. If the player is already inside range, the
        /// offset clamps to 0.001, so the move is a tiny nudge toward the target.
        /// </summary>
        protected bool ComeUpAction()
        {
            var aPlayer = Controller;
            if (!aPlayer || !aPlayer.Target)
                return false;

            var aRange = aPlayer.Target.transform.position.x;
            var aSubRange = Mathf.Abs(aRange - aPlayer.Position.x);
            aSubRange -= aPlayer.TargetContactRange;
            aSubRange = Mathf.Max(aSubRange, 1e-3f);

            if (aRange > aPlayer.Position.x)
            {
                aRange = aPlayer.Position.x + aSubRange;
            }
            else
            {
                aRange = aPlayer.Position.x - aSubRange;
            }
            return aPlayer.MoveTo(GetGlobalActionId((byte)Action.ComeUp), aRange, GetMoveAnimation(Action.ComeUp), true);
        }

        /// <summary>
        /// Stops midway between AttackDistance and TargetContactRange. With player 0, target 10,
        /// AttackDistance 3 and TargetContactRange 1, the offset is 10 minus 2, so the player moves
        /// to 8, two units short.
        /// </summary>
        protected bool CatchAction()
        {
            var aPlayer = Controller;
            if (!aPlayer || !aPlayer.Target || !aPlayer.Target.transform)
                return false;

            var aRange = aPlayer.Target.transform.position.x;
            var aSubRange = Mathf.Abs(aRange - aPlayer.Position.x);

            aSubRange -= (aPlayer.AttackDistance + aPlayer.TargetContactRange) * 0.5f;
            aSubRange = Mathf.Max(aSubRange, 1e-3f);

            if (aRange > aPlayer.Position.x)
            {
                aRange = aPlayer.Position.x + aSubRange;
            }
            else
            {
                aRange = aPlayer.Position.x - aSubRange;
            }
            return aPlayer.MoveTo(GetGlobalActionId((byte)Action.Catch), aRange, GetMoveAnimation(Action.Catch), true);
        }

        #endregion

        /// <summary>
        /// True when the previous action was a left step or run and the current action is none
        /// (byte.MaxValue) or is also moving left. Ids that GetLocalActionId does not map to this
        /// behaviour give false.
        /// </summary>
        public bool CanRunLeft()
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return false;

            byte aPrevActionId;
            if (GetLocalActionId(aPlayer.PrevActionId, out aPrevActionId))
            {
                if (aPrevActionId == (byte)Action.StepLeft || aPrevActionId == (byte)Action.RunLeft)
                {
                    if (aPlayer.ActionId == byte.MaxValue)
                    {
                        return true;
                    }

                    byte aActionId;
                    if (GetLocalActionId(aPlayer.ActionId, out aActionId))
                    {
                        if (aActionId == (byte)Action.StepLeft || aActionId == (byte)Action.RunLeft)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of CanRunLeft for the right direction.
        /// </summary>
        public bool CanRunRight()
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return false;

            byte aPrevActionId;
            if (GetLocalActionId(aPlayer.PrevActionId, out aPrevActionId))
            {
                if (aPrevActionId == (byte)Action.StepRight || aPrevActionId == (byte)Action.RunRight)
                {
                    if (aPlayer.ActionId == byte.MaxValue)
                    {
                        return true;
                    }

                    byte aActionId;
                    if (GetLocalActionId(aPlayer.ActionId, out aActionId))
                    {
                        if (aActionId == (byte)Action.StepRight || aActionId == (byte)Action.RunRight)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
