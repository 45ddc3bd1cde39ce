/*
 * Drives a creature that seeks out and attacks buildings. Passive decisions find the nearest valid
 * HpOwner tagged "Buildings" and step toward it with MoveToBuilding, while FindTarget and
 * CaptureTarget let the CreatureAI adopt a building as its target. Active decisions then close the
 * distance with ComeUp and alternate series of Attack actions with Wait pauses. Damage goes
 * through AttackTarget once per Attack action, either at the "hit" animation event or on
 * completion, with mAttack guarding against a second call. The creature's Bound object is kept on
 * a layer matching the kind of target.
 */
using UnityEngine;
using Quavetro.Game;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Fauna
{
    public class DestroyerBehaviour : AiBehaviour
    {
        /// <summary>
        /// Begin shares value 0 with ComeUp, and End is 4, the count that GetActionCount reports.
        /// </summary>
        public enum Action : byte
        {
            Begin = 0,
            ComeUp = 0,
            Attack,
            Wait,
            MoveToBuilding,
            End,
        }

        /// <summary>
        /// Building currently being pursued; it is chosen in GeneratePassiveAction and replaced
        /// once it stops being a valid target.
        /// </summary>
        protected HpOwner mBuilding;
        protected int mBlowSeries;
        /// <summary>
        /// Blows allowed in the current series, drawn from BlowSeriesDuration; a value of zero or
        /// less means a series never ends, so no pauses occur.
        /// </summary>
        protected int mBlowSeriesDuration;
        /// <summary>
        /// Remaining Wait decisions before attacking resumes; each active decision spends one.
        /// </summary>
        protected int mBlowPause;
        /// <summary>
        /// True once the current Attack action has dealt its blow, so the hit event and the
        /// completion callback together call AttackTarget only once; AttackAction resets it when an
        /// attack starts.
        /// </summary>
        protected bool mAttack;

        //============================================================
        private int mLayerMob4Pawn;
        /// <summary>
        /// Together with the field above, these are layer indices resolved by name in Initialize
        /// and compared against GameObject.layer elsewhere.
        /// </summary>
        private int mLayerMob4Building;
        private int mLayerPawn;
        private int mLayerBuilding;

        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            mLayerMob4Pawn = LayerMask.NameToLayer("Mob4Pawn");
            mLayerMob4Building = LayerMask.NameToLayer("Mob4Building");
            mLayerPawn = LayerMask.NameToLayer("Pawns");
            mLayerBuilding = LayerMask.NameToLayer("Buildings");

            CreatureAI nowAi = Ai;
            if (nowAi != null)
            {
                if (nowAi.Bound != null)
                {
                    nowAi.Bound.layer = mLayerMob4Building;
                }

                mBlowSeriesDuration = Ai.BlowSeriesDuration.GetValue();

                nowAi.AddAction(GetGlobalActionId((byte)Action.ComeUp), new CreatureAI.Action(ComeUpAction));
                nowAi.AddAction(GetGlobalActionId((byte)Action.Attack), new CreatureAI.Action(AttackAction));
                nowAi.AddAction(GetGlobalActionId((byte)Action.Wait), new CreatureAI.Action(WaitAction));
                nowAi.AddAction(GetGlobalActionId((byte)Action.MoveToBuilding), new CreatureAI.Action(MoveToBuilding));
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            theActionId = 255;
            CreatureAI nowAi = Ai;
            if (nowAi != null && nowAi.Creature != null
                && nowAi.transform != null && nowAi.Target != null
                && nowAi.Target.transform != null)
            {
                // Only building targets lead to an action; any other target ends with false.
                if (nowAi.Target.CompareTag("Buildings"))
                {
                    switch (nowAi.Creature.TypeAgressive)
                    {
                        case CreatureBehaviours.AGRESSIVE:
                            // The creature approaches first when it is too far along x and not
                            // touching the building. With AttackDistance 2, a building 5 away
                            // gives ComeUp, and one 1.9 away reaches the attack logic.
                            if (Mathf.Abs(nowAi.Target.transform.position.x - nowAi.Position.x) > nowAi.AttackDistance && !nowAi.TargetContact)
                            {
                                theActionId = GetGlobalActionId((byte)Action.ComeUp);
                                return true;
                            }
                            // A finished series starts a pause. With a series length of 3, the
                            // third blow makes mBlowSeries 3, so the next decision draws a new
                            // length, resets the count and loads BlowPauseDuration; a pause of 2
                            // then yields two Wait decisions before Attack resumes.
                            if (mBlowSeriesDuration > 0 && mBlowSeries >= mBlowSeriesDuration)
                            {
                                mBlowSeriesDuration = nowAi.BlowSeriesDuration.GetValue();
                                mBlowSeries = 0;
                                mBlowPause = nowAi.BlowPauseDuration;
                            }

                            if (mBlowPause > 0)
                            {
                                --mBlowPause;
                                theActionId = GetGlobalActionId((byte)Action.Wait);
                                return true;
                            }
                            else
                            {
                                theActionId = GetGlobalActionId((byte)Action.Attack);
                                return true;
                            }
                        // Creatures that are not AGRESSIVE take no action against buildings here,
                        // and the method returns false.
                        case CreatureBehaviours.NO_AGRESSIVE:
                            break;
                        case CreatureBehaviours.PASSIVE_AGRESSIVE:
                            break;
                    }
                }
                else if (mBuilding != null)
                {
                    // A non-building target is dropped while a building is already being pursued.
                    nowAi.Target = null;
                }
            }
            return false;
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            CreatureAI nowAi = Ai;
            if (nowAi!=null)
            {
                SimpleAi.CreatureAi ai = nowAi.SimpleAi;
                // While the SimpleAi has a target of its own, building seeking is skipped.
                if (ai != null && ai.Target != null)
                {
                    return base.GeneratePassiveAction(out theActionId);
                }

                if (mBuilding == null)
                {
                    GameObject building = nowAi.FindNearestTargetByTag(new string[] { "Buildings" });
                    if(building!=null)
                    {
                        mBuilding = building.GetComponent<HpOwner>();
                    }
                }

                // Loops until a valid building yields MoveToBuilding or the search finds none;
                // each invalid building is replaced by the result of a fresh nearest search.
                while (mBuilding != null)
                {
                    if (mBuilding.ValidTarget)
                    {
                        SetBoundLayer(mBuilding.gameObject);

                        theActionId = GetGlobalActionId((byte)Action.MoveToBuilding);
                        return true;
                    }
                    else
                    {
                        GameObject building = nowAi.FindNearestTargetByTag(new string[] { "Buildings" });
                        mBuilding = building!=null?building.GetComponent<HpOwner>():null;
                    }
                }
            }
            return base.GeneratePassiveAction(out theActionId);
        }

        public override void OnActionComplete(byte theLocalActionId)
        {
            CreatureAI nowAi = Ai;
            if (nowAi == null)
            {
                return;
            }

            // An Attack that finished without a "hit" event still deals its blow here; if the
            // event already fired, mAttack blocks a second one.
            Action action = (Action)theLocalActionId;
            switch (action)
            {
                case Action.Attack:
                    if (!mAttack)
                    {
                        mAttack = true;
                        nowAi.AttackTarget();
                        ++mBlowSeries;
                    }
                    break;
            }
        }

        public override void OnTargetChanged(GameObject theTarget)
        {
            if (theTarget != null && theTarget.gameObject !=null)
            {
                SetBoundLayer(theTarget.gameObject);
            }
        }

        public override void OnAnimationEvent(CreatureAnimator theAnimator, string theEvent)
        {
            CreatureAI nowAi = Ai;
            if (nowAi == null)
            {
                return;
            }

            // Only the first "hit" event per Attack action calls AttackTarget and counts a blow.
            if (theEvent == "hit")
            {
                if (!mAttack)
                {
                    mAttack = true;
                    nowAi.AttackTarget();
                    ++mBlowSeries;
                }
            }
        }

        public override bool FindTarget(out GameObject theTarget)
        {
            CreatureAI ai = Ai;
            if (ai != null)
            {
                // Only buildings are considered: the nearest one is returned, but it is accepted
                // only if CanCaptureTarget agrees.
                theTarget = ai.FindNearestTargetByTag(new string[] { "Buildings" });
                if (theTarget == null)
                {
                    return false;
                }

                return ai.CanCaptureTarget(theTarget);
            }
            theTarget = null;
            return false;
        }

        public override bool CaptureTarget(GameObject theTarget, out bool theResult)
        {
            // Handles building-layer targets only, where capture succeeds when the current land
            // has a landlord; returning false for other layers leaves them unhandled here.
            if (theTarget.layer == mLayerBuilding)
            {
                theResult = Kernel.GameSession.Actors.GetLandlord(Kernel.SceneLoader.CurrentLand) != null;
                return true;
            }
            theResult = false;
            return false;
        }

        //============================================================
        protected void SetBoundLayer(GameObject theGameObject)
        {
            // Pawn targets put Bound on Mob4Pawn and building targets on Mob4Building; other
            // layers leave it unchanged, and the inequality checks skip redundant writes.
            CreatureAI nowAi = Ai;
            if (nowAi != null)
            {
                if (theGameObject.layer == mLayerPawn)
                {
                    if (nowAi.Bound != null && nowAi.Bound.layer != mLayerMob4Pawn)
                    {
                        nowAi.Bound.layer = mLayerMob4Pawn;
                    }
                }
                if (theGameObject.layer == mLayerBuilding)
                {
                    if (nowAi.Bound != null && nowAi.Bound.layer != mLayerMob4Building)
                    {
                        nowAi.Bound.layer = mLayerMob4Building;
                    }
                }
            }
        }

        //------------------------------------------------------------
        protected bool AttackAction()
        {
            CreatureAI nowAi = Ai;
            if (nowAi == null || nowAi.Target == null)
            {
                return false;
            }

            // Attacks only a target that has an HpOwner still marked ValidTarget.
            HpOwner target = nowAi.Target.GetComponent<HpOwner>();
            if (target == null || !target.ValidTarget)
            {
                return false;
            }

            nowAi.LookAtTarget();
            // Plays a random entry from attackAnimation when any exist; if none exist or the start
            // fails, it tries the float overload of StartAction with 1.0f.
            if (nowAi.Animator.attackAnimation.Length > 0)
            {
                string nowAnimation = Quavetro.Game.Base.Randomizer.GetOne(nowAi.Animator.attackAnimation);
                if (nowAi.StartAction(GetGlobalActionId((byte)Action.Attack), nowAnimation))
                {
                    // Re-arms damage, so the hit event or the completion of this attack will apply
                    // one blow.
                    mAttack = false;
                    return true;
                }
            }

            if (nowAi.StartAction(GetGlobalActionId((byte)Action.Attack), 1.0f))
            {
                mAttack = false;
                return true;
            }

            return false;
        }

        protected bool WaitAction()
        {
            CreatureAI nowAi = Ai;
            if (nowAi == null || nowAi.Animator == null)
            {
                return false;
            }

            string nowAnimation = nowAi.Animator.waitAnimation;
            return nowAi.StartAction(GetGlobalActionId((byte)Action.Wait), nowAnimation);
        }

        protected bool ComeUpAction()
        {
            CreatureAI nowAi = Ai;
            if (nowAi == null || nowAi.Target == null || nowAi.Target.transform == null)
            {
                return false;
            }

            float targetDistationX = nowAi.Target.transform.position.x;
            // Moves to a point 0.1 inside attack range, capped at VisibleRange per action. With
            // the target at x 20, the creature at 10, AttackDistance 2 and VisibleRange 5, the
            // distance is 10 - 1.9 = 8.1, clamped to 5, so the creature goes to 15. The next
            // ComeUp goes to 18.1, where the gap of 1.9 is below AttackDistance and attacking
            // starts.
            float distance = Mathf.Abs(targetDistationX - nowAi.Position.x) - (nowAi.AttackDistance - 0.1f);
            if (distance > nowAi.VisibleRange)
            {
                distance = nowAi.VisibleRange;
            }
            if (targetDistationX > nowAi.Position.x)
            {
                targetDistationX = nowAi.Position.x + distance;
            }
            else
            {
                targetDistationX = nowAi.Position.x - distance;
            }

            return nowAi.MoveTo(GetGlobalActionId((byte)Action.ComeUp), targetDistationX);
        }

        protected bool MoveToBuilding()
        {
            CreatureAI nowAi = Ai;
            if (nowAi == null || mBuilding == null || mBuilding.gameObject == null)
            {
                return false;
            }

            if (!mBuilding.ValidTarget)
            {
                return false;
            }

            // Steps a fixed half of VisibleRange toward the building's side rather than to its
            // position. With VisibleRange 6, the creature at 10 and the building at 30, it moves
            // to 13, and later passive decisions repeat the step.
            float targetPositionX = mBuilding.transform.position.x;
            if (targetPositionX < nowAi.Position.x)
            {
                targetPositionX = nowAi.Position.x - nowAi.VisibleRange * 0.5f;
            }
            else
            {
                targetPositionX = nowAi.Position.x + nowAi.VisibleRange * 0.5f;
            }

            return nowAi.MoveTo(GetGlobalActionId((byte)Action.MoveToBuilding), targetPositionX);
        }
    }
}
