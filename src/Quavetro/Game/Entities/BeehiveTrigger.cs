/*
 * Forwards trigger enters and exits on its collider to the linked Beehive, which Beehive.Awake
 * assigns; events before that link are dropped.
 */
using UnityEngine;

namespace Quavetro.Game.Entities
{
	public class BeehiveTrigger : MonoBehaviour
	{
		protected Beehive mBeehaive;

		public Beehive Beehive
		{
			get { return mBeehaive; }
			set { mBeehaive = value; }
		}

		public void OnTriggerEnter2D(Collider2D theCollider)
		{
			if(mBeehaive != null)
				mBeehaive.OnAttackRangeEnter(theCollider);
		}

		public void OnTriggerExit2D(Collider2D theCollider)
		{
			if(mBeehaive != null)
				mBeehaive.OnAttackRangeExit(theCollider);
		}
	}
}
