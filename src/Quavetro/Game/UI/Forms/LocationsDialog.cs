/*
 * Offers up to two location choices, records which one was pressed and closes itself. Show
 * resolves the form manager, activates the prefab with an optional after-deactivate handler and
 * then assigns Location0 and Location1. Each location setter shows its label only when the
 * location is known and sets the label's text id. Location holds the chosen value and stays
 * Unknown until a button is pressed.
 */
using Engine.UI.Forms;
using UnityEngine;
using Engine.Attributes;
using Quavetro.Game.Base;

namespace Quavetro.Game.UI.Forms
{
	/// <summary>
	/// Locations dialog.
	/// </summary>
	public class LocationsDialog : Form
	{
		#region Fields

		// Settings

		[SerializeField, FieldName("LocationButton0")]
		private Engine.UI.TextLabel mLocationLoc0;
		[SerializeField, FieldName("LocationButton1")]
		private Engine.UI.TextLabel mLocationLoc1;

		// State

		private Quavetro.Game.Base.Location mLocation = Quavetro.Game.Base.Location.Unknown;
		/// <summary>
		/// Starting at Unknown means assigning Unknown to a fresh dialog counts as no change.
		/// </summary>
		private Quavetro.Game.Base.Location mLocation0 = Quavetro.Game.Base.Location.Unknown;
		private Quavetro.Game.Base.Location mLocation1 = Quavetro.Game.Base.Location.Unknown;

		#endregion

		#region Constants

		/// <summary>
		/// The name of the prefab.
		/// </summary>
		public const string PrefabName = "Locations";

		#endregion

		#region Creation & Cleanup

		/// <summary>
		/// Default constructor
		/// </summary>
		public LocationsDialog()
		{
		}

		#endregion

		#region Object Model

		/// <summary>
		/// Gets the location.
		/// </summary>
		public Quavetro.Game.Base.Location Location
		{
			get
			{
				return mLocation;
			}
		}

		/// <summary>
		/// Location 0.
		/// </summary>
		public Quavetro.Game.Base.Location Location0
		{
			get
			{
				return mLocation0;
			}
			set
			{
				// The label is refreshed only when the value changes, so assigning Unknown to a
				// fresh dialog leaves the label as the prefab set it.
				if (mLocation0 != value)
				{
					mLocation0 = value;
					if (mLocationLoc0 != null)
					{
						// The button label is hidden for Unknown and shown for any other location.
						mLocationLoc0.gameObject.SetActive(mLocation0 != Location.Unknown);
						mLocationLoc0.TextId = Locations.GetTextId(mLocation0);
					}
				}
			}
		}

		/// <summary>
		/// Location 1.
		/// </summary>
		public Quavetro.Game.Base.Location Location1
		{
			get
			{
				return mLocation1;
			}
			set
			{
				if (mLocation1 != value)
				{
					mLocation1 = value;
					if (mLocationLoc1 != null)
					{
						mLocationLoc1.gameObject.SetActive(mLocation1 != Location.Unknown);
						mLocationLoc1.TextId = Locations.GetTextId(mLocation1);
					}
				}
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Handles the event.
		/// </summary>
		public void PressLocation0()
		{
			// The choice is stored before DeactivateSelf, so it is already set when the dialog
			// closes.
			mLocation = mLocation0;
			DeactivateSelf();
		}

		/// <summary>
		/// Handles the event.
		/// </summary>
		public void PressLocation1()
		{
			mLocation = mLocation1;
			DeactivateSelf();
		}

		#endregion

		#region Static Access

		/// <summary>
		/// Show the dialog.
		/// </summary>
		public static LocationsDialog Show(Quavetro.Game.Base.Location theLocation0, Quavetro.Game.Base.Location theLocation1, EventHandler theAfterDeactivate = null)
		{
			Engine.UI.FormManager lManager = Engine.DContainer.Resolve<Engine.UI.FormManager>();
			if (lManager == null)
			{
				return null;
			}

			// A null result from Activate means no dialog was opened, and the caller gets null.
			LocationsDialog lForm = lManager.Activate<LocationsDialog>(PrefabName, null, theAfterDeactivate);
			if (lForm == null)
			{
				return null;
			}

			// The locations are assigned only after activation succeeds, on the instance that was
			// returned.
			lForm.Location0 = theLocation0;
			lForm.Location1 = theLocation1;
			return lForm;
		}

		/// <summary>
		/// Show the dialog.
		/// </summary>
		public static LocationsDialog Show(Quavetro.Game.Base.Location theLocation0, EventHandler theAfterDeactivate = null)
		{
			Engine.UI.FormManager lManager = Engine.DContainer.Resolve<Engine.UI.FormManager>();
			if (lManager == null)
			{
				return null;
			}

			LocationsDialog lForm = lManager.Activate<LocationsDialog>(PrefabName, null, theAfterDeactivate);
			if (lForm == null)
			{
				return null;
			}

			// This variant never assigns Location1, so it keeps its Unknown default.
			lForm.Location0 = theLocation0;
			return lForm;
		}

		#endregion
	}
}
