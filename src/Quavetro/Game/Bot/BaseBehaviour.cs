/*
 * Defines the common action set of a bot: reactions to being hit, dying and being resurrected,
 * idling and pausing, plus the choice of which of them to run. Initialize must run first, since it
 * resolves the layer indices and registers each action callback with the Ai under a global id
 * derived from the local enum value. The Ai then asks GenerateSpecialAction for forced reactions
 * driven by its Dying, ShowGettingHit and Resurrected flags, and GeneratePassiveAction for
 * everything else. OnActionStop clears those flags again so a reaction is not repeated, and
 * OnTargetChanged moves the Bound object to a layer matching the kind of target.
 */
using System;
using UnityEngine;
using Spine;


using Quavetro.Game.Base;
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Bot
{
    public class BaseBehaviour : AiBehaviour
    {
        #region Declaration
        /// <summary>
        /// Local action ids; Begin and GettingHit share 0, so the values run from 0 to 7 and End
        /// equals 8, the count GetActionCount reports.
        /// </summary>
        public enum Action : byte
        {
            Begin = 0,
            
            GettingHit = 0,
            
            Deathbed,
            
            Resurrection,
            
            Idle,

            Walk,

            MoveLeft,

            MoveRight,

            Pause,
            
            End,
        }
        
        /// <summary>
        /// Layer indices resolved by name in Initialize; Unity returns -1 for a name with no
        /// defined layer, and OnTargetChanged compares against these values.
        /// </summary>
        private int mLayerMob4Pawn;
        private int mLayerMob4Building;
        private int mLayerPawn;
        private int mLayerBuilding;
        #endregion Declaration
        
        #region Initialization
        public BaseBehaviour() : base() { }
        #endregion Initialization

        #region Behaviour
        public override byte GetActionCount()
        {
            // Matches Action.End, so every local id from 0 to 7 gets its own global id.
            return 8;
        }
        
        public override void Initialize()
        {
            mLayerMob4Pawn = LayerMask.NameToLayer("Mob4Pawn");
            mLayerMob4Building = LayerMask.NameToLayer("Mob4Building");
            mLayerPawn = LayerMask.NameToLayer("Pawns");
            mLayerBuilding = LayerMask.NameToLayer("Buildings");

            // Ai is read once into a local so each check and call below uses the same reference.
            var aAi = Ai;
            if (aAi != null)
            {
                aAi.AddAction(GetGlobalActionId((byte)Action.GettingHit), GettingHitAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.Deathbed), DeathbedAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.Resurrection), ResurrectionAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.Idle), IdleAction);
                aAi.AddAction(GetGlobalActionId((byte)Action.Pause), PauseAction);
            }

            if (mParent != null)
            {
                // Idle and the move behaviour's walk action go into the parent's random pool,
                // which GeneratePassiveAction falls back to when nothing else applies.
                mParent.AddRandomAction(GetGlobalActionId((byte)Action.Idle));
                if (aAi != null)
                {
                    mParent.AddRandomAction(aAi.GetBehaviour<MoveBehaviour>().WalkActionId);
                }
            }
        }

        public override void OnActionStop(byte theLocalActionId)
        {
            var aAi = Ai;
            if (aAi != null)
            {
                // GettingHit and Resurrection clear the flag that made GenerateSpecialAction
                // choose them, otherwise the same reaction would be generated again; a finished
                // Deathbed instead turns off the bound and hands over to the actor's Die.
                var aAction = (Action)theLocalActionId;
                if (aAction == Action.GettingHit)
                {
                    aAi.ShowGettingHit = false;
                }
                else if (aAction == Action.Deathbed)
                {
                    aAi.BoundActive = false;
                    aAi.Behaviour.Actor.Die();
                }
                else if (aAction == Action.Resurrection)
                {
                    aAi.Resurrected = false;
                }
            }
        }

        public override bool CanStopAction()
        {
            return false;
        }
        
        public override bool GenerateSpecialAction(out byte theActionId)
        {
            // Undefined is returned through the out value whenever no reaction applies.
            theActionId = (byte)AiBehaviour.Action.Undefined;
            
            var aAi = Ai;
            if (aAi != null)
            {
                // Checked in priority order, dying before a hit reaction before resurrection,
                // since each branch returns at once.
                if (aAi.Dying)
                {
                    theActionId = GetGlobalActionId((byte)Action.Deathbed);
                    return true;
                }
                else if (aAi.ShowGettingHit)
                {
                    theActionId = GetGlobalActionId((byte)Action.GettingHit);
                    return true;
                }
                if (aAi.Resurrected)
                {
                    theActionId = GetGlobalActionId((byte)Action.Resurrection);
                    return true;
                }
            }
            
            return false;
        }
        
        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var aAi = Ai;
            if (aAi != null)
            {
                // While the simple AI holds a target, the bot pauses instead of wandering.
                if (aAi.SimpleAi?.Target != null)
                {
                    theActionId = GetGlobalActionId((byte)Action.Pause); 
                    return true;
                }
                
                if (aAi.Contact != null)
                {
                    // Steps toward the side the contact is on; a contact at exactly the same x
                    // takes the StepLeft branch.
                    if (aAi.Contact.transform.position.x > aAi.Position.x)
                    {
                        theActionId = aAi.GetBehaviour<MoveBehaviour>().GetGlobalActionId((byte)MoveBehaviour.Action.StepRight); 
                        return true;
                    }

                    theActionId = aAi.GetBehaviour<MoveBehaviour>().GetGlobalActionId((byte)MoveBehaviour.Action.StepLeft);
                    return true;
                }
            }
            
            if (mParent != null)
            {
                return mParent.GenerateRandomAction(out theActionId);
            }

            // Only reached when there is no parent to supply a random action.
            theActionId = (byte)AiBehaviour.Action.Undefined;
            return false;
        }

        public override bool CaptureTarget(GameObject theTarget, out bool theResult)
        {
            var aAi = Ai;
            if (aAi != null && theTarget != null && theTarget.transform != null)
            {
                // Only horizontal distance counts, strictly below VisibleRange: with the bot at
                // x=5 and VisibleRange 10, a target at x=12 (distance 7) is captured and one at
                // x=15 (distance 10) is not.
                theResult = Mathf.Abs(theTarget.transform.position.x - aAi.Position.x) < aAi.VisibleRange;
                // True means the check could be made, with the answer in theResult; false means
                // the Ai or target was missing.
                return true;
            }

            theResult = false;
            return false;
        }
        
        public override bool FindTarget(out GameObject target)
        {
            target = null;
            if (Ai == null)
            {
                return false;
            }

            // Nearest object carrying either tag; if CanCaptureTarget rejects it, target stays set
            // but false is returned.
            target = Ai.FindNearestTargetByTag(new string[] { "attack", "Pawn" });
            return Ai.CanCaptureTarget(target);
        }

        public override void OnTargetChanged(GameObject theTarget)
        {
            var aAi = Ai;
            if (aAi != null && theTarget != null && theTarget.gameObject != null)
            {
                // The Bound layer follows the target kind: pawn targets switch it to Mob4Pawn,
                // building targets to Mob4Building, any other layer leaves it unchanged, and it is
                // only written when it differs.
                if (theTarget.gameObject.layer == mLayerPawn)
                {
                    if (aAi.Bound != null && aAi.Bound.layer != mLayerMob4Pawn)
                    {
                        aAi.Bound.layer = mLayerMob4Pawn;
                    }
                }
                if (theTarget.gameObject.layer == mLayerBuilding)
                {
                    if (aAi.Bound != null && aAi.Bound.layer != mLayerMob4Building)
                    {
                        aAi.Bound.layer = mLayerMob4Building;
                    }
                }
            }
        }
        #endregion Behaviour

        #region Actions
        protected bool GettingHitAction()
        {
            var aAi = Ai;
            if (aAi == null)
            {
                return false;
            }
            
            // A random entry of the hit animations is played for each hit.
            var aAnimation = Randomizer.GetOne(ActorAnimator.HitAnimations);
            return aAi.StartAction(GetGlobalActionId((byte)Action.GettingHit), aAnimation);
        }

        protected bool DeathbedAction()
        {
            var aAi = Ai;
            if (aAi == null)
            {
                return false;
            }

            var aAnimation = ActorAnimator.AnimationId.deathBack;
            if (aAi.StartAction(GetGlobalActionId((byte)Action.Deathbed), aAnimation) == false)
            {
                Debug.Log(string.Format("Invalid Action Animation '{0}' Game Object '{1}'", aAnimation, aAi.gameObject.name));
                return false;
            }
            
            // TriggerActive is cleared only once the death animation has actually started.
            aAi.TriggerActive = false;
            return true;
        }

        protected bool ResurrectionAction()
        {
            var aAi = Ai;
            if (aAi == null)
            {
                return false;
            }
            var aAnimation = ActorAnimator.AnimationId.recoveryBack;
            
            return aAi.StartAction(GetGlobalActionId((byte)Action.Resurrection), aAnimation);
        }

        protected bool IdleAction()
        {
            var aAi = Ai;
            if (aAi == null)
            {
                return false;
            }

            var aAnimation = Randomizer.GetOne(ActorAnimator.IdleAnimations);
            return aAi.StartAction(GetGlobalActionId((byte)Action.Idle), aAnimation);
        }

        protected bool PauseAction()
        {
            var aAi = Ai;
            if (aAi == null)
            {
                return false;
            }
            // Uses the StartAction overload taking a 0.1 float in place of an animation.
            return aAi.StartAction(GetGlobalActionId((byte)Action.Pause), 0.1f);
        }
        #endregion
    }
}
