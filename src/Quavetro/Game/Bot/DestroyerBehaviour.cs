/*
 * Makes a bot go after buildings while it stands on land its bot does not own.
 * GeneratePassiveAction picks and caches the nearest valid building and walks toward it; once the
 * Ai's target is a building, GenerateAction chooses between catching up through the move behaviour
 * and attacking. AttackAction starts the swing and clears mAttack, and the damage is then applied
 * once, either by the "hit" animation event or, if that never fired, when the attack completes.
 */
using System;
using UnityEngine;

using Engine.Components.Extenstions;

using Quavetro.Game.Base;
using Quavetro.Game.Actors;
using Quavetro.Game.Session;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Bot
{
    public class DestroyerBehaviour : AiBehaviour
    {
        #region Declaration
        /// <summary>
        /// Local ids: Attack is 0 and MoveToBuilding 1, so End is 2, matching GetActionCount.
        /// </summary>
        public enum Action : byte
        {
            Begin = 0,

            Attack = 0,

            MoveToBuilding,

            End,
        }

        /// <summary>
        /// Building chosen by GeneratePassiveAction and read by MoveToBuilding; it is kept across
        /// calls and only replaced when null or no longer a valid target.
        /// </summary>
        protected Rpgs.HpOwner mBuilding;

        /// <summary>
        /// True once the current attack has dealt its hit; AttackAction resets it, and both
        /// OnAnimationEvent and OnActionComplete check it so one swing deals damage at most once.
        /// </summary>
        protected bool mAttack;
        #endregion Declaration

        #region Initialization
        public DestroyerBehaviour() : base() { }
        #endregion Initialization

        #region Behaviour
        public override byte GetActionCount()
        {
            return 2;
        }

        public override void Initialize()
        {
            var aAi = Ai;
            if (aAi != null)
            {
                aAi.AddAction(GetGlobalActionId((byte)Action.Attack), AttackAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.MoveToBuilding), MoveToBuilding);
            }
        }
        
        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = (byte)AiBehaviour.Action.Undefined;
            var aAi = Ai;
            if (aAi != null && aAi.transform != null && aAi.Target != null && aAi.Target.transform != null 
                && aAi.Target.CompareTag("Buildings"))
            {
                // Catch up when farther than AttackDistance and not touching: bot at x=10,
                // building at x=20, AttackDistance 4 gives 10 > 4 and a catch; a building at x=13
                // gives distance 3 and an attack.
                if (Mathf.Abs(aAi.Target.transform.position.x - aAi.Position.x) > aAi.AttackDistance
                    && !aAi.TargetContact)
                {
                    theActionId = aAi.GetBehaviour<MoveBehaviour>().CatchActionId;
                }
                else
                {
                    theActionId = GetGlobalActionId((byte) Action.Attack);
                }
                
                // Any building target yields an action; other targets return false with Undefined.
                return true;
            }

            return false;
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var aAi = Ai;
            // Building hunting happens only on land the bot does not own.
            if (aAi != null && aAi.Bot != null && !aAi.Bot.OwnsLand(sceneLoader.CurrentLand))
            {
                // An engaged simple AI takes precedence, so the inherited passive choice is used.
                if (aAi.SimpleAi?.Target != null)
                {
                    return base.GeneratePassiveAction(out theActionId);
                }
                
                if (mBuilding == null)
                {
                    var aBuildingObject = aAi.FindNearestTargetByTag("Buildings");
                    if (aBuildingObject != null)
                    {
                        mBuilding = aBuildingObject.GetComponent<HpOwner>();
                    }
                }
                
                // An invalid cached building is replaced by a fresh nearest-building query until a
                // valid one is found or the query returns null.
                while (mBuilding != null)
                {
                    if (mBuilding.ValidTarget)
                    {
                        theActionId = GetGlobalActionId((byte)Action.MoveToBuilding);
                        return true;
                    }
                    
                    var aBuildingObject = aAi.FindNearestTargetByTag("Buildings");
                    mBuilding = aBuildingObject != null ? aBuildingObject.GetComponent<HpOwner>() : null;
                }
            }
            
            // Reached when no valid building exists or the land is owned.
            return base.GeneratePassiveAction(out theActionId);
        }
        
        public override bool FindTarget(out GameObject theTarget)
        {
            var aAi = Ai;
            if (aAi != null && aAi.Bot != null && !aAi.Bot.OwnsLand(sceneLoader.CurrentLand))
            {
                theTarget = aAi.FindNearestTargetByTag("Buildings");
                return aAi.CanCaptureTarget(theTarget);
            }
            
            theTarget = null;
            return false;
        }
        
        public override void OnActionComplete(byte theLocalActionId)
        {
            var aAi = Ai;
            if(aAi == null)
            {
                return;
            }

            var aAction = (Action)theLocalActionId;
            if (aAction == Action.Attack)
            {
                // Covers an attack whose animation raised no hit event: the damage is applied here
                // instead, on the HpOwner found in the target's hierarchy.
                if (mAttack == false)
                {
                    var aTarget = aAi.Target.GetComponentInHeirarchy<HpOwner>();
                    if (aTarget != null && aTarget.ValidTarget)
                    {
                        aAi.Behaviour.Actor.Hit(aTarget.Entity);
                        mAttack = true;
                    }
                }
            }
        }

        public override void OnAnimationEvent(ActorAnimator theAnimator, string theEvent)
        {
            var aAi = Ai;
            if(aAi == null)
            {
                return;
            }

            // The first hit event of a swing deals damage; later ones are ignored until
            // AttackAction resets mAttack.
            if (theEvent == "hit" && !mAttack)
            {
                var aTarget = aAi.Target.GetComponentInHeirarchy<HpOwner>();
                if (aTarget != null && aTarget.ValidTarget)
                {
                    aAi.Behaviour.Actor.Hit(aTarget.Entity);
                    mAttack = true;
                }
            }
        }
        #endregion Behaviour

        #region Actions
        protected bool AttackAction()
        {
            var aAi = Ai;
            if (aAi == null || aAi.Target == null)
            {
                return false;
            }

            // Here the HpOwner must sit on the target object itself, while the damage code
            // searches its hierarchy.
            var aTarget = aAi.Target.GetComponent<HpOwner>();
            if (aTarget == null || !aTarget.ValidTarget)
            {
                return false;
            }

            aAi.LookAtTarget();
            var aAnimation = aAi.Animator.GetAttackAnimation();
            
            // The animation path is kept only when skeleton animation is disabled; otherwise, or
            // if starting with the animation fails, the action is started through the overload
            // taking 1.00f.
            if (aAi.StartAction(GetGlobalActionId((byte)Action.Attack), aAnimation) && aAi.SkeletonAnimationEnabled == false)
            {
                aAi.LookAtTarget();
                mAttack = false;
                return true;
            }
            
            if (aAi.StartAction(GetGlobalActionId((byte)Action.Attack), 1.00f))
            {
                aAi.LookAtTarget();
                mAttack = false;
                return true;
            }
            
            return false;
        }

        protected bool MoveToBuilding()
        {
            var aAi = Ai;
            if (aAi == null || mBuilding == null || !mBuilding.ValidTarget)
            {
                return false;
            }
            
            // The destination is half VisibleRange from the bot toward the building, not the
            // building itself: bot at x=10, VisibleRange 8, building at x=3 gives x=6; a building
            // at the same x counts as on the right.
            float aPositionX = mBuilding.transform.position.x;
            if (aPositionX < aAi.Position.x)
            {
                aPositionX = aAi.Position.x - aAi.VisibleRange / 2.00f;
            }
            else
            {
                aPositionX = aAi.Position.x + aAi.VisibleRange / 2.00f;
            }
            
            return aAi.MoveTo(GetGlobalActionId((byte)Action.MoveToBuilding), aPositionX,
                            aAi.ProcessMoveAnimation(ActorAnimator.AnimationId.Walk), true);
        }
        #endregion Actions
    }
}
