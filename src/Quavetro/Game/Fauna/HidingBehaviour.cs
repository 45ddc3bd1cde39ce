/*
 * Lets a creature flee to a refuge, vanish into it, wait, and come back out. Active decisions
 * choose Move2Refuge while a refuge is within VisibleRange and Lurk once it is within one unit.
 * Lurk sets mInRefuge, after which active decisions choose WaitInRefuge and passive ones choose
 * Appear, which clears the refuge. OnActionStop completes each transition by toggling the HpOwner,
 * the Behaviour's Hidden flag and, in multiplayer, the creature's hidden state. Refuges come from
 * TryFindRefunge, which finds none here and is overridden by subclasses.
 */
using UnityEngine;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Fauna
{
    public class HidingBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            Begin = 0,
            Move2Refuge = 0,
            Lurk,
            WaitInRefuge,
            Appear,
            End,
        }

        /// <summary>
        /// True from a successful Lurk start until a successful Appear start.
        /// </summary>
        protected bool mInRefuge;
        /// <summary>
        /// Refuge chosen by GenerateAction; it is kept across decisions until Appear clears it.
        /// </summary>
        protected Transform mRefunge;
        /// <summary>
        /// Length passed to the float overload of StartAction for each WaitInRefuge action.
        /// </summary>
        private const float sWaitInRefugeDuration = 5.0f;

        public HidingBehaviour()
        {
        }

        public override byte GetActionCount()
        {
            return (byte)HidingBehaviour.Action.End;
        }

        public override void Initialize()
        {
            CreatureAI nowAi = Ai;
            if(nowAi != null)
            {
                nowAi.AddAction(GetGlobalActionId((byte)Action.Lurk), new CreatureAI.Action(LurkAction));
                nowAi.AddAction(GetGlobalActionId((byte)Action.Move2Refuge), new CreatureAI.Action(Move2RefugeAction));
                nowAi.AddAction(GetGlobalActionId((byte)Action.WaitInRefuge), new CreatureAI.Action(WaitInRefugeAction));
                nowAi.AddAction(GetGlobalActionId((byte)Action.Appear), new CreatureAI.Action(AppearAction));
            }
        }

        public override void BeforeActionStart(byte theLocalActionId)
        {
            base.BeforeActionStart(theLocalActionId);

            CreatureAI nowAi = Ai;
            if (nowAi != null)
            {
                Action action = (Action)theLocalActionId;
                switch(action)
                {
                    case Action.Move2Refuge:
                        // Fleeing to the refuge uses mover animation 1 and RunSpeed, set after the
                        // base call.
                        nowAi.MoverAnimationIndex = 1;
                        nowAi.Mover.Speed = nowAi.RunSpeed;
                        break;
                }
            }
        }

        public override void OnActionStop(byte theLocalActionId)
        {
            CreatureAI nowAi = Ai;
            if(nowAi==null)
            {
                return;
            }
            // The hiding side effects are applied when Lurk or Appear stops, not when it starts,
            // so they take effect after the disappear or appear animation.
            HpOwner hpOwner = nowAi.GetComponent<HpOwner>();
            switch((Action)theLocalActionId)
            {
                case Action.Lurk:
                    if(hpOwner!=null)
                    {
                        hpOwner.enabled = false;
                    }
                    if(nowAi.Behaviour!=null)
                    {
                        nowAi.Behaviour.Hidden = true;
                        if(Kernel.GameSession.IsMultiplayer)
                        {
                            Kernel.Multiplayers.HideCreature(nowAi.Creature, true);
                        }
                    }
                    break;
                case Action.Appear:
                    if (hpOwner != null)
                    {
                        hpOwner.enabled = true;
                    }
                    if (nowAi.Behaviour != null)
                    {
                        nowAi.Behaviour.Hidden = false;
                        if (Kernel.GameSession.IsMultiplayer)
                        {
                            Kernel.Multiplayers.HideCreature(nowAi.Creature, false);
                        }
                    }
                    break;
            }
        }

        //------------------------------------------------------------
        protected virtual bool TryFindRefunge(out Transform theRefunge)
        {
            // There is no refuge by default, so without an override GenerateAction never starts
            // hiding.
            theRefunge = null;
            return false;
        }

        //------------------------------------------------------------
        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = 255;
            CreatureAI nowAi = Ai;
            if (nowAi == null)
            {
                return false;
            }

            // While hidden, active decisions only ever produce WaitInRefuge.
            if(mInRefuge)
            {
                theActionId = GetGlobalActionId((byte)Action.WaitInRefuge);
                return true;
            }

            if(mRefunge != null)
            {
                // Squared distances in the XY plane are used, so comparing against 1.0 means a
                // distance under 1 unit. With VisibleRange 4 the limit is 16: a refuge 3 away (9)
                // gives Move2Refuge, and one 0.5 away (0.25) gives Lurk.
                float distanceToRefuge = ((Vector2)mRefunge.position - nowAi.Position).sqrMagnitude;
                if (distanceToRefuge < 1.0f)
                {
                    theActionId = GetGlobalActionId((byte)Action.Lurk);
                    return true;
                }
                else if (distanceToRefuge < nowAi.VisibleRange * nowAi.VisibleRange)
                {
                    theActionId = GetGlobalActionId((byte)Action.Move2Refuge);
                    return true;
                }
            }

            Transform newRefunge;
            // A new search runs only when no refuge is held, so a held refuge that has fallen out
            // of VisibleRange makes the method return false instead of looking for a closer one.
            if(mRefunge == null && TryFindRefunge(out newRefunge))
            {
                float distanceToRefuge = ((Vector2)newRefunge.position - nowAi.Position).sqrMagnitude;
                if (distanceToRefuge < 1.0f)
                {
                    // The refuge is stored only when it is close enough to act on.
                    mRefunge = newRefunge;
                    theActionId = GetGlobalActionId((byte)Action.Lurk);
                    return true;
                }
                else if (distanceToRefuge < nowAi.VisibleRange * nowAi.VisibleRange)
                {
                    mRefunge = newRefunge;
                    theActionId = GetGlobalActionId((byte)Action.Move2Refuge);
                    return true;
                }
            }
            
            return false;
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            CreatureAI nowAi = Ai;
            if(nowAi != null)
            {
                // Appear is offered whenever the creature is hidden; an unhidden creature has no
                // passive action here.
                if(mInRefuge)
                {
                    theActionId = GetGlobalActionId((byte)Action.Appear);
                    return true;
                }
            }
            theActionId = 255;
            return false;
        }

        //------------------------------------------------------------
        protected bool LurkAction()
        {
            CreatureAI nowAi = Ai;
            if(nowAi == null)
            {
                return false;
            }

            if(!nowAi.StartAction(GetGlobalActionId((byte)Action.Lurk), "disappear"))
            {
                return false;
            }
            // Refuge state is set only after the animation has started; trigger colliders are
            // turned off now, ahead of the hiding applied in OnActionStop.
            mInRefuge = true;
            nowAi.TriggerColliderEnabled = false;
            nowAi.ActiveObjectTriggerEnabled = false;

            return true;
        }

        protected bool WaitInRefugeAction()
        {
            CreatureAI nowAi = Ai;
            if(nowAi == null)
            {
                return false;
            }

            return nowAi.StartAction(GetGlobalActionId((byte)Action.WaitInRefuge), sWaitInRefugeDuration);
        }

        protected bool Move2RefugeAction()
        {
            CreatureAI nowAi = Ai;
            if(nowAi == null || mRefunge == null)
            {
                return false;
            }

            return nowAi.MoveTo(GetGlobalActionId((byte)Action.Move2Refuge), mRefunge.transform.position.x);
        }

        protected bool AppearAction()
        {
            CreatureAI ai = Ai;
            if(ai == null)
            {
                return false;
            }

            if(!ai.StartAction(GetGlobalActionId((byte)Action.Appear), "appear"))
            {
                return false;
            }

            // Clearing the refuge means the next hide needs a fresh TryFindRefunge search.
            mInRefuge = false;
            mRefunge = null;
            return true;
        }
    }
}
