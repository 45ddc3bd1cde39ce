/*
 * Lets the player collect fruit from plants. While the use button is held and a target qualifies,
 * it issues an interact command, then supplies a turn, the collect action and a turn back as the
 * controller asks for actions on contact. A target passes three tests in turn: reach within the
 * controller's CollectRange, the view-band height test, and the plant-type rule in the Entity
 * overload of CheckTarget. When the interact action starts, the plant behind the target's HpOwner
 * is collected and the crucial-action callback receives the target. Initialize must run once the
 * stack already holds its TurnBehaviour, because the turn-back id is read from it there.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Quavetro.Game.Actors;
using Quavetro.Game.Flora;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Players
{
    public class CollectingBehaviour : InteractBehaviour
    {
        /// <summary>
        /// Turn-back action id read from the TurnBehaviour in Initialize, or Byte.MaxValue when the
        /// stack has none; that value makes GenerateActionOnContact report no action instead of a
        /// turn back.
        /// </summary>
        protected byte mTurnBackActionId;
/// <summary>
/// 初始化采集对象标签
/// </summary>
        public CollectingBehaviour()
        {
            // Sets the tag list used by the inherited target search; "use" is the only entry.
            mTargetTags = new string[] { "use" };
        }
/// <summary>
/// 重写初始化函数
/// </summary>
        public override void Initialize()
        {
            PlayerController controller = Controller;

            if (controller != null)
            {
                // Interact is bound to InteractAction; the action the interact command is
                // registered with depends on whether the stack holds a TurnBehaviour.
                controller.AddAction(GetGlobalActionId((byte)Action.Interact),
                    new PlayerController.Action(InteractAction));

                TurnBehaviour behaviour = mParent.GetBehaviour<TurnBehaviour>();
                if (behaviour != null)
                {
                    // With a TurnBehaviour, the command is registered with the turn-back action id
                    // rather than with Interact.
                    mTurnBackActionId = behaviour.TurnBackActionId;
                    controller.AddCommand(GetGlobalCommandId((byte)Command.InteractCommand),
                        mTurnBackActionId);
                }
                else
                {
                    // Without one, Byte.MaxValue marks that there is no turn back, and the command
                    // is registered with Interact directly.
                    mTurnBackActionId = Byte.MaxValue;
                    controller.AddCommand(GetGlobalCommandId((byte)Command.InteractCommand),
                        GetGlobalActionId((byte)Action.Interact));
                }
            }
        }
        /// <summary>
        /// 可以停止动作
        /// </summary>
        public override bool CanStopAction(byte theLocalActionId)
        {
            // Collecting may always be stopped; BehaviourStack.CanStopAction passes this answer on
            // for the Interact id.
            return true;
        }
/// <summary>
/// 产生上下文命令
/// </summary>
        public override bool GenerateCommand(out byte theCommandId)
        {
            // Byte.MaxValue is the no-command value left in the out parameter when false is
            // returned.
            theCommandId = Byte.MaxValue;
            // 判断交互按键和有没有范围内最近的物体
            if (Kernel.InputModule.GetButton(RewiredActions.Use) &&
                IsAvailableTarget())
            {
                // The target is refreshed only after both checks pass, so the command is issued
                // against the current nearest target.
                RefreshTarget();        // 刷新目标
                theCommandId = GetGlobalCommandId((byte)Command.InteractCommand);   // 产生一个交互命令
                return true;
            }

            return false;
        }
/// <summary>
/// 查找可用目标的筛选条件函数
/// </summary>
        public override bool FindFilter(GameObject theTarget)
        {
            PlayerController controller = Controller;
            if (controller == null)
            {
                return false;
            }

            // Objects outside the controller's CollectRange are rejected before the base filter
            // runs.
            if (controller.CheckTragetReachable(theTarget, controller.CollectRange) == false)
            {
                return false;
            }
            // 可交互标签
            return base.FindFilter(theTarget);
        }
/// <summary>
/// 检查目标合法性
/// </summary>
        public override bool CheckTarget(GameObject theTarget)
        {
            // Null, destroyed or inactive objects are rejected first, so their transform is never
            // read.
            if (theTarget == null || theTarget.activeSelf == false)
                return false;

            PlayerController controller = Controller;
            if (controller == null)
            {
                return false;
            }

            // The target's height is tested against the controller's view band; the base check
            // runs only after this passes.
            if (controller.IsTargetInViewBand(theTarget.transform.position.y,
                1f, 5f) == false)
            {
                return false;
            }

            return base.CheckTarget(theTarget);
        }
/// <summary>
/// 检查是否是有效果实对象
/// </summary>
        public override bool CheckTarget(Quavetro.Game.Rpgs.Entity theTarget)
        {
            // Only plant entities that are still valid targets get past this test.
            if (theTarget.EntityType != EntityType.Plant || theTarget.ValidTarget == false)
            {
                return false;
            }

            Flora.Plant plant = theTarget as Flora.Plant;
            if (plant == null || plant.Type == PlantType.Cutting)   // 必须是可拾取的果实
            {
                return false;
            }

            // A Collecting plant counts only at Level 2 and a Picking plant always does; any other
            // type falls through to false.
            switch (plant.Type)
            {
                case PlantType.Cutting:
                    return false;

                case PlantType.Collecting:
                    return plant.Level == 2;

                case PlantType.Picking:
                    return true;
            }

            return false;
        }
/// <summary>
/// 重写上下文命令 如果需要转身 >> 转身  不需要转身 >> 交互->转身回来  交互->什么也不做动作
/// </summary>
        protected override bool GenerateActionOnContact(out byte theActionId)
        {
            // Chooses the next action while in contact with the target. Because IsTurnRequires
            // returns true, a typical run goes like this. Before turning, TurnActionId is chosen.
            // Once turned, Interact is chosen while mInteractCompleted is false and the target
            // still passes CheckTarget. After that the turn-back id is chosen, or false is
            // returned when that id is Byte.MaxValue.
            PlayerController controller = Controller;

            if (this.IsTurnRequires())    // 需要转身
            {
                if (controller.Turned)     // 已转身
                {
                    if (mInteractCompleted == false &&
                        CheckTarget(controller.Target))
                    {
                        theActionId = GetGlobalActionId((byte)Action.Interact);
                        return true;
                    }

                    theActionId = mTurnBackActionId;
                    return theActionId != Byte.MaxValue;
                }
                else     // 未转身
                {
                    // Without a TurnBehaviour the turn is skipped, and Interact is chosen directly
                    // if the target qualifies.
                    TurnBehaviour turn = mParent.GetBehaviour<TurnBehaviour>();
                    if (turn != null)
                    {
                        theActionId = turn.TurnActionId;
                        return true;
                    }

                    if (mInteractCompleted == false &&
                        CheckTarget(controller.Target))
                    {
                        theActionId = GetGlobalActionId((byte)Action.Interact);
                        return true;
                    }
                }
            }
            else        // 无需转身
            {
                // This class's IsTurnRequires returns true, so this branch runs only if an
                // override returns false.
                if (controller.Turned)     // 已转身
                {
                    theActionId = mParent.GetBehaviour<TurnBehaviour>().TurnBackActionId;
                    return true;
                }

                if (mInteractCompleted == false &&
                    CheckTarget(controller.Target))
                {
                    theActionId = GetGlobalActionId((byte)Action.Interact);
                    return true;
                }
            }

            return base.GenerateAction(out theActionId);
        }

        public override bool IsTurnRequires()
        {
            return true;
        }
/// <summary>
/// 开始交互动作
/// </summary>
        protected override bool StartInteractAction()
        {
            // Starts the Interact action with the collect animation; the controller's result is
            // passed back unchanged.
            return Controller.StartAction(GetGlobalActionId((byte)Action.Interact),
                ActorAnimator.AnimationId.collect);
        }
        public override void OnActionStart(byte theLocalActionId)
        {
            PlayerController controller = Controller;
            if (controller == null)
            {
                return;
            }

            // Only the Interact action triggers collection, and it does so when the action starts.
            Action action = (Action)theLocalActionId;
            switch (action)
            {
                case Action.Interact:
                    OnInteractAction();
                    break;
            }
        }
        private void OnInteractAction()     // 拾取果实
        {
            PlayerController controller = Controller;
            if (controller == null)
            {
                return;
            }

            GameObject target = controller.Target;
            if (target == null)
            {
                return;
            }

            // The HpOwner may sit on the target itself or on one of its ancestors, so a target
            // that is a child object still resolves to its owner.
            HpOwner owner = target.GetComponent<HpOwner>();
            if (owner == null)
            {
                owner = target.GetComponentInParent<HpOwner>();
                if (owner == null)
                {
                    return;
                }
            }

            // Collection goes through the plant's own behaviour; non-plant entities and plants
            // without a behaviour are ignored.
            Flora.Plant plant = owner.Entity as Flora.Plant;
            if (plant == null || plant.Behaviour == null)
            {
                return;
            }

            // 统一采集
            plant.Behaviour.Collect();

            // The callback fires only after Collect has run on the plant.
            if (mCrucialAction != null)
            {
                mCrucialAction(controller.Target);      // 触发交互动作回调
            }
        }
    }
}
