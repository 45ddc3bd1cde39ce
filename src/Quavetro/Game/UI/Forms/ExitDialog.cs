/*
 * Exit confirmation form: Yes closes the dialog, logs a timestamped exit line with the DLog.system
 * prefix and quits the application, while No only closes it.
 */
using Engine;
using UnityEngine;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Utils;

namespace Quavetro.Game.UI.Forms
{
    public class ExitDialog : Form
	{
        #region Public Methods
		public void PressYes()
		{
			DeactivateSelf();
			Debug.Log(DLog.system + "Exit game: " + System.DateTime.Now.ToString());
			Application.Quit();
		}

		
		public void PressNo()
		{
			DeactivateSelf();
		}
		#endregion

		#region Public Fields
		public const string PrefabName = "Exit";
		#endregion
    }
}
