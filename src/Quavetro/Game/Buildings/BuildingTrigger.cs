/*
 * Makes a building's view interactive. When the local player is landlord of the building's land,
 * it tags the object "use" and updates the cursor. It also hands the behaviour's HpOwner to the
 * base trigger.
 */
using UnityEngine;
using Quavetro.Entities;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Engine;

namespace Quavetro.Game.Buildings
{
	public class BuildingTrigger : HpOwnerTrigger
	{
		private BuildingBehaviour mBehaviour = null;
		private bool mIsOwn = false;

		public void Initilize(BuildingBehaviour theBehaviour)
		{
			mBehaviour = theBehaviour;
			
			mIsOwn = Kernel.GameSession.Actors.Player == Kernel.GameSession.Actors.GetLandlord(theBehaviour.Building.Land);
			if(mIsOwn)
			{
				gameObject.tag = "use";
				UpdateCursor ();
			}

			if(mBehaviour != null)
			{
				mHpOwner = mBehaviour.HpOwner;
			}
		}

		public override void OnPressDown ()
		{
			if (mBehaviour != null) {
				SetActionRange (1f);
			}
			base.OnPressDown ();
		}
	}
}
