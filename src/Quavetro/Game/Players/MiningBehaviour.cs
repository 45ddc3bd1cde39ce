/*
 * Mining built on InteractBehaviour. While the make button is held and a target is available, it
 * issues the Interact command, selects the pick tool and starts the pickaxe animation. Each "hit"
 * animation event then strikes the target's HpOwner. Targets must carry the "make" tag, be
 * reachable within MiningRange, lie in the view band and be Rock entities. The attack weapon is
 * restored when the command stops with the button released.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;
using Engine.Common;
using Engine.Components.Extenstions;
using Engine.Input;
using UnityEngine;

namespace Quavetro.Game.Players
{
    public class MiningBehaviour : InteractBehaviour
    {
        public MiningBehaviour()
        {
            mTargetTags = new string[1] { "make" };
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        #region ControllerBehaviour implementations
        /// <summary>
        /// Revalidates the target before issuing the command. With the button up or nothing
        /// available it returns byte.MaxValue and false.
        /// </summary>
        public override bool GenerateCommand(out byte theCommandId)
        {
            theCommandId = byte.MaxValue;
            if (Kernel.InputModule.GetButton((byte)(ActionParam.MakeButton)) && IsAvailableTarget())
            {
                RefreshTarget();
                theCommandId = GetGlobalCommandId((byte)(Command.Interact));
                return true;
            }
            else
            {
                return false;
            }
        }
        public override void OnCommandStart(byte theLocalCommandId)
        {
            base.OnCommandStart(theLocalCommandId);
            Controller.Player.SelectPickTool();
        }
        /// <summary>
        /// The attack weapon comes back only once the make button is released; while it is held the
        /// pick stays selected.
        /// </summary>
        public override void OnCommandStop(byte theLocalCommandId)
        {
            base.OnCommandStop(theLocalCommandId);

            if (!Kernel.InputModule.GetButton((byte)(ActionParam.MakeButton)))
                Controller.Player.SelectAttackWeapon();
        }
        /// <summary>
        /// Mining actions can always be interrupted.
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            return true;
        }
        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return base.GeneratePassiveAction(out theActionId);

            // Right after a mining swing, the passive action falls back to BaseBehaviour's simple
            // idle.
            if (aPlayer.PrevActionId == GetGlobalActionId((byte)(Action.Interact)))
            {
                theActionId = aPlayer.GetBehaviour<BaseBehaviour>().SimpleIdleActionId;
                return true;
            }

            return base.GeneratePassiveAction(out theActionId);
        }

        public override void OnAnimationEvent(ActorAnimator theAnimator, string theEvent)
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return;

            // Each hit frame damages the HpOwner found in the target's hierarchy, only when it is
            // a valid target, then passes the target to mCrucialAction.
            if (theEvent == "hit")
            {
                var aHpOwner = aPlayer.Target.GetComponentInHeirarchy<HpOwner>();
                if (aHpOwner && aHpOwner.ValidTarget)
                {
                    aPlayer.Player.Hit(aHpOwner.Entity);
                    mCrucialAction?.Invoke(Controller.Target);
                }
            }
        }

        #endregion
        #region ballabout... methods

        public override bool FindFilter(GameObject theTarget)
        {
            var aPlayer = Controller;

            if (!aPlayer)
                return false;

            // Reachability is checked against MiningRange before deferring to the base filter.
            if (!aPlayer.CheckTragetReachable(theTarget, aPlayer.MiningRange))
                return false;

            return base.FindFilter(theTarget);
        }

        #endregion
        #region JobBehaviour implementations

        public override bool CheckTarget(GameObject theTarget)
        {
            if (!theTarget || !theTarget.activeSelf)
                return false;

            var aPlayer = Controller;
            if (!aPlayer)
                return false;

            // Rejects objects outside the controller's view band for the target's y position
            // before the base checks run.
            if (!aPlayer.IsTargetInViewBand(theTarget.transform.position.y, 1.0f, 5.0f))
                return false;

            return base.CheckTarget(theTarget);
        }

        public override bool CheckTarget(Rpgs.Entity theTarget)
        {
            return theTarget.EntityType == EntityType.Rock;
        }

        /// <summary>
        /// Turns toward the target first. If the pick cannot be selected, a log message is flown
        /// and no action starts.
        /// </summary>
        protected override bool StartInteractAction()
        {
            var aPlayer = Controller;
            aPlayer.LookAtTarget();
            if (!aPlayer.Player.SelectPickTool())
            {
                var aPlayerBehaviour = Controller ? Controller.Behaviour : null;
                if (aPlayerBehaviour)
                {
                    aPlayerBehaviour.FlyMsgTextId(Kernel.Config.GameLog.PlayerMustUsePick.MessageId);
                }
                return false;
            }

            return aPlayer.StartAction(GetGlobalActionId((byte)Action.Interact), ActorAnimator.AnimationId.pickAxeBlowWall);
        }

        #endregion
    }
}
