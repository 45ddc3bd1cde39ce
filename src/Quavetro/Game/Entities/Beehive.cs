/*
 * Runs a bee hive that alternates between a passive phase, with its swarm mover six units above
 * the hive, and an aggressive phase two units above. Each phase lasts a random 6 to 10 seconds.
 * Awake spawns the bees under the mover, builds a trigger box whose BeehiveTrigger adds HpOwner
 * objects to mTargets, and starts the passive phase. Each frame the phase timer advances and an
 * ended phase flips to the other one. While the hive is aggressive, each target in range is hit
 * every two seconds, and bees ask GetBeeTarget for a random target.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Engine.Common;

using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Audio;
using Quavetro.Game.Utils;
using Random = UnityEngine.Random;

namespace Quavetro.Game.Entities
{
	public class Beehive : MonoBehaviour
	{
		/// <summary>
		/// Undefined marks the moment between two phases, which Decisionmaking reads as the signal
		/// to start the next one.
		/// </summary>
		public enum State : byte
		{
			Undefined = 0,
			Passive = 1,
			Aggressive = 2
		}

		
		public RangeI countBee;
		/// <summary>
		/// Width of the trigger box, which is 4 units tall and centred on the hive.
		/// </summary>
		public float aggressiveDistance;

		const float sActionDurationMin = 6.0f;
		const float sActionDurationMax = 10.0f;

		const float sAttackPeriod = 2.0f;

		const float sAggressiveHeight = 2.0f;
		const float sPassiveHeight = 6.0f;

		/// <summary>
		/// One slot per drawn bee; a slot stays null when the instance could not be created or has
		/// no Bee component.
		/// </summary>
		protected Bee[] mBees;
		protected GameObject mTrigger;
		protected GameObject mMover;

		/// <summary>
		/// Objects with an HpOwner now inside the trigger, each with its own attack timer.
		/// </summary>
		protected Dictionary<GameObject, TargetData> mTargets = new Dictionary<GameObject, TargetData>();

		protected float mActionTime;
		protected float mActionDuration;
		protected bool mActionRun = false;

		protected float mSwampRadius = 1.0f;

		/// <summary>
		/// mPrevState keeps the phase that just ended so Decisionmaking can start the other one.
		/// </summary>
		protected byte mState = (byte)State.Undefined;
		protected byte mPrevState = (byte)State.Undefined;

		public float SwampRadius
		{
			get { return mSwampRadius; }
		}

		public void Awake()
		{		
			mMover = new GameObject();
			mMover.name = "mover";

			int count = countBee.GetValue();
			mBees = new Bee[count];

			mMover.transform.position = transform.position;
			mMover.transform.parent = transform;

			for(int i = 0; i < count; ++i)
			{								
				GameObject beeGO = Utility.CreateInstance("[E]Bee", mMover.gameObject);
				if(beeGO == null)
					continue;			
				
				Bee bee = beeGO.GetComponent<Bee>();
				if(bee != null)				
					bee.SetBeehive(this);

				mBees[i] = bee;
			}
				
			mTrigger = new GameObject();
			mTrigger.name = "Trigger";
			mTrigger.layer = 14;
			BoxCollider2D boxCollider = mTrigger.AddComponent<BoxCollider2D>();						
			boxCollider.size = new Vector2(aggressiveDistance, 4.0f);
			boxCollider.isTrigger = true;

			BeehiveTrigger trigger = mTrigger.AddComponent<BeehiveTrigger>();
			trigger.Beehive = this;

			mTrigger.transform.position = transform.position;
			mTrigger.transform.parent = transform;

			// Shifts the trigger one unit along z; the 2D box still covers the same x/y area.
			mTrigger.transform.localPosition += new Vector3(0,0,1.0f);	

			Transform beehiveEffectTransform = gameObject.transform.GetChild(0);

			if (beehiveEffectTransform != null)
				beehiveEffectTransform.gameObject.AddComponent<BeehiveReproductor>();

			// Starting passive gives Decisionmaking a previous phase to flip from once this first
			// phase ends.
			PassiveAction();

			// Replaces the field's default of 30 with the balance value.
			attackForce = Kernel.GameBalance.FaunaOther.BeeSwarm.AttackForce;
		}

		private void Update()
		{				
			// A phase ending here is replaced by Decisionmaking in the same frame, so no frame is
			// spent undefined.
			UpdateAction(Time.deltaTime);

			Decisionmaking();

			if (mState == (byte)State.Aggressive)
				UpdatePeriodAttacks(Time.deltaTime);
		}

		public void OnAttackRangeEnter(Collider2D theCollision)
		{			
			HpOwner owner = theCollision.GetComponent<HpOwner>();
			if(owner != null && !mTargets.ContainsKey(owner.gameObject))
				mTargets.Add(owner.gameObject, new TargetData());			
		}

		public void OnAttackRangeExit(Collider2D theCollision)
		{
			HpOwner owner = theCollision.GetComponent<HpOwner>();
			if(owner != null)
				mTargets.Remove(owner.gameObject);			
		}

		protected void Decisionmaking()
		{
			// Acts only between phases; with no previous phase nothing starts.
			if(mState == 0)
			{
				switch((State)mPrevState)
				{				
					case State.Aggressive:
					PassiveAction();
					break;

					case State.Passive:
					AggressiveAction();
					break;
				}
			}
		}

		/// <summary>
		/// A timer grows until it reaches 2 s; the frame that finds it there subtracts 2 and
		/// attacks instead of adding the delta. With a steady 0.5 s delta a new target reads 0.5,
		/// 1.0, 1.5, 2.0, then the fifth frame hits and leaves 0.
		/// </summary>
		protected void UpdatePeriodAttacks(float theDelta)
		{
			foreach(GameObject aTarget in mTargets.Keys)
			{
				TargetData aData;
				if(!mTargets.TryGetValue(aTarget, out aData))
					continue;

				if(aData.Time < sAttackPeriod)
					aData.Time += theDelta;
				else 
				{
					aData.Time -= sAttackPeriod;
					AttackTarget(aTarget);
				}
			}
		}

		/// <summary>
		/// Zeroes every timer so targets still in range start a full period when aggression
		/// returns.
		/// </summary>
		protected void ClearPeriodAttacks()
		{
			foreach(GameObject aTarget in mTargets.Keys)
			{
				TargetData aData;
				if(!mTargets.TryGetValue(aTarget, out aData))
					continue;

				aData.Time = 0.0f;			
			}
		}

		int attackForce = 30;

		/// <summary>
		/// Skips destroyed targets and HpOwners that are not valid targets; the pooled hit is freed
		/// right after it is applied.
		/// </summary>
		protected void AttackTarget(GameObject theTarget)
		{
			if(theTarget != null)
			{
				HpOwner aHp = theTarget.GetComponent<HpOwner>();
				if(aHp && aHp.ValidTarget)
				{
					Hit aHit = HitPool.AllocateHit(attackForce, EntityType.Creature, null);
					aHp.GetHit(aHit);					
					HitPool.FreeHit(aHit);
				}
			}
		}		

		/// <summary>
		/// Returns false while a phase runs, leaving the caller's state unchanged.
		/// </summary>
		protected bool StartAction(float theDuration)
		{
			if(mActionRun)
				return false;

			mActionRun = true;
			mActionTime = 0.0f;
			mActionDuration = theDuration;

			return true;
		}

		protected void StopAction()
		{
			if(mActionRun)
			{
				mActionRun = false;
				OnActionStop();
			}
		}

		protected void OnActionStop()
		{
			mPrevState = mState;
			mState = (byte)State.Undefined;
			
		}

		/// <summary>
		/// A phase ends on the first frame after its time reaches the duration, so it runs slightly
		/// past the drawn value.
		/// </summary>
		protected void UpdateAction(float theDelta)
		{
			if(mActionRun)
			{
				if(mActionTime < mActionDuration)
				{
					mActionTime += theDelta;
				}
				else
				{
					mActionRun = false;
					OnActionStop();
				}
			}
		}

		protected void AggressiveAction()
		{
			if(StartAction(Random.Range(sActionDurationMin, sActionDurationMax)))
			{
				mState = (byte)State.Aggressive;				
				mMover.transform.position = transform.position + new Vector3(0.0f, sAggressiveHeight);
			}
		}

		protected void PassiveAction()
		{
			if(StartAction(Random.Range(sActionDurationMin, sActionDurationMax)))
			{
				mState = (byte)State.Passive;
				mMover.transform.position = transform.position + new Vector3(0.0f, sPassiveHeight);
				ClearPeriodAttacks();
			}
		}
		
		/// <summary>
		/// Returns null unless aggressive with a target. Otherwise steps the key enumerator past
		/// the first key a random number of times: with three targets and index 2, MoveNext runs
		/// three times and yields the third key.
		/// </summary>
		public Transform GetBeeTarget()
		{
			if(mState != (byte)State.Aggressive || mTargets.Count == 0)
				return null;

			int aIndex = Random.Range(0, mTargets.Count);
			Dictionary<GameObject, TargetData>.KeyCollection.Enumerator anIterator = mTargets.Keys.GetEnumerator();
			anIterator.MoveNext();
			for(int i = 0; i < aIndex; ++i)
				anIterator.MoveNext();

			return (anIterator.Current != null) ? anIterator.Current.transform : null;
		}

		/// <summary>
		/// A class, so changes made through TryGetValue write into the stored entry.
		/// </summary>
		public class TargetData
		{	
			protected float mTime;

			public TargetData()
			{
				mTime = 0.0f;
			}

			public float Time
			{
				get { return mTime; }
				set { mTime = value; }
			}
		}	
	}

	/// <summary>
	/// Looping bee sound at 0.7 volume, attached to the hive's first child.
	/// </summary>
	class BeehiveReproductor : SoundBehaviour
	{
		public BeehiveReproductor()
		{			
			mSoundName = "bee_loop";

			mVolume = 0.7f;
		}
	}

}
