/*
 * Adds a server-settings step to a profile slot. NewGame runs only for an empty slot whose
 * settings panel is not already open; it hides the slot's other panels, resets the settings panel
 * and shows it. NewGameCancel hides the settings panel again and lets UpdateProfile restore the
 * layout that fits the profile.
 */
using Quavetro.Game.Profiles;
using UnityEngine;

namespace Quavetro.Game.UI
{
	public class MultiplayerProfileSlot : ProfileSlot
	{
		[SerializeField]
		private	ServerSettingsPanel			mServerSettings;

		public							MultiplayerProfileSlot()
		{
		}

		public ServerSettingsPanel		ServerSettings			{ get { return this.mServerSettings; } }
		public void NewGame()
		{
			if (Profile != null && Profile.IsCreated)
			{
				return;
			}
			if (mServerSettings != null && mServerSettings.gameObject.activeSelf)
			{
				return;
			}

			if (mGameInfoPanel != null)
			{
				mGameInfoPanel.gameObject.SetActive(false);
			}

			if (mDeleteButton != null)
			{
				mDeleteButton.gameObject.SetActive(false);
			}

			if (mNewGamePanel != null)
			{
				mNewGamePanel.gameObject.SetActive(false);
			}

			if (mServerSettings != null)
			{
				mServerSettings.Reset();
				mServerSettings.gameObject.SetActive(true);
			}
		}

		public void						NewGameCancel()
		{
			if (mServerSettings != null)
			{
				mServerSettings.gameObject.SetActive(false);
			}
			UpdateProfile();
		}

	}
}
