using Engine.UI.Forms;

namespace Quavetro.Game.UI.Forms
{
	/// <summary>
	/// Horde warning form.
	/// </summary>
	public class HordeWarningForm : Form
	{
		#region Declarations

		// Public

		/// <summary>
		/// The name of the prefab.
		/// </summary>
		public const string PrefabName = "HordeWarning";

		#endregion

		#region Creation & Cleanup

		/// <summary>
		/// Default constructor
		/// </summary>
		public HordeWarningForm() {}
		#endregion

		#region Static Access
		
		/// <summary>
		/// Shows this instance.
		/// </summary>
		public static HordeWarningForm Show()
		{
			Engine.UI.FormManager lManager = Engine.DContainer.Resolve<Engine.UI.FormManager>();
			if (lManager == null)
			{
				return null;
			}
			
			// Unlike the game menu, this activates on every call without looking for a form
			// already shown. It returns null if the manager or activation is missing.
			HordeWarningForm lInstance = lManager.Activate<HordeWarningForm>(PrefabName);
			if (lInstance == null)
			{
				return null;
			}
			
			return lInstance;
		}

		#endregion
	}
}
