/*
 * Serves as the base for interacting with an HpOwner target. Subclasses supply target tags, the
 * Entity check, StartInteractAction and IsTurnRequires. Interact, or a subclass's command, sets
 * the Interact command, and OnCommandStart refreshes Target. GenerateAction then picks one step
 * per call until the controller is in contact and facing correctly: turn back, reset a fixed
 * state, approach through MoveBehaviour, turn through TurnBehaviour, or the Interact action. When
 * the Interact action completes, mInteractCompleted is set and OnInteractActionComplete is called.
 */
namespace Quavetro.Game.Players
{
    using Quavetro.Game.Actors;
    using Quavetro.Game.Rpgs;
    using System;
    using UnityEngine;

    public class InteractBehaviour : ControllerBehaviour
    {
        /// <summary>
        /// Stored by Interact; subclasses invoke it, as FellingBehaviour does on each hit.
        /// </summary>
        protected Action<GameObject> mCrucialAction;
        /// <summary>
        /// Cleared when an interaction is requested or the command starts, and set when the
        /// Interact action completes.
        /// </summary>
        protected bool mInteractCompleted;
        /// <summary>
        /// Passed to FindNearestTargetByTag; stays empty unless a subclass assigns tags.
        /// </summary>
        protected string[] mTargetTags = new string[0];

        public override bool CanStopAction(byte theLocalActionId)
        {
            return false;
        }

        /// <summary>
        /// Looks for the HpOwner in the object and its children, then in its parents. It must be a
        /// valid target, and its entity must pass the Entity overload.
        /// </summary>
        public virtual bool CheckTarget(GameObject theTarget)
        {
            if ((theTarget == null) || !theTarget.activeSelf)
            {
                return false;
            }
            HpOwner componentInChildren = theTarget.GetComponentInChildren<HpOwner>();
            if (componentInChildren == null)
            {
                componentInChildren = theTarget.GetComponentInParent<HpOwner>();
            }
            return (((componentInChildren != null) && componentInChildren.ValidTarget) && this.CheckTarget(componentInChildren.Entity));
        }

        public virtual bool CheckTarget(Entity theTarget)
        {
            return true;
        }

        /// <summary>
        /// Checks the controller's current target.
        /// </summary>
        public bool CheckTarget()
        {
            PlayerController controller = base.Controller;
            return ((controller != null) && ((controller.Target != null) && this.CheckTarget(controller.Target)));
        }

        public override void Initialize()
        {
            PlayerController controller = base.Controller;
            if (controller != null)
            {
                controller.AddAction(base.GetGlobalActionId((byte)Action.Interact), new PlayerController.Action(this.InteractAction));
                controller.AddCommand(base.GetGlobalCommandId((byte)Command.Interact), base.GetGlobalActionId((byte)Action.Interact));
            }
        }

        protected virtual bool InteractAction()
        {
            PlayerController controller = base.Controller;
            if (((controller == null) || (controller.Target == null)) || ((controller.Behaviour == null) || (controller.Behaviour.Player == null)))
            {
                return false;
            }
            return this.StartInteractAction();
        }

        /// <summary>
        /// Target and callback are stored only when SetCommand accepts the command. The method
        /// returns false for a null or rejected object or a paused player, and true otherwise.
        /// </summary>
        public bool Interact(GameObject theObject, Action<GameObject> theCrucialAction = null)
        {
            if (theObject == null)
            {
                return false;
            }
            bool flag = this.CheckTarget(theObject);
            PlayerController controller = base.Controller;
            if (!flag || controller.Player.IsPause)
            {
                return false;
            }
            if (controller.SetCommand(base.GetGlobalCommandId((byte)Command.Interact),null))
            {
                this.mInteractCompleted = false;
                controller.Target = theObject;
                this.mCrucialAction = theCrucialAction;
            }
            return true;
        }

        public virtual bool FindFilter(GameObject theTarget)
        {
            return this.CheckTarget(theTarget);
        }
        /// <summary>
        /// CheckTarget() is true only with a non-null target, so the first branch returns true.
        /// Otherwise a search decides without storing its result.
        /// </summary>
        public bool IsAvailableTarget()
        {
            if (this.CheckTarget())
            {
                return (base.Controller.Target != null);
            }
            return (this.FindTarget() != null);
        }
    

        protected virtual void OnInteractActionComplete()
        {
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            base.OnActionComplete(theLocalActionId);
            PlayerController controller = base.Controller;
            if (controller != null)
            {
                // The action id is cast to Command here. Both enums give Interact the value 0, so
                // this matches the Interact action.
                Command command = (Command) theLocalActionId;
                if (command == Command.Interact)
                {
                    this.mInteractCompleted = true;
                    this.OnInteractActionComplete();
                }
            }
        }

        public override void OnCommandComplete(byte theLocalCommandId)
        {
            base.OnCommandComplete(theLocalCommandId);
        }

        public override void OnCommandStart(byte theLocalCommandId)
        {
            Command command = (Command) theLocalCommandId;
            if (command == Command.Interact)
            {
                this.mInteractCompleted = false;
                this.RefreshTarget();
            }
        }

        public virtual UnityEngine.GameObject FindTarget()
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return null;
            }
            UnityEngine.GameObject theTarget = controller.FindNearestTargetByTag(new PlayerController.GameObjectFilter(this.FindFilter), this.mTargetTags);
            if (theTarget == null)
            {
                return null;
            }
            return theTarget;
        }

        /// <summary>
        /// For the Interact command, the checks run in this order. An invalid target gives turn
        /// back if turned, else the base choice. A removable fixed state while not turned is reset
        /// first. In contact, GenerateActionOnContact decides; out of reach, the player turns back
        /// if turned, else uses ComeUp to approach.
        /// </summary>
        public override bool GenerateAction(out byte theActionId)
        {
            byte num;
            PlayerController controller = base.Controller;
            if ((controller != null) && base.GetLocalCommandId(controller.CommandId, out num))
            {
                Command command = (Command) num;
                if (command == Command.Interact)
                {
                    if (!this.CheckTarget(controller.Target))
                    {
                        if (controller.Turned)
                        {
                            theActionId = base.mParent.GetBehaviour<TurnBehaviour>().TurnBackActionId;
                            return true;
                        }
                        return base.GenerateAction(out theActionId);
                    }
                    if (controller.IsFixedStateWithRemoveAction && !controller.Turned)
                    {
                        theActionId = controller.ResetFixedStateActionId;
                        return true;
                    }
                    if (controller.CanCaptureTarget(controller.Target))
                    {
                        return this.GenerateActionOnContact(out theActionId);
                    }
                    if (controller.Turned)
                    {
                        theActionId = base.mParent.GetBehaviour<TurnBehaviour>().TurnBackActionId;
                        return true;
                    }
                    theActionId = base.mParent.GetBehaviour<MoveBehaviour>().ComeUpActionId;
                    return true;
                }
            }
            return base.GenerateAction(out theActionId);
        }

        /// <summary>
        /// Facing must match IsTurnRequires before Interact is chosen. Example: if a turn is
        /// required and the player is not turned, the result is TurnActionId. If no turn is
        /// required but the player is turned, it is TurnBackActionId.
        /// </summary>
        protected virtual bool GenerateActionOnContact(out byte theActionId)
        {
            PlayerController controller = base.Controller;
            if (this.IsTurnRequires())
            {
                if (controller.Turned)
                {
                    theActionId = base.GetGlobalActionId((byte)Action.Interact);
                    return true;
                }
                theActionId = base.mParent.GetBehaviour<TurnBehaviour>().TurnActionId;
                return true;
            }
            if (controller.Turned)
            {
                theActionId = base.mParent.GetBehaviour<TurnBehaviour>().TurnBackActionId;
                return true;
            }
            theActionId = base.GetGlobalActionId((byte)Action.Interact);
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
        /// Keeps a valid target and otherwise takes the nearest match. Returns whether any target
        /// is set afterwards.
        /// </summary>
        public bool RefreshTarget()
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            if (!this.CheckTarget())
            {
                controller.Target = this.FindTarget();
            }
            return (controller.Target != null);
        }

        /// <summary>
        /// The default does nothing and fails, so the interaction happens only in a subclass that
        /// overrides this.
        /// </summary>
        protected virtual bool StartInteractAction()
        {
            return false;
        }

        public virtual bool IsTurnRequires()
        {
            return false;
        }

        public enum Action : byte
        {
            Interact = 0,
            Count = 1
        }

        public enum Command : byte
        {
            Interact = 0,
            Count = 1,
            /// <summary>
            /// Alias of Interact with the same value, 0.
            /// </summary>
            InteractCommand = Interact
        }
    }
}
