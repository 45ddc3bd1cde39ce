/*
 * Keeps one firefly wandering inside its swarm. Expose places it at a random point of the swarm
 * area and starts a move, and each Mover2 stop starts another move to a new random point at a
 * random speed.
 */
using Quavetro.Game.Entities;
using UnityEngine;

namespace Quavetro.Game.Fauna
{
	public class FireflyBehaviour : MonoBehaviour
	{
		protected FireflySwarmBehaviour mSwarm;
		protected Mover2 mMover;

		private void Awake()
		{
			mMover	= GetComponent<Mover2>();
			if (mMover != null)
			{
				mMover.StopEvent+= OnMoverStop;
			}
		}

		private void OnDestroy()
		{
			// Unsubscribing here keeps stop events from reaching a destroyed component.
			mSwarm= null;
			if (mMover != null)
			{
				mMover.StopEvent-= OnMoverStop;
				mMover= null;
			}
		}

		public void Expose(FireflySwarmBehaviour theSwarm)
		{
			mSwarm	= theSwarm;

			transform.localPosition	= Vector3.zero;
			transform.position		= mSwarm.GetFireflyTarget();

			FlyInSwarm();
		}

		private void OnMoverStop(Mover2 theMover2)
		{
			FlyInSwarm();
		}

		protected void FlyInSwarm()
		{
			if ((mSwarm == null) || (mMover == null))
			{
				return;
			}

			mMover.MoveTo(mSwarm.GetFireflyTarget(), mSwarm.GetFireflySpeed());
		}
	}
}
