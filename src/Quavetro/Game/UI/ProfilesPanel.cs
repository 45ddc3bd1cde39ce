/*
 * Fills a row of ProfileSlot components from the ProfileManager resolved in Awake. On each enable
 * it reloads the profiles and gives slot i the index i and the profile stored for this group type
 * at i. Assigning the profile refreshes the slot through its Profile setter. DestroyProfile and
 * CreateProfile forward to the manager and then refresh the slot.
 */
using Quavetro.Game.Profiles;
using Engine;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI
{
	public class ProfilesPanel : MonoBehaviour
	{
		[SerializeField]
		private				ProfileSlot[]				mProfiles;
		[SerializeField]
		private				ProfileGroup.GroupType		mProfileGroupType;

		private				ProfileManager				mProfileManager;

		public								ProfilesPanel()
		{
		}

		public ProfileGroup.GroupType		ProfileGroupType				{ get { return mProfileGroupType; } }
		public Selectable					FocusObject
		{
			get
			{
				if (mProfiles.Length > 0)
				{
					return mProfiles[0].GetComponent<Selectable>();
				}
				return null;
			}
		}
		public void							Awake							()
		{
			mProfileManager = DContainer.Resolve<ProfileManager>();
			
		}

		public void							OnEnable						()
		{
			UpdateProfiles();
		}

		public void							OnDestroy						()
		{
			mProfileManager = null;
		}

		private void						UpdateProfiles					()
		{
			// The manager is null after OnDestroy, and then the slots keep their old profiles.
			if (mProfileManager == null)
			{
				return;
			}
			mProfileManager.Load();
			for (int i = 0; i < mProfiles.Length; ++i)
			{
				mProfiles[i].ProfileIndex = i;
				mProfiles[i].Profile = mProfileManager.GetProfile(mProfileGroupType, i);
			}
		}

		public void							DestroyProfile					(ProfileSlot profile)
		{
			if (profile.Profile != null)
			{
				mProfileManager.DestroyProfile(profile.Profile);
				profile.UpdateProfile();
			}
		}

		public void							CreateProfile					(ProfileSlot profileSlot)
		{
			if (profileSlot.Profile == null)
			{
				return;
			}
			// Acts only when the slot holds a profile object that is not yet fully created. The
			// new world is named after the player's personal name followed by " World".
			if (!profileSlot.Profile.IsCreated || !profileSlot.Profile.WorldCreated)
			{
				mProfileManager.CreateProfile(mProfileGroupType, profileSlot.ProfileIndex, Kernel.Multiplayers.GetValidPersonalName() + " World");
				profileSlot.UpdateProfile();
			}
		}
	}
}
