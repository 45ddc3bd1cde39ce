using Engine.UI.Forms;

namespace Quavetro.Game.UI.Forms
{
	/// <summary>
	/// Game menu form.
	/// </summary>
	public class GameMenuForm : Form
	{
		#region Declarations

		// Public

		/// <summary>
		/// The name of the prefab.
		/// </summary>
		public const string PrefabName = "GameMenu";

		// State

		private Profiles.ProfileManager mProfiles;

		#endregion

		#region Creation & Cleanup

		/// <summary>
		/// Default constructor
		/// </summary>
		public GameMenuForm() {}
		
		/// <summary>
		/// Exposes this instance.
		/// </summary>
		protected override void OnExpose()
		{
			// Resolved on expose and cleared on dispose, so PressExit must cope with a null
			// manager.
			base.OnExpose();
			mProfiles = Engine.DContainer.Resolve<Profiles.ProfileManager>();
		}
		
		/// <summary>
		/// Disposes this instance.
		/// </summary>
		protected override void OnDispose()
		{
			base.OnDispose();
			mProfiles = null;
		}

		#endregion

		#region Activity

		/// <summary>
		/// Called after activation.
		/// </summary>
		protected override void OnActivate()
		{
			base.OnActivate();
		}
		
		/// <summary>
		/// Called before deactivation.
		/// </summary>
		protected override void OnDeactivate()
		{
			base.OnDeactivate();
		}

		#endregion

		#region Events

		/// <summary>
		/// Handles the 'Resume' button event.
		/// </summary>
		public void PressResume()
		{
			DeactivateSelf();
		}

		/// <summary>
		/// Handles the 'Settings' button event.
		/// </summary>
		public void PressSettings()
		{
			mManager.Activate("Settings");
		}
		
		/// <summary>
		/// Handles the 'Exit' button event.
		/// </summary>
		public void PressExit()
		{
			// The menu closes before the profile stops. If the profile manager was never resolved
			// or has been disposed, only the menu closes.
			DeactivateSelf();
			if (mProfiles != null)
			{
				mProfiles.StopProfile();
			}
		}

		#endregion

		#region Static Access
		
		/// <summary>
		/// Shows this instance.
		/// </summary>
		public static GameMenuForm Show()
		{
			Engine.UI.FormManager lManager = Engine.DContainer.Resolve<Engine.UI.FormManager>();
			if (lManager == null)
			{
				return null;
			}
			
			// If the manager already holds a menu, that instance is returned and no second one is
			// activated.
			GameMenuForm lInstance = lManager.Get<GameMenuForm>();
			if (lInstance != null)
			{
				return lInstance;
			}
			
			// No new menu opens while scenes are loading. A missing loader does not block it.
			SceneLoader lSceneLoader = Engine.DContainer.Resolve<SceneLoader>();
			if (lSceneLoader != null && lSceneLoader.IsBusy)
			{
				return null;
			}
			
			return lManager.Activate<GameMenuForm>(PrefabName);
		}

		#endregion
	}
}
