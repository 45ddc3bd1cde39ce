/*
 * Moves the player through doors, portals and dungeon doors. GenerateCommand reads input: the
 * MoveUp key gives Interact outside a doorway and MoveUp inside one, and the MoveDown key works
 * only inside one. OnCommandStart refreshes the target for some commands, and GenerateAction asks
 * the matching solver for the next action step. The action callbacks then start animations or
 * short actions. Completion hooks keep the shared state: finishing TurnToDoor sets the InDoorway
 * fixed state and finishing TurnBack clears it. Completed commands run the element's PostAction,
 * move the door, or clear the target after entering.
 */
namespace Quavetro.Game.Players
{
    using Quavetro.Game.Actors;
    using Quavetro.Game.Base;
    using Quavetro.Game.Entities;
    using System;
    using UnityEngine;

    public class DoorBehaviour : ControllerBehaviour
    {
        /// <summary>
        /// Six actions are registered but only five commands. TurnToDoor has no command and is
        /// reached only as a step chosen by InteractCommandSolver.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            PlayerController controller = base.Controller;
            if (controller != null)
            {
                controller.AddAction(base.GetGlobalActionId((byte)Action.Interact), new PlayerController.Action(this.InteractAction));
                controller.AddAction(base.GetGlobalActionId((byte)Action.TurnToDoor), new PlayerController.Action(this.TurnToDoorAction));
                controller.AddAction(base.GetGlobalActionId((byte)Action.TurnBack), new PlayerController.Action(this.TurnBackAction));
                controller.AddAction(base.GetGlobalActionId((byte)Action.Enter), new PlayerController.Action(this.EnterAction));
                controller.AddAction(base.GetGlobalActionId((byte)Action.MoveUp), new PlayerController.Action(this.MoveUpAction));
                controller.AddAction(base.GetGlobalActionId((byte)Action.MoveDown), new PlayerController.Action(this.MoveDownAction));
                controller.AddCommand(base.GetGlobalCommandId((byte)Command.Interact), base.GetGlobalActionId((byte)Action.Interact));
                controller.AddCommand(base.GetGlobalCommandId((byte)Command.MoveUp), base.GetGlobalActionId((byte)Action.MoveUp));
                controller.AddCommand(base.GetGlobalCommandId((byte)Command.MoveDown), base.GetGlobalActionId((byte)Action.MoveDown));
                controller.AddCommand(base.GetGlobalCommandId((byte)Command.Enter), base.GetGlobalActionId((byte)Action.Enter));
                controller.AddCommand(base.GetGlobalCommandId((byte)Command.TurnBack), base.GetGlobalActionId((byte)Action.TurnBack));
            }
        }

        /// <summary>
        /// Requires a target plus a behaviour with a player. It then starts Interact with a float
        /// argument of 0.001 instead of an animation id, as MoveUp and MoveDown also do.
        /// </summary>
        protected bool InteractAction()
        {
            PlayerController controller = base.Controller;
            if (((controller == null) || (controller.Target == null)) || ((controller.Behaviour == null) || (controller.Behaviour.Player == null)))
            {
                return false;
            }
            return controller.StartAction(base.GetGlobalActionId((byte)Action.Interact), 0.001f);
        }

        private bool TurnBackAction()
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            // Plays the turnBack animation. Its completion clears the InDoorway fixed state in
            // OnActionComplete.
            return controller.StartAction(base.GetGlobalActionId((byte)Action.TurnBack), ActorAnimator.AnimationId.turnBack);
        }

        private bool TurnToDoorAction()
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            // Plays the turn animation. Its completion sets the InDoorway fixed state, with
            // TurnBack as the action that leaves it.
            return controller.StartAction(base.GetGlobalActionId((byte)Action.TurnToDoor), ActorAnimator.AnimationId.turn);
        }
    

        private bool EnterAction()
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            // Plays the enter animation. The target is cleared later, when the Enter command
            // completes.
            return controller.StartAction(base.GetGlobalActionId((byte)Action.Enter), ActorAnimator.AnimationId.enter);
        }

        private bool MoveUpAction()
        {
            PlayerController controller = base.Controller;
            if ((controller == null) || (controller.Target == null))
            {
                return false;
            }
            // The door itself is moved in OnCommandComplete, not here.
            return controller.StartAction(base.GetGlobalActionId((byte)Action.MoveUp), 0.001f);
        }

        private bool MoveDownAction()
        {
            PlayerController controller = base.Controller;
            if ((controller == null) || (controller.Target == null))
            {
                return false;
            }
            // Mirrors MoveUpAction. BaseDoor.MoveDown runs on command completion.
            return controller.StartAction(base.GetGlobalActionId((byte)Action.MoveDown), 0.001f);
        }

        /// <summary>
        /// Action values run from 1 to 6, so 7 local ids are reserved and local id 0 stays unused.
        /// </summary>
        public override byte GetActionCount()
        {
            return 7;
        }

        /// <summary>
        /// Matches Command.Count, so command local ids are 0 to 4.
        /// </summary>
        public override byte GetCommandCount()
        {
            return 5;
        }

        /// <summary>
        /// Each command has its own solver. If GetLocalCommandId fails or a solver fails, the
        /// result is the 0xff sentinel and false. The solvers read the controller without a null
        /// check, which this method has already done.
        /// </summary>
        public override bool GenerateAction(out byte theActionId)
        {
            byte localCommandId;
            PlayerController controller = base.Controller;
            if ((controller != null) && base.GetLocalCommandId(controller.CommandId, out localCommandId))
            {
                switch (((Command) localCommandId))
                {
                    case Command.Interact:
                        if (this.InteractCommandSolver(out theActionId))
                        {
                            return true;
                        }
                        break;

                    case Command.TurnBack:
                        if (this.TurnBackCommandSolver(out theActionId))
                        {
                            return true;
                        }
                        break;

                    case Command.Enter:
                        if (this.EnterCommandSolver(out theActionId))
                        {
                            return true;
                        }
                        break;

                    case Command.MoveUp:
                        if (this.MoveUpCommandSolver(out theActionId))
                        {
                            return true;
                        }
                        break;

                    case Command.MoveDown:
                        if (this.MoveDownCommandSolver(out theActionId))
                        {
                            return true;
                        }
                        break;
                }
            }
            theActionId = 0xff;
            return false;
        }

        /// <summary>
        /// None of the door actions report themselves as stoppable.
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            return false;
        }

        /// <summary>
        /// The Enter, TurnBack, MoveUp and MoveDown solvers share one rule: they need a target that
        /// passes CheckTarget and controller.InDoorway, otherwise they return 0xff and false.
        /// </summary>
        protected bool EnterCommandSolver(out byte theActionId)
        {
            PlayerController controller = base.Controller;
            theActionId = 0xff;
            if (!this.CheckTarget(controller.Target))
            {
                return false;
            }
            if (!controller.InDoorway)
            {
                return false;
            }
            theActionId = base.GetGlobalActionId((byte)Action.Enter);
            return true;
        }

        private bool TurnBackCommandSolver(out byte theActionId)
        {
            PlayerController controller = base.Controller;
            theActionId = 0xff;
            if (!this.CheckTarget(controller.Target))
            {
                return false;
            }
            if (!controller.InDoorway)
            {
                return false;
            }
            theActionId = base.GetGlobalActionId((byte)Action.TurnBack);
            return true;
        }

        /// <summary>
        /// Queues the Enter command. A rejected command is only logged and still returns true, so
        /// the result tells callers only whether a controller exists.
        /// </summary>
        public bool EnterToDoor(System.Action theCommandComplete = null)
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            if (!controller.SetCommand(base.GetGlobalCommandId((byte)Command.Enter), theCommandComplete))
            {
                Debug.Log("Can't enter to door!");
            }
            return true;
        }

        /// <summary>
        /// Serves as the search filter: the object must be reachable within VisibleRange and pass
        /// CheckTarget.
        /// </summary>
        public bool FindFilter(GameObject theGameObject)
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            if (!controller.CheckTragetReachable(theGameObject, controller.VisibleRange))
            {
                return false;
            }
            if (!this.CheckTarget(theGameObject))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the nearest object tagged "door" that passes FindFilter. A candidate without an
        /// InteractiveElement gives null; otherwise the element's own GameObject is returned.
        /// </summary>
        public UnityEngine.GameObject FindTarget()
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return null;
            }
            UnityEngine.GameObject nearest = controller.FindNearestTargetByTag(new PlayerController.GameObjectFilter(this.FindFilter), new string[] { "door" });
            if (nearest == null)
            {
                return null;
            }
            InteractiveElement element = nearest.GetComponent<InteractiveElement>();
            if (element == null)
            {
                return null;
            }
            return element.gameObject;
        }

        /// <summary>
        /// Checks the target and pause first. Target is replaced only if SetCommand accepts the
        /// command, but once those checks pass, true is returned either way.
        /// </summary>
        public bool Interact(UnityEngine.GameObject theObject, System.Action theCommandComplete = null)
        {
            if ((theObject == null) || !this.CheckTarget(theObject))
            {
                return false;
            }
            PlayerController controller = base.Controller;
            if ((controller == null) || controller.Player.IsPause)
            {
                return false;
            }
            if (controller.SetCommand(base.GetGlobalCommandId((byte)Command.Interact),theCommandComplete))
            {
                controller.Target = theObject;
            }
            return true;
        }
        /// <summary>
        /// CheckTarget rejects null, so the first branch always returns true. Otherwise a fresh
        /// search decides, without storing its result in Target.
        /// </summary>
        public bool IsAvailableTarget()
        {
            PlayerController controller = base.Controller;
            if (this.CheckTarget(controller.Target))
            {
                return (controller.Target != null);
            }
            return (this.FindTarget() != null);
        }

        protected bool MoveDownCommandSolver(out byte theActionId)
        {
            PlayerController controller = base.Controller;
            theActionId = 0xff;
            if (!this.CheckTarget(controller.Target))
            {
                return false;
            }
            if (!controller.InDoorway)
            {
                return false;
            }
            theActionId = base.GetGlobalActionId((byte)Action.MoveDown);
            return true;
        }

        protected bool MoveUpCommandSolver(out byte theActionId)
        {
            PlayerController controller = base.Controller;
            theActionId = 0xff;
            if (!this.CheckTarget(controller.Target))
            {
                return false;
            }
            if (!controller.InDoorway)
            {
                return false;
            }
            theActionId = base.GetGlobalActionId((byte)Action.MoveUp);
            return true;
        }

        /// <summary>
        /// Takes local action ids. TurnToDoor sets the InDoorway fixed state with TurnBack as its
        /// removal action, and TurnBack clears that state. Other actions change nothing here.
        /// </summary>
        public override void OnActionComplete(byte theLocalActionId)
        {
            PlayerController controller = base.Controller;
            if (controller != null)
            {
                switch (((Action) theLocalActionId))
                {
                    case Action.TurnToDoor:
                        controller.SetFixedState(PlayerController.State.InDoorway, base.GetGlobalActionId((byte)Action.TurnBack));
                        return;

                    case Action.TurnBack:
                        controller.ResetFixedState(PlayerController.State.InDoorway);
                        return;
                }
            }
        }

        /// <summary>
        /// Runs only while a target remains. Interact calls the InteractiveElement's PostAction if
        /// it is set, and MoveUp and MoveDown call BaseDoor on the target. Enter drops the target
        /// so the next search starts fresh, and TurnBack does nothing.
        /// </summary>
        public override void OnCommandComplete(byte theLocalCommandId)
        {
            PlayerController controller = base.Controller;
            if ((controller != null) && (controller.Target != null))
            {
                switch (((Command) theLocalCommandId))
                {
                    case Command.Interact:
                    {
                        InteractiveElement element = controller.Target.GetComponent<InteractiveElement>();
                        if ((element != null) && (element.PostAction != null))
                        {
                            element.PostAction();
                        }
                        return;
                    }
                    case Command.MoveUp:
                    {
                        BaseDoor door = controller.Target.GetComponent<BaseDoor>();
                        if (door != null)
                        {
                            door.MoveUp();
                        }
                        return;
                    }
                    case Command.MoveDown:
                    {
                        BaseDoor door = controller.Target.GetComponent<BaseDoor>();
                        if (door != null)
                        {
                            door.MoveDown();
                        }
                        return;
                    }
                    case Command.Enter:
                        controller.Target = null;
                        return;
                }
            }
        }

        /// <summary>
        /// MoveUp and MoveDown keep the current target. The other three commands swap an invalid
        /// target for the nearest door.
        /// </summary>
        public override void OnCommandStart(byte theLocalCommandId)
        {
            switch (((Command) theLocalCommandId))
            {
                case Command.Interact:
                case Command.TurnBack:
                case Command.Enter:
                    this.RefreshTarget();
                    return;
            }
        }

        /// <summary>
        /// Returns one step toward interacting per call. Example: standing 2 units away with
        /// TargetContactRange 0.5 gives MoveBehaviour's ComeUp action. Once within 0.51 and outside
        /// a doorway, it gives TurnToDoor; after that completes and InDoorway holds, it gives
        /// Interact.
        /// </summary>
        protected bool InteractCommandSolver(out byte theActionId)
        {
            PlayerController controller = base.Controller;
            theActionId = 0xff;
            if (!this.CheckTarget(controller.Target))
            {
                return false;
            }
            // A fixed state that has a removal action, while not InDoorway, is left first through
            // ResetFixedStateActionId.
            if (controller.IsFixedStateWithRemoveAction && !controller.InDoorway)
            {
                theActionId = controller.ResetFixedStateActionId;
                return true;
            }
            if (this.CanCaptureTarget(controller.Target))
            {
                if (controller.InDoorway)
                {
                    theActionId = base.GetGlobalActionId((byte)Action.Interact);
                    return true;
                }
                theActionId = base.GetGlobalActionId((byte)Action.TurnToDoor);
                return true;
            }
            theActionId = base.mParent.GetBehaviour<MoveBehaviour>().ComeUpActionId;
            return true;
        }

        /// <summary>
        /// Compares only the x distance. Example: target x 3.0, player x 2.5 and range 0.5 give 0.5
        /// &lt;= 0.51, so capture succeeds. Because of the 0.01 margin, a distance of 0.505 also
        /// passes.
        /// </summary>
        public bool CanCaptureTarget(GameObject theTarget)
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            return (((theTarget != null) && (theTarget.transform != null)) && (Mathf.Abs((float) (theTarget.transform.position.x - controller.transform.position.x)) <= (controller.TargetContactRange + 0.01f)));
        }

        /// <summary>
        /// GetButtonDown reports only the press itself, so each press queues at most one command.
        /// If neither door key applies, the base behaviour decides.
        /// </summary>
        public override bool GenerateCommand(out byte theCommandId)
        {
            if (Kernel.InputModule.GetButtonDown(RewiredActions.MoveUp) && this.IsAvailableTarget())
            {
                if (base.Controller.InDoorway)
                {
                    theCommandId = base.GetGlobalCommandId((byte)Command.MoveUp);
                    return true;
                }
                theCommandId = base.GetGlobalCommandId((byte)Command.Interact);
                return true;
            }
            if (((Kernel.InputModule.GetButtonDown(RewiredActions.MoveDown) && this.IsAvailableTarget()) && base.Controller.InDoorway))
            {
                theCommandId = base.GetGlobalCommandId((byte)Command.MoveDown);
                return true;
            }
            return base.GenerateCommand(out theCommandId);
        }

        /// <summary>
        /// Works only inside a doorway. Unlike EnterToDoor, a rejected command makes it return
        /// false.
        /// </summary>
        public bool TurnBack(System.Action theCommandComplete)
        {
            PlayerController controller = base.Controller;
            if ((controller == null) || !controller.InDoorway)
            {
                return false;
            }
            if (!controller.SetCommand(base.GetGlobalCommandId((byte)Command.TurnBack), theCommandComplete))
            {
                Debug.Log("turn back - false");
                return false;
            }
            return true;
        }
  
        /// <summary>
        /// The target's y position must pass IsTargetInViewBand with 1 and 5. The object then needs
        /// an active Door, Portal or DungeonDoor component, and any other object is rejected.
        /// </summary>
        public bool CheckTarget(GameObject theTarget)
        {
            if (theTarget == null)
            {
                return false;
            }
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            if (!controller.IsTargetInViewBand(theTarget.transform.position.y, 1f, 5f))
            {
                return false;
            }
            Door door = theTarget.GetComponent<Door>();
            if ((door != null) && door.gameObject.activeInHierarchy)
            {
                return true;
            }
            Portal portal = theTarget.GetComponent<Portal>();
            if ((portal != null) && portal.gameObject.activeInHierarchy)
            {
                return true;
            }
            DungeonDoor dungeonDoor = theTarget.GetComponent<DungeonDoor>();
            if ((dungeonDoor != null) && dungeonDoor.gameObject.activeInHierarchy)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps a target that is still valid and otherwise replaces it with FindTarget's result,
        /// which can be null.
        /// </summary>
        public void RefreshTarget()
        {
            PlayerController controller = base.Controller;
            if (controller != null)
            {
                if (!this.CheckTarget(controller.Target))
                {
                    controller.Target = this.FindTarget();
                }
            }
        }

        /// <summary>
        /// Local action 0 is unused, so values start at 1.
        /// </summary>
        public enum Action : byte
        {
            Interact = 1,
            TurnToDoor = 2,
            TurnBack = 3,
            Enter = 4,
            MoveUp = 5,
            MoveDown = 6,
            Count = 7
        }

        /// <summary>
        /// Command values differ from Action values, so Initialize pairs each command with its
        /// action explicitly.
        /// </summary>
        public enum Command : byte
        {
            Interact = 0,
            TurnBack = 1,
            Enter = 2,
            MoveUp = 3,
            MoveDown = 4,
            Count = 5
        }
    }
}
