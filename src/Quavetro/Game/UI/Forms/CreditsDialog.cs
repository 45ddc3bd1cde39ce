/*
 * Credits form whose only action closes it; PrefabName holds the prefab name used for this form.
 */
using UnityEngine;
using Engine;
using Engine.Localization;
using Engine.UI;
using Engine.UI.Forms;

namespace Quavetro.Game.UI.Forms
{
    public class CreditsDialog : Form
    {
        #region Public Methods
		public void PressClose()
		{
			DeactivateSelf();
		}
		#endregion

		#region Public Fields
		public const string PrefabName = "Credits";
		#endregion
	}
}
