/*
 * Applies the shared interact flow to chopping plants. Valid targets are "make"-tagged objects
 * whose HpOwner entity is a Plant of type Cutting, reachable within FellingRange and inside the
 * view band. Holding the Make button queues the interact command, and the cleaver is equipped when
 * the command starts. The action plays a two-handed axe animation, and each "hit" event damages
 * the plant and then calls the callback given to Interact. When the command stops, the attack
 * weapon comes back unless Make is still held.
 */
namespace Quavetro.Game.Players
{
    using Quavetro.Game.Actors;
    using Engine.Components.Extenstions;
    using Quavetro.Game.Flora;
    using Quavetro.Game.Rpgs;
    using Quavetro.Game.Settings;
    using System;
    using UnityEngine;
    using Entity = Quavetro.Game.Rpgs.Entity;

    public class FellingBehaviour : InteractBehaviour
    {
        public FellingBehaviour()
        {
            base.mTargetTags = new string[] { "make" };
        }

        public override void Initialize()
        {
            base.Initialize();
        }
   
        /// <summary>
        /// Felling can always be interrupted, unlike the base interact behaviour.
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            return true;
        }

        /// <summary>
        /// Adds the active and view-band checks, then runs the base HpOwner checks, which call the
        /// Entity overload below.
        /// </summary>
        public override bool CheckTarget(GameObject theTarget)
        {
            if ((theTarget == null) || !theTarget.activeSelf)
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
            return base.CheckTarget(theTarget);
        }

        /// <summary>
        /// Rejects every entity type except Plant, and among plants accepts only the Cutting type.
        /// </summary>
        public override bool CheckTarget(Entity theTarget)
        {
            if (theTarget.EntityType != EntityType.Plant)
            {
                return false;
            }
            Flora.Plant plant = theTarget as Flora.Plant;
            return ((plant != null) && (plant.Type == PlantType.Cutting));
        }

        /// <summary>
        /// Reachability within FellingRange is checked before the target checks.
        /// </summary>
        public override bool FindFilter(GameObject theTarget)
        {
            PlayerController controller = base.Controller;
            if (controller == null)
            {
                return false;
            }
            if (!controller.CheckTragetReachable(theTarget, controller.FellingRange))
            {
                return false;
            }
            return base.FindFilter(theTarget);
        }
  
        /// <summary>
        /// GetButton stays true while the button is held, so holding Make keeps queuing the
        /// command. No base command is generated when Make is not held. Local command 0 is
        /// Interact.
        /// </summary>
        public override bool GenerateCommand(out byte theCommandId)
        {
            theCommandId = 0xff;
            if (Kernel.InputModule.GetButton(RewiredActions.Make) && this.IsAvailableTarget())
            {
                this.RefreshTarget();
                theCommandId = base.GetGlobalCommandId(0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Right after the felling action (local id 0), the player idles instead of taking the base
        /// passive choice.
        /// </summary>
        public override bool GeneratePassiveAction(out byte theActionId)
        {
            PlayerController controller = base.Controller;
            if ((controller == null) || (controller.PrevActionId != base.GetGlobalActionId(0)))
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
            if (!(theEvent == "hit"))
            {
                return;
            }
            HpOwner componentInHeirarchy = GameObjectEx.GetComponentInHeirarchy<HpOwner>(controller.Target);
            if ((componentInHeirarchy == null) || !componentInHeirarchy.ValidTarget)
            {
                return;
            }
            controller.Player.Hit(componentInHeirarchy.Entity);
            // The callback fires after each hit event, receiving the current target.
            if (base.mCrucialAction != null)
            {
                base.mCrucialAction(controller.Target);
            }
        }

        public override void OnCommandStart(byte theLocalCommandId)
        {
            base.OnCommandStart(theLocalCommandId);
            base.Controller.Player.SelectCleaverTool();
        }

        /// <summary>
        /// Leaving the cleaver equipped while Make is still held keeps repeated commands from
        /// switching weapons back and forth.
        /// </summary>
        public override void OnCommandStop(byte theLocalCommandId)
        {
            base.OnCommandStop(theLocalCommandId);
            if (!Kernel.InputModule.GetButton(RewiredActions.Make))
            {
                base.Controller.Player.SelectAttackWeapon();
            }
        }

        /// <summary>
        /// Called from the base InteractAction. If the cleaver cannot be selected, a message is
        /// flown over the player and the action fails.
        /// </summary>
        protected override bool StartInteractAction()
        {
            PlayerController controller = base.Controller;
            if (!controller.Player.SelectCleaverTool())
            {
                PlayerBehaviour behaviour = (base.Controller != null) ? base.Controller.Behaviour : null;
                if (behaviour != null)
                {
                    behaviour.FlyMsgTextId(Kernel.Config.GameLog.PlayerMustUseCleaver.MessageId, null);
                }
                return false;
            }
            return controller.StartAction(base.GetGlobalActionId(0), ActorAnimator.AnimationId.axeKickTwoHand);
        }
    }
}
