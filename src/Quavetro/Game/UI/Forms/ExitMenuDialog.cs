/*
 * Confirmation form for leaving to the menu, holding a ProfileManager resolved on expose and
 * dropped on dispose. Yes calls StopProfile when the manager is present and then closes, while No
 * only closes.
 */
using Engine;
using UnityEngine;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Profiles;

namespace Quavetro.Game.UI.Forms
{
    public class ExitMenuDialog : Form
	{
		private ProfileManager mProfiles;
		#region Public Methods
		protected override void OnExpose()
		{
			base.OnExpose();

			mProfiles = DContainer.Resolve<ProfileManager>();
		}

		protected override void OnDispose()
		{
			base.OnDispose();

			mProfiles = null;
		}

		public void PressYes()
		{
			if( mProfiles != null )
			{
				mProfiles.StopProfile();
			}

			DeactivateSelf();
		}

		
		public void PressNo()
		{
			DeactivateSelf();
		}
		#endregion

		#region Public Fields
		public const string PrefabName = "ExitMenu";
		#endregion
    }
}
