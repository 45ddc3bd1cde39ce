/*
 * Lets the controlled player choose an object that has an InteractiveElement and run that
 * element's post action on it. Initialize binds one Interact command to one Interact action.
 * OnCommandStart refreshes the target, and GenerateAction then chooses between turning, turning
 * back, approaching through MoveBehaviour, or interacting. OnCommandComplete runs the element's
 * post action. Targets whose post action fails go into mIgnoreList so FindTarget skips them, and
 * the list is emptied after the next success.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Engine.Input;
using Quavetro.Game.Base;

namespace Quavetro.Game.Players
{
    /// <summary>
    /// 물체와 상호 작용을 하는 동작을 정의하는 클래스입니다.
    /// </summary>
    public class InteractiveBehaviour : ControllerBehaviour
    {
        #region protected fields

        /// <summary>
        /// Tag a target must carry. CheckTarget compares against it and FindTarget searches by it,
        /// so both tests agree on one tag.
        /// </summary>
        protected string mTargetTag = string.Empty;
        /// <summary>
        /// Targets whose post action returned false. Filter rejects them so FindTarget moves on to
        /// the next nearest object, and a successful post action clears the list.
        /// </summary>
        protected readonly List<GameObject> mIgnoreList = new List<GameObject>();

        #endregion
        #region protected properties

        /// <summary>
        /// True only when the controller's current target passes CheckTarget and its
        /// InteractiveElement asks for the player to turn. GenerateAction uses it to pick between
        /// turning and interacting.
        /// </summary>
        protected bool TargetTurnRequires
        {
            get
            {
                var aPlayer = Controller;

                if (!aPlayer)
                    return false;

                if (!CheckTarget(aPlayer.Target))
                    return false;
                
                var aInteractiveElement = aPlayer.Target ? aPlayer.Target.GetComponent<InteractiveElement>() : null;
                return aInteractiveElement && aInteractiveElement.PlayerTurnIsRequired;
            }
        }

        #endregion
        #region ControllerBehaviour implementations

        /// <summary>
        /// Command.Count is the last counted member, so this returns 1; Use is an alias declared
        /// after Count and does not raise it.
        /// </summary>
        public override byte GetCommandCount()
        {
            return (byte)Command.Count;
        }

        public override byte GetActionCount()
        {
            return (byte)Action.Count;
        }

        /// <summary>
        /// Interact can never be interrupted: this is false for every local action id.
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            return false;
        }

        /// <summary>
        /// Binds the single Interact command to the Interact action, so setting the command later
        /// leads to InteractAction.
        /// </summary>
        public override void Initialize()
        {
            var aPlayer = Controller;
            if (aPlayer)
            {
                aPlayer.AddAction(GetGlobalActionId((byte)(Action.Interact)), InteractAction);
                aPlayer.AddCommand(GetGlobalCommandId((byte)(Command.Interact)), GetGlobalActionId((byte)(Action.Interact)));
            }
        }

        public override void OnCommandStart(byte theLocalCommandId)
        {
            switch ((Command)theLocalCommandId)
            {
                case Command.Interact:
                    {
                        // Keeps the current target if it still passes CheckTarget, otherwise
                        // replaces it with the nearest filtered object, which may be null.
                        RefreshTarget();
                    }
                    break;
            }
        }

        /// <summary>
        /// Does nothing unless the target has an InteractiveElement with a post action. A failed
        /// post action puts the target on the ignore list and picks a new one through FindTarget,
        /// which Filter keeps from returning the same object. A success empties the list, so
        /// earlier failures may be tried again.
        /// </summary>
        public override void OnCommandComplete(byte theLocalCommandId)
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return;

            var aInteractiveElement = aPlayer.Target ? aPlayer.Target.GetComponent<InteractiveElement>() : null;
            if(!aInteractiveElement || aInteractiveElement.PostAction == null)
                return;

            switch ((Command)theLocalCommandId)
            {
                case Command.Interact:
                    {
                        if (!aInteractiveElement.DoPostAction())
                        {
                            mIgnoreList.Add(aPlayer.Target);
                            aPlayer.Target = FindTarget();
                        }
                        else
                            mIgnoreList.Clear();
                    }
                    break;
            }
        }

        /// <summary>
        /// Decision tree for the Interact command. An invalid target falls back to the base. A
        /// removable fixed state that is not Turned is reset first. A capturable target is
        /// interacted with once the turned state matches what the element requires, with a turn or
        /// turn back otherwise. An uncapturable target means turning back if Turned, else
        /// MoveBehaviour's ComeUp to approach it.
        /// </summary>
        public override bool GenerateAction(out byte theActionId)
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return base.GenerateAction(out theActionId);

            byte aLocalCommandId;
            if (!GetLocalCommandId(aPlayer.CommandId, out aLocalCommandId))
                return base.GenerateAction(out theActionId);

            switch ((Command)aLocalCommandId)
            {
                case Command.Interact:
                    {
                        if (!CheckTarget())
                            return base.GenerateAction(out theActionId);

                        if (aPlayer.IsFixedStateWithRemoveAction && !aPlayer.Turned)
                        {
                            theActionId = aPlayer.ResetFixedStateActionId;
                            return true;
                        }

                        if (aPlayer.CanCaptureTarget(aPlayer.Target))
                        {
                            if (TargetTurnRequires)
                            {
                                if (aPlayer.Turned)
                                {
                                    theActionId = GetGlobalActionId((byte)Action.Interact);
                                    return true;
                                }
                                else
                                {
                                    // Without a TurnBehaviour the interaction starts directly
                                    // instead of turning first.
                                    var aTurn = mParent.GetBehaviour<TurnBehaviour>();
                                    theActionId = aTurn != null ? aTurn.TurnActionId : GetGlobalActionId((byte)Action.Interact);
                                    return true;
                                }
                            }
                            else
                            {
                                if (aPlayer.Turned)
                                {
                                    theActionId = mParent.GetBehaviour<TurnBehaviour>().TurnBackActionId;
                                    return true;
                                }
                                else
                                {
                                    theActionId = GetGlobalActionId((byte)Action.Interact);
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            if (aPlayer.Turned)
                            {
                                theActionId = mParent.GetBehaviour<TurnBehaviour>().TurnBackActionId;
                                return true;
                            }
                            else
                            {
                                theActionId = mParent.GetBehaviour<MoveBehaviour>().ComeUpActionId;
                                return true;
                            }
                        }
                    }
            }
            return base.GenerateAction(out theActionId);
        }

        #endregion
        #region virtual methods

        /// <summary>
        /// A target must be a live object with an InteractiveElement that is active in the
        /// hierarchy, has a post action and carries mTargetTag. Inside a dungeon location it must
        /// also be on the session player's floor.
        /// </summary>
        public virtual bool CheckTarget(GameObject theTarget)
        {
            if (!theTarget)
                return false;

            var aInteractiveElement = theTarget.GetComponent<InteractiveElement>();
            if (aInteractiveElement == null || !aInteractiveElement.gameObject.activeInHierarchy || aInteractiveElement.PostAction == null || !aInteractiveElement.CompareTag(mTargetTag))
                return false;

            if (Locations.IsDungeon(Kernel.SceneLoader.location) && Kernel.GameSession.Actors.Player.Floor != aInteractiveElement.Floor)
                return false;

            return true;
        }

        /// <summary>
        /// Search predicate for FindTarget: the object must be within the player's VisibleRange,
        /// not on the ignore list, and pass CheckTarget.
        /// </summary>
        public virtual bool Filter(GameObject theGameObject)
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return false;

            if (!aPlayer.CheckTragetReachable(theGameObject, aPlayer.VisibleRange))
                return false;

            if (mIgnoreList.Contains(theGameObject))
                return false;

            return CheckTarget(theGameObject);
        }

        #endregion
        #region protected methods

        /// <summary>
        /// Fails without a target or without the behaviour's Player, so the action only starts when
        /// there is something to act on.
        /// </summary>
        protected virtual bool InteractAction()
        {
            var aPlayer = Controller;
            if (!aPlayer || !aPlayer.Target || !aPlayer.Behaviour || aPlayer.Behaviour.Player == null)
                return false;

            return aPlayer.StartAction(GetGlobalActionId((byte)Action.Interact), 1e-3f);
        }

        #endregion
        #region public methods
        /// <summary>
        /// Rejects objects that fail CheckTarget, and rejects a paused player. Once those checks
        /// pass it returns true even if SetCommand refuses the command; Target is set only when the
        /// command was accepted.
        /// </summary>
        public bool Interact(GameObject theObject, System.Action theCommandComplete = null)
        {
            var aPlayer = Controller;

            if (!theObject || !CheckTarget(theObject) || aPlayer.Player.IsPause)
                return false;
            
            if (aPlayer.SetCommand(GetGlobalCommandId((byte)Command.Interact), theCommandComplete))
            {
                aPlayer.Target = theObject;
            }
            
            return true;
        }

        /// <summary>
        /// Validates the controller's current target rather than a given object; false with no
        /// controller or no target.
        /// </summary>
        public bool CheckTarget()
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return false;

            return aPlayer.Target && CheckTarget(aPlayer.Target);
        }
        public void RefreshTarget()
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return;

            if(!CheckTarget())
                aPlayer.Target = FindTarget();
        }
        /// <summary>
        /// True when the current target is valid or a search would find another; unlike
        /// RefreshTarget it leaves Target unchanged.
        /// </summary>
        public bool IsAvailableTarget()
        {
            if (CheckTarget())
                return Controller.Target != null;
            return FindTarget() != null;
        }

        /// <summary>
        /// Nearest object tagged mTargetTag that passes Filter, or null when none does.
        /// </summary>
        public GameObject FindTarget()
        {
            var aPlayer = Controller;
            if (!aPlayer)
                return null;

            var aFoundObject = Controller.FindNearestTargetByTag(Filter, new string[] { mTargetTag });
            if (!aFoundObject)
                return null;
            else
                return aFoundObject;
        }

        #endregion

        public enum Action : byte
        {
            Interact,

            Count,
        };

        public enum Command : byte
        {
            Interact,

            Count,

            Use = Interact,
        };
    }
}
