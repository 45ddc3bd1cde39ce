/*
 * Defines the base class for player controller behaviours and the stack that owns them. Each
 * behaviour declares how many actions and commands it has. When it is added, BehaviourStack gives
 * it the next free contiguous range of global ids starting at 1, so the controller works with
 * single-byte global ids while each behaviour works with local ids from 0. The stack routes
 * controller events back by finding the behaviour whose range holds a global id and converting
 * that id to local. It asks behaviours in insertion order for commands and actions and takes the
 * first answer, and it broadcasts hits and target changes to all of them. Byte.MaxValue serves
 * throughout as the no-id value.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Players
{
    public class ControllerBehaviour
    {
        /// <summary>
        /// The base enums hold only Undefined, 255, which equals the Byte.MaxValue no-id value;
        /// subclasses declare their own Action and Command enums that hide these.
        /// </summary>
        public enum Action : byte
        {
            Undefined = 255
        }

        public enum Command : byte
        {
            Undefined = 255
        }

        public ControllerBehaviour()
        {
        }

        /// <summary>
        /// Set by BehaviourStack.AddBehaviour; local command 0 maps to this global id.
        /// </summary>
        public byte BeginCommandId
        {
            get { return mBeginCommandId; }
            set { mBeginCommandId = value; }
        }

        public byte BeginActionId
        {
            get { return mBeginActionId; }
            set { mBeginActionId = value; }
        }

        /// <summary>
        /// Null when the behaviour is in no stack, for example after BehaviourStack.Clear, which is
        /// why overrides test it before use.
        /// </summary>
        public PlayerController Controller
        {
            get { return mParent != null ? mParent.Controller : null; }
        }

        public BehaviourStack Parent
        {
            get { return mParent; }
            set { mParent = value; }
        }

        /// <summary>
        /// These counts size the id ranges and are read once, by AddBehaviour, so they must not
        /// change after the behaviour is added; the base class has none.
        /// </summary>
        public virtual byte GetCommandCount()
        {
            return 0;
        }

        public virtual byte GetActionCount()
        {
            return 0;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// 动作启动前调用
        /// </summary>
        public virtual void BeforeActionStart(byte theLocalActionId)
        {
        }

        /// <summary>
        /// 动作启动后调用
        /// </summary>
        public virtual void OnActionStart(byte theLocalActionId)
        {
        }

        /// <summary>
        /// 动作成功后调用
        /// </summary>
        public virtual void OnActionComplete(byte theLocalActionId)
        {
        }

        /// <summary>
        /// 动作停止后调用
        /// </summary>
        public virtual void OnActionStop(byte theLocalActionId)
        {
        }

        /// <summary>
        /// 尝试获取上下文命令
        /// </summary>
        public virtual bool GenerateCommand(out byte theCommandId)
        {
            // Base default for all four generators: nothing is produced, and Byte.MaxValue is left
            // in the out value.
            theCommandId = Byte.MaxValue;
            return false;
        }

        /// <summary>
        /// 尝试获取特殊动作
        /// </summary>
        public virtual bool GenerateSpecialAction(out byte theGlobalActionId)
        {
            theGlobalActionId = Byte.MaxValue;
            return false;
        }

        /// <summary>
        /// 尝试获取一般动作
        /// </summary>
        public virtual bool GenerateAction(out byte theActionId)
        {
            theActionId = Byte.MaxValue;
            return false;
        }

        /// <summary>
        /// 尝试获取被动动作
        /// </summary>
        public virtual bool GeneratePassiveAction(out byte theActionId)
        {
            theActionId = Byte.MaxValue;
            return false;
        }

        /// <summary>
        /// 尝试停止动作
        /// </summary>
        public virtual bool CanStopAction(byte theLocalActionId)
        {
            // The base default refuses to stop; BehaviourStack.CanStopAction returns this answer
            // for ids in this behaviour's action range.
            return false;
        }

        /// <summary>
        /// 被击中后调用
        /// </summary>
        public virtual void OnGetHit(IHit theHit)
        {
        }

        /// <summary>
        /// 命令打断后调用
        /// </summary>
        public virtual void OnCommandStart(byte theLocalCommandId)
        {
        }

        /// <summary>
        /// 命令完成后调用
        /// </summary>
        public virtual void OnCommandComplete(byte theLocalCommandId)
        {
        }

        /// <summary>
        /// 命令停止后调用
        /// </summary>
        public virtual void OnCommandStop(byte theLocalCommandId)
        {
        }

        /// <summary>
        /// 攻击/交互目标发生变化后调用
        /// </summary>
        public virtual void OnTargetChanged(GameObject theTarget)
        {
        }

        public virtual void OnAnimationStart(Quavetro.Game.Actors.ActorAnimator theAnimator,
            ActorAnimator.AnimationId theAnimationId)
        {
        }

        public virtual void OnAnimationEvent(Quavetro.Game.Actors.ActorAnimator theAnimator,
            string theEvent)
        {
        }

        public virtual void OnAnimationComplete(Quavetro.Game.Actors.ActorAnimator theAnimator,
            ActorAnimator.AnimationId theAnimationId)
        {
        }

        public virtual void OnAnimationStop(Quavetro.Game.Actors.ActorAnimator theAnimator,
            ActorAnimator.AnimationId theAnimationId)
        {
        }

        public byte GetGlobalCommandId(byte theLocalCommandId)
        {
            // Converts a local id to a global one. For example, begin 4 and local 1 give 5; the
            // byte cast makes the sum wrap modulo 256.
            return (byte)(mBeginCommandId + theLocalCommandId);
        }

        public byte GetGlobalActionId(byte theLocalActionId)
        {
            return (byte)(mBeginActionId + theLocalActionId);
        }

        public bool GetLocalCommandId(byte theGlobalCommandId, out byte theLocalCommandId)
        {
            // The reverse mapping works only inside the range. For example, begin 4 with 2
            // commands accepts 4 and 5, giving locals 0 and 1; any other id yields false and
            // Byte.MaxValue.
            if (HaveCommand(theGlobalCommandId))
            {
                theLocalCommandId = (byte)(theGlobalCommandId - mBeginCommandId);
                return true;
            }

            theLocalCommandId = Byte.MaxValue;
            return false;
        }

        public bool GetLocalActionId(byte theGlobalActionId, out byte theLocalActionId)
        {
            if (HaveAction(theGlobalActionId))
            {
                theLocalActionId = (byte)(theGlobalActionId - mBeginActionId);
                return true;
            }

            theLocalActionId = Byte.MaxValue;
            return false;
        }

        public bool HaveAction(byte theGlobalActionId)
        {
            // The range is half-open, [begin, begin + count), and its upper bound is computed as
            // an int, so a range ending at 255 is tested without wrapping.
            return theGlobalActionId >= mBeginActionId &&
                theGlobalActionId < mBeginActionId + GetActionCount();
        }

        public bool HaveCommand(byte theGlobalCommandId)
        {
            return theGlobalCommandId >= mBeginCommandId &&
                theGlobalCommandId < mBeginCommandId + GetCommandCount();
        }

        /// <summary>
        /// Owner and first global ids, all assigned by BehaviourStack.AddBehaviour.
        /// </summary>
        protected BehaviourStack mParent;
        protected byte mBeginCommandId;
        protected byte mBeginActionId;
    }

    /// <summary>
    /// 玩家控制器行为堆栈类，存储所有行为
    /// </summary>
    public class BehaviourStack
    {
        public BehaviourStack(PlayerController theController)
        {
            // The next free ids start at the constant 1, so global id 0 is never handed out.
            mController = theController;
            mEndCommandId = BeginCommandId;
            mEndActionId = BeginActionId;
        }

        public PlayerController Controller
        {
            get { return mController; }
        }

        /// <summary>
        /// 被动状态数
        /// </summary>
        public int PassiveStateCount
        {
            // Number of action ids handed out so far, since allocation starts at 1. For example,
            // behaviours with 2 and 3 actions leave mEndActionId at 6, which gives 5.
            get { return mEndActionId - 1; }
        }

        /// <summary>
        /// 添加行为
        /// </summary>
        public bool AddBehaviour(ControllerBehaviour theBehaviour)
        {
            // The same instance is refused a second time, so one object never holds two ranges.
            if (mBehaviours.Contains(theBehaviour))
            {
                return false;
            }

            // 为新的行为设置命令开始ID和动作开始ID
            theBehaviour.Parent = this;
            // Ranges are packed in call order. Starting from 1, a behaviour with 1 action gets [1]
            // and the next one, with 2 actions, gets [2, 3]. The byte sums wrap past 255.
            theBehaviour.BeginCommandId = mEndCommandId;
            mEndCommandId += theBehaviour.GetCommandCount();
            theBehaviour.BeginActionId = mEndActionId;
            mEndActionId += theBehaviour.GetActionCount();

            mBehaviours.Add(theBehaviour);

            return true;
        }

        /// <summary>
        /// 获取行为
        /// </summary>
        public TBehaviour GetBehaviour<TBehaviour>() where TBehaviour : ControllerBehaviour
        {
            // Returns the first behaviour in insertion order that is a TBehaviour, subclasses
            // included, or null when there is none.
            for (int cont = mBehaviours.Count, i = 0; i < cont; ++i)
            {
                TBehaviour obj = mBehaviours[i] as TBehaviour;
                if (obj != null)
                {
                    return obj;
                }
            }

            return default(TBehaviour);
        }

        /// <summary>
        /// 获取包含指定动作的行为
        /// </summary>
        public ControllerBehaviour GetBehaviourByAction(byte theActionId)
        {
            // Linear search in insertion order; the first range that holds the id decides the
            // owner.
            foreach (ControllerBehaviour behaviour in mBehaviours)
            {
                if (behaviour.HaveAction(theActionId))
                {
                    return behaviour;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取包含指定命令的行为
        /// </summary>
        public ControllerBehaviour GetBehaviourByCommand(byte theCommandId)
        {
            foreach (ControllerBehaviour behaviour in mBehaviours)
            {
                if (behaviour.HaveCommand(theCommandId))
                {
                    return behaviour;
                }
            }

            return null;
        }

        /// <summary>
        /// 清理行为
        /// </summary>
        public void Clear()
        {
            // Detaching every behaviour makes its Controller property return null, and id
            // allocation restarts at 1 for later AddBehaviour calls.
            for (int cont = mBehaviours.Count, i = 0; i < cont; ++i)
            {
                ControllerBehaviour target = mBehaviours[i];
                target.Parent = null;
            }

            mBehaviours.Clear();
            mRandomPassiveStates.Clear();

            mEndCommandId = BeginCommandId;
            mEndActionId = BeginActionId;
        }

        /// <summary>
        /// 添加随机被动动作
        /// </summary>
        public bool AddRandomPassiveAction(ControllerBehaviour theBehaviour, byte theActionId)
        {
            // Ids are accepted only from behaviours owned by this stack. The id is stored as
            // given, and adding it twice doubles its weight in the random pick.
            if (theBehaviour.Parent != this)
            {
                return false;
            }

            mRandomPassiveStates.Add(theActionId);

            return true;
        }

        /// <summary>
        /// 随机产生一个被动动作
        /// </summary>
        public bool GenerateRandomPassiveActionId(out byte theActionId)
        {
            theActionId = Byte.MaxValue;

            if (mRandomPassiveStates.Count == 0)
            {
                return false;
            }

            // The int overload of Random.Range excludes its upper bound, so the index always falls
            // inside the list.
            int index = UnityEngine.Random.Range(0, mRandomPassiveStates.Count);
            theActionId = mRandomPassiveStates[index];

            return true;
        }

        /// <summary>
        /// Call this after every AddBehaviour call, because behaviours look up siblings such as
        /// TurnBehaviour and register their global ids during Initialize.
        /// </summary>
        public void Initialize()     // 通知自己的每个行为进行初始化
        {
            for (int count = mBehaviours.Count, i = 0; i < count; ++i)
            {
                mBehaviours[i].Initialize();
            }
        }

        public void BeforeActionStart(byte theActionId)
        {
            // Each action lifecycle call takes a global id and forwards the local id to the
            // behaviour that owns it; an id owned by no behaviour is ignored.
            ControllerBehaviour behaviour = GetBehaviourByAction(theActionId);
            byte id;

            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out id))
            {
                behaviour.BeforeActionStart(id);
            }
        }

        public void OnActionStart(byte theActionId)
        {
            ControllerBehaviour behaviour = GetBehaviourByAction(theActionId);
            byte id;

            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out id))
            {
                behaviour.OnActionStart(id);
            }
        }

        public void OnActionComplete(byte theActionId)
        {
            ControllerBehaviour behaviour = GetBehaviourByAction(theActionId);
            byte id;

            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out id))
            {
                behaviour.OnActionComplete(id);
            }
        }

        public void OnActionStop(byte theActionId)
        {
            ControllerBehaviour behaviour = GetBehaviourByAction(theActionId);
            byte id;

            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out id))
            {
                behaviour.OnActionStop(id);
            }
        }

        /// <summary>
        /// 尝试获取上下文命令
        /// </summary>
        public bool GenerateCommand(out byte theCommandId)
        {
            // The first behaviour in insertion order that produces a command wins, so stack order
            // sets priority; the three action generators below follow the same rule.
            for (int count = mBehaviours.Count, i = 0; i < count; ++i)
            {
                if (mBehaviours[i].GenerateCommand(out theCommandId))
                {
                    return true;
                }
            }

            theCommandId = Byte.MaxValue;
            return false;
        }

        /// <summary>
        /// 尝试获取特殊动作
        /// </summary>
        public bool GenerateSpecialAction(out byte theActionId)
        {
            for (int count = mBehaviours.Count, i = 0; i < count; ++i)
            {
                if (mBehaviours[i].GenerateSpecialAction(out theActionId))
                {
                    return true;
                }
            }

            theActionId = Byte.MaxValue;
            return false;
        }

        /// <summary>
        /// 尝试获取一般动作
        /// </summary>
        public bool GenerateAction(out byte theActionId)
        {
            for (int count = mBehaviours.Count, i = 0; i < count; ++i)
            {
                if (mBehaviours[i].GenerateAction(out theActionId))
                {
                    return true;
                }
            }

            theActionId = Byte.MaxValue;
            return false;
        }

        /// <summary>
        /// 尝试获取被动动作
        /// </summary>
        public bool GeneratePassiveAction(out byte theActionId)
        {
            for (int count = mBehaviours.Count, i = 0; i < count; ++i)
            {
                if (mBehaviours[i].GeneratePassiveAction(out theActionId))
                {
                    return true;
                }
            }

            theActionId = Byte.MaxValue;
            return false;
        }

        /// <summary>
        /// 尝试停止动作
        /// </summary>
        public bool CanStopAction(byte theActionId)
        {
            // An id that no behaviour owns may always be stopped.
            ControllerBehaviour behaviour = GetBehaviourByAction(theActionId);
            byte id;

            if (behaviour != null && behaviour.GetLocalActionId(theActionId, out id))
            {
                return behaviour.CanStopAction(id);
            }

            return true;
        }

        /// <summary>
        /// 被击中后调用
        /// </summary>
        public void OnGetHit(IHit theHit)
        {
            // Hits go to every behaviour, not only to the owner of the current action.
            for (int count = mBehaviours.Count, i = 0; i < count; ++i)
            {
                mBehaviours[i].OnGetHit(theHit);
            }
        }

        /// <summary>
        /// 命令开始后调用
        /// </summary>
        public void OnCommandStart(byte theCommandId)
        {
            // Command callbacks are routed through the command ranges, in the same way action
            // callbacks use the action ranges.
            ControllerBehaviour behaviour = GetBehaviourByCommand(theCommandId);
            byte id;

            if (behaviour != null && behaviour.GetLocalCommandId(theCommandId, out id))
            {
                behaviour.OnCommandStart(id);
            }
        }

        /// <summary>
        /// 命令完成后调用
        /// </summary>
        public void OnCommandComplete(byte theCommandId)
        {
            ControllerBehaviour behaviour = GetBehaviourByCommand(theCommandId);
            byte id;

            if (behaviour != null && behaviour.GetLocalCommandId(theCommandId, out id))
            {
                behaviour.OnCommandComplete(id);
            }
        }

        /// <summary>
        /// 命令停止后调用
        /// </summary>
        public void OnCommandStop(byte theCommandId)
        {
            ControllerBehaviour behaviour = GetBehaviourByCommand(theCommandId);
            byte id;

            if (behaviour != null && behaviour.GetLocalCommandId(theCommandId, out id))
            {
                behaviour.OnCommandStop(id);
            }
        }

        /// <summary>
        /// 攻击/交互目标发生变化后调用
        /// </summary>
        public void OnTargetChanged(GameObject theTarget)
        {
            // Target changes are broadcast to every behaviour in insertion order.
            for (int count = mBehaviours.Count, i = 0; i < count; ++i)
            {
                mBehaviours[i].OnTargetChanged(theTarget);
            }
        }

        public void OnAnimationStart(Quavetro.Game.Actors.ActorAnimator theAnimator,
            ActorAnimator.AnimationId theAnimationId)
        {
            // Animation callbacks go to the behaviour that owns the controller's current ActionId,
            // whichever animation raised them.
            ControllerBehaviour behaviour = GetBehaviourByAction(mController.ActionId);
            if (behaviour != null)
            {
                behaviour.OnAnimationStart(theAnimator, theAnimationId);
            }
        }

        public void OnAnimationEvent(Quavetro.Game.Actors.ActorAnimator theAnimator,
            string theEvent)
        {
            ControllerBehaviour behaviour = GetBehaviourByAction(mController.ActionId);
            if (behaviour != null)
            {
                behaviour.OnAnimationEvent(theAnimator, theEvent);
            }
        }

        public void OnAnimationComplete(Quavetro.Game.Actors.ActorAnimator theAnimator,
            ActorAnimator.AnimationId theAnimationId)
        {
            ControllerBehaviour behaviour = GetBehaviourByAction(mController.ActionId);
            if (behaviour != null)
            {
                behaviour.OnAnimationComplete(theAnimator, theAnimationId);
            }
        }

        public void OnAnimationStop(Quavetro.Game.Actors.ActorAnimator theAnimator,
            ActorAnimator.AnimationId theAnimationId)
        {
            ControllerBehaviour behaviour = GetBehaviourByAction(mController.ActionId);
            if (behaviour != null)
            {
                behaviour.OnAnimationStop(theAnimator, theAnimationId);
            }
        }

        /// <summary>
        /// First global ids for both kinds; 0 stays unused.
        /// </summary>
        public const byte BeginCommandId = 1;
        public const byte BeginActionId = 1;
        protected PlayerController mController;
        /// <summary>
        /// The insertion order of this list is the priority order for generation and for lookups.
        /// </summary>
        protected List<ControllerBehaviour> mBehaviours = new List<ControllerBehaviour>();
        /// <summary>
        /// Global action ids that the random passive pick chooses from; duplicates are allowed.
        /// </summary>
        protected List<byte> mRandomPassiveStates = new List<byte>();
        /// <summary>
        /// Next free ids, one past the last allocated range.
        /// </summary>
        protected byte mEndCommandId;
        protected byte mEndActionId;
    }
}
