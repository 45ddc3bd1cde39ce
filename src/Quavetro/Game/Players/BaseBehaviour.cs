/*
 * Supplies a player's base actions to a PlayerController: getting hit, dying on the deathbed,
 * resurrection and three idle variants. Initialize registers one handler for each local action
 * under its global id, and it offers Idle to the parent as a random passive action. The controller
 * asks GenerateSpecialAction for forced reactions, which come from its Dying, ShowGettingHit and
 * Resurrected flags. It asks GeneratePassiveAction for filler. Each handler starts one animation,
 * and OnActionComplete applies that action's after-effect once the animation finishes.
 */
using UnityEngine;
using System;

using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Players
{
    public class BaseBehaviour : ControllerBehaviour
    {
        /// <summary>
        /// These are the local ids of this behaviour; GetGlobalActionId maps them to the
        /// controller-wide ids used for registration and StartAction.
        /// </summary>
        public enum Action : byte
        {
            /// <summary>
            /// Begin shares the value 0 with GettingHit, so the local ids run from 0 to 5 and End
            /// is 6.
            /// </summary>
            Begin = 0,

            GettingHit = 0,
            Deathbed,
            Resurrection,                
            Idle,
            FightingIdle,
            SimpleIdle,

            End
        }

        public BaseBehaviour()
        {
        }

        public byte FightingIdleActionId
        {
            get { return GetGlobalActionId((byte)Action.FightingIdle); }
        }

        public byte SimpleIdleActionId
        {
            get { return GetGlobalActionId((byte)Action.SimpleIdle); }
        }

        /// <summary>
        /// This tells the base class how many local ids to reserve; End at 6 covers ids 0 through
        /// 5.
        /// </summary>
        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            PlayerController controller = Controller;
            if (controller != null)
            {
                controller.AddAction(GetGlobalActionId((byte)Action.GettingHit),
                    new PlayerController.Action(GettingHitAction));
                controller.AddAction(GetGlobalActionId((byte)Action.Deathbed),
                    new PlayerController.Action(DeathbedAction));
                controller.AddAction(GetGlobalActionId((byte)Action.Resurrection),
                    new PlayerController.Action(ResurrectionAction));
                controller.AddAction(GetGlobalActionId((byte)Action.Idle),
                    new PlayerController.Action(IdleAction));
                controller.AddAction(GetGlobalActionId((byte)Action.FightingIdle),
                    new PlayerController.Action(FightingIdleAction));
                controller.AddAction(GetGlobalActionId((byte)Action.SimpleIdle),
                    new PlayerController.Action(SimpleIdleAction));
            }

            // Idle is the only action this behaviour puts into the parent's random passive pool.
            if (mParent != null)
            {
                mParent.AddRandomPassiveAction(this,
                    GetGlobalActionId((byte)Action.Idle));
            }
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            PlayerController controller = Controller;
            if (controller != null)
            {
                switch ((Action)theLocalActionId)
                {
                    case Action.GettingHit:
                        // Clearing the flag stops GenerateSpecialAction from choosing GettingHit
                        // again after this hit reaction has played.
                        controller.ShowGettingHit = false;
                        break;

                    case Action.Deathbed:
                        Debug.Log("Action.Deathbed end");
                        // The player dies only after the deathbed animation has played out, not
                        // when Dying is first seen.
                        controller.Player.Die();
                        break;

                    case Action.Resurrection:
                        // The controller is moved into the Resurrected fixed state once the
                        // recovery animation ends.
                        controller.ResetFixedState(PlayerController.State.Resurrected);
                        break;
                }
            }
        }

        /// <summary>
        /// Only the three idle variants may be interrupted. Hit, deathbed and resurrection run to
        /// completion, and any other id also returns false.
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            switch ((Action)theLocalActionId)
            {
                case Action.Idle:
                case Action.FightingIdle:
                case Action.SimpleIdle:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The checks run in priority order: dying beats getting hit, which beats resurrection. The
        /// hit reaction is skipped while the player is paused, which lets a pending resurrection
        /// through instead. With no controller or no set flag, it returns false and leaves the id
        /// at Byte.MaxValue.
        /// </summary>
        public override bool GenerateSpecialAction(out byte theGlobalActionId)
        {
            theGlobalActionId = Byte.MaxValue;

            PlayerController controller = Controller;
            if (controller == null)
                return false;

            if (controller.Dying)
            {
                theGlobalActionId = GetGlobalActionId((byte)Action.Deathbed);
                return true;
            }

            if (controller.ShowGettingHit && controller.Behaviour.Player.IsPause == false)
            {
                theGlobalActionId = GetGlobalActionId((byte)Action.GettingHit);
                return true;
            }
            else if (controller.Resurrected)
            {
                theGlobalActionId = GetGlobalActionId((byte)Action.Resurrection);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Passive filler is drawn from the parent's random pool, but not while the controller is
        /// in a fixed state that removes actions. In that case, or with no controller or parent, it
        /// returns false with Byte.MaxValue.
        /// </summary>
        public override bool GeneratePassiveAction(out byte theActionId)
        {
            theActionId = Byte.MaxValue;

            PlayerController controller = Controller;
            if (controller == null)
                return false;

            if (mParent != null && controller.IsFixedStateWithRemoveAction == false)
            {
                return mParent.GenerateRandomPassiveActionId(out theActionId);
            }

            return false;
        }

        public override void OnTargetChanged(GameObject theTarget)
        {
        }

        public override void OnGetHit(IHit theHit)
        {
        }

        /// <summary>
        /// Each handler starts its action under the same global id it was registered with, and it
        /// reports failure when there is no controller.
        /// </summary>
        protected bool GettingHitAction()
        {
            PlayerController controller = Controller;

            if (controller == null)
                return false;

            // A random hit animation is picked, so repeated hits need not look identical.
            ActorAnimator.AnimationId id = Randomizer.GetOne(ActorAnimator.HitAnimations);

            return controller.StartAction(GetGlobalActionId((byte)Action.GettingHit), id);
        }

        protected bool DeathbedAction()
        {
            PlayerController controller = Controller;

            if (controller == null)
                return false;

            // Death always plays the same fixed animation.
            ActorAnimator.AnimationId id = ActorAnimator.AnimationId.deathBack;

            return controller.StartAction(GetGlobalActionId((byte)Action.Deathbed), id);
        }

        protected bool ResurrectionAction()
        {
            PlayerController controller = Controller;

            if (controller == null)
                return false;

            ActorAnimator.AnimationId id = ActorAnimator.AnimationId.recoveryBack;

            return controller.StartAction(GetGlobalActionId((byte)Action.Resurrection), id);
        }

        protected bool IdleAction()
        {
            PlayerController controller = Controller;

            if (controller == null)
                return false;

            // Idle picks a random animation each time, unlike the two fixed idle variants below.
            ActorAnimator.AnimationId id = Randomizer.GetOne(ActorAnimator.IdleAnimations);

            return controller.StartAction(GetGlobalActionId((byte)Action.Idle), id);
        }

        protected bool SimpleIdleAction()
        {
            PlayerController controller = Controller;

            if (controller == null)
                return false;

            ActorAnimator.AnimationId id = ActorAnimator.AnimationId.simpleIdle;

            return controller.StartAction(GetGlobalActionId((byte)Action.SimpleIdle), id);
        }

        protected bool FightingIdleAction()
        {
            PlayerController controller = Controller;

            if (controller == null)
                return false;

            ActorAnimator.AnimationId id = ActorAnimator.AnimationId.fightingIdle;

            return controller.StartAction(GetGlobalActionId((byte)Action.FightingIdle), id);
        }
    }
}
