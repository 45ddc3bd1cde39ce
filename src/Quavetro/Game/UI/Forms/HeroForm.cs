/*
 * Drives a full-screen hero window whose sheets (tutorial, journal, skills, inventory, diplomacy,
 * settings) sit side by side in a grid and slide into view horizontally. Choosing a sheet goes
 * through SheetIndex, which clamps the value and invalidates the form state; OnUpdateState then
 * passes the actor to the panels and calls UpdateSheets to fade the chosen sheet in and relabel
 * the next/previous tab hints. Update moves the grid toward the chosen sheet's offset every frame.
 * OnDeactivate remembers the last sheet, so a later SelectSheet with a negative index reopens it.
 */
using Engine.Attributes;
using Engine.UI.Forms;
using Quavetro.Game.Actors;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Hero;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Forms
{
	/// <summary>
	/// Hero Form.
	/// </summary>
	[RequireComponent(typeof(FormFader))]
	public class HeroForm : StateForm
	{
		#region Enumerations

		/// <summary>
		/// The sheet.
		/// </summary>
		public enum Sheet
		{
			/// <summary>
			/// None is -1 so that when Show casts it to int, SelectSheet treats it as negative and
			/// falls back to the remembered sheet; the other values double as indexes into mSheets
			/// and the tab container.
			/// </summary>
			None              = -1,
			Tutorial          = 0,
			Journal           = 1,
			Skills            = 2,
			Inventory         = 3,
			Diplomaty         = 4,
			Settings          = 5,
		}

		#endregion

		#region Fields

		// Settings
		
		[SerializeField, FieldName("Tutorial Panel")]
		private Engine.UI.Components.Panel mTutorialPanel;
		[SerializeField, FieldName("Journal Panel")]
		private JournalPanel mJournalPanel;
		[SerializeField, FieldName("Skill Panel")]
		private SkillPanel mSkillPanel;
		[SerializeField, FieldName("Invetory Panel")]
		private InventoryPanel mInventoryPanel;
		[SerializeField, FieldName("Diplomaty Panel")]
		private DiplomacyPanelNew mDiplomacyPanel;
		[SerializeField, FieldName("Navigation Bar")]
		private TabContainer mTabs;
		[SerializeField, FieldName("Sheet Grid")]
		private GridLayoutGroup mSheetGrid;
		[SerializeField, FieldName("Sheet")]
		private GameObject[] mSheets;
		[SerializeField, FieldName("Next Tab Label")]
		private Engine.UI.TextLabel mNextTabLabel;
		[SerializeField, FieldName("Prev Tab Label")]
		private Engine.UI.TextLabel mPrevTabLabel;

		// State

		private RectTransform mSheetRectTransform;
		private Actor mActor;
		/// <summary>
		/// Starts at -1, which the clamping setter can never produce, so the first assignment
		/// always counts as a change and triggers a state update.
		/// </summary>
		private int mSheetIndex = -1;

		/// <summary>
		/// Written in OnDeactivate and read by SelectSheet for negative indexes, so with the
		/// default of 2 the first parameterless open shows the Skills sheet.
		/// </summary>
		public int mSheetChachedIndex = 2;

		#endregion

		#region Constants

		/// <summary>
		/// The name of the prefab.
		/// </summary>
		public const string PrefabName = "Hero";
		#endregion

		#region Semi-Constants

		/// <summary>
		/// Resolved once in the constructor and cancelled on every state update.
		/// </summary>
		private readonly Engine.Carrier.Manager mCarrrierManager;

		#endregion

		#region Creation & Cleanup
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public HeroForm()
		{
			Engine.DContainer.TryResolve(out mCarrrierManager);
		}

		#endregion

		#region Object Model

		/// <summary>
		/// Gets or sets the actor associated with the form.
		/// </summary>
		/// <value>
		/// The actor.
		/// </value>
		public Actor Actor
		{
			get { return mActor; }
			set
			{
				// Only a different instance triggers a refresh; assigning the same actor again
				// does nothing.
				if (!ReferenceEquals(mActor, value))
				{
					mActor = value;
					InvalidateState();
				}
			}
		}

		/// <summary>
		/// Gets or sets the selected sheet.
		/// </summary>
		/// <value>
		/// The selected sheet.
		/// </value>
		public int SheetIndex
		{
			get { return mSheetIndex; }
			set
			{
				// Clamps into 0..SheetCount-1, e.g. with 5 sheets a value of 7 becomes 4 and -1
				// becomes 0; with no sheets Min gives -1 and Max then lifts it to 0.
				int lIndex = Mathf.Min(value, SheetCount - 1);
				lIndex = Mathf.Max(lIndex, 0);
				if (mSheetIndex != lIndex)
				{
					mSheetIndex = lIndex;
					InvalidateState();
				}
			}
		}

		/// <summary>
		/// Gets the total available sheets.
		/// </summary>
		/// <value>
		/// The total available sheets.
		/// </value>
		public int SheetCount
		{
			get { return mSheets != null ? mSheets.Length : 0; }
		}

		/// <summary>
		/// Gets the width of the sheet.
		/// </summary>
		/// <value>
		/// The width of the sheet.
		/// </value>
		public float SheetWidth
		{
			// Used as the horizontal step between sheets; without a grid the fixed width of 2244
			// is used.
			get { return mSheetGrid != null ? mSheetGrid.cellSize.x : 2244.0f; }
		}

		#endregion

		#region Expose & Dispose

		/// <summary>
		/// Exposes this instance.
		/// </summary>
		protected override void OnExpose()
		{
			base.OnExpose();
			
			if (mInventoryPanel != null)
			{
				mInventoryPanel.Expose();
			}

			if (mSkillPanel != null)
			{
				mSkillPanel.Expose();
			}

			if (mJournalPanel != null)
			{
				mJournalPanel.Expose();
			}
			
			if (mTutorialPanel != null)
			{
				mTutorialPanel.Expose();
			}

			// Cached so Update does not look it up every frame; when there is no grid it stays
			// null and the sliding in Update is skipped.
			mSheetRectTransform = mSheetGrid != null ? mSheetGrid.GetComponent<RectTransform>() : null;
		}

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		protected override void OnDispose()
		{
			if (mInventoryPanel != null)
			{
				mInventoryPanel.Dispose();
			}

			if (mSkillPanel != null)
			{
				mSkillPanel.Dispose();
			}

			if (mJournalPanel != null)
			{
				mJournalPanel.Dispose();
			}

			if (mTutorialPanel != null)
			{
				mTutorialPanel.Dispose();
			}

			mSheetRectTransform = null;
			mActor = null;
			
			base.OnDispose();
		}

		#endregion

		#region Activity
		
		/// <summary>
		/// Called after activation.
		/// </summary>
		protected override void OnActivate()
		{
			base.OnActivate();

			// Game input stays disabled while the form is open and is enabled again in
			// OnDeactivate.
			GetComponent<FormFader>().ToggleForm(true);

			mInput.DisableCategory("Game");
			
			UpdateSheets();
		}
		
		/// <summary>
		/// Called before deactivation.
		/// </summary>
		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			mInput.EnableCategory("Game");

			// Remembers the current sheet so SelectSheet(-1) on the next opening returns to it.
			mSheetChachedIndex = mSheetIndex;
		}

		/// <summary>
		/// Deactivates the form.
		/// </summary>
		public override void DeactivateSelf()
		{
			if (mManager != null)
			{
				// With no manager assigned the call does nothing and the form stays active.
				mManager.DeactivateWithDecorator(gameObject);
			}
		}
		
		/// <summary>
		/// Updates this instance.
		/// </summary>
		protected override void Update()
		{
			base.Update();
	
			if (mSheetRectTransform != null)
			{
				// Moves a fixed fraction of the remaining distance per frame, using unscaled time
				// so it still animates while the game is paused; e.g. at 60 fps the factor is
				// about 0.125, and for sheet 2 with width 2244 the target x is -4488.
				mSheetRectTransform.anchoredPosition = Vector2.Lerp(
					mSheetRectTransform.anchoredPosition,
					new Vector2(-mSheetIndex * SheetWidth, mSheetRectTransform.anchoredPosition.y),
					Time.unscaledDeltaTime * 7.5f
				);
			}
		}

		#endregion

		#region Form Implementation

		/// <summary>
		/// Updates the form.
		/// </summary>
		protected override void OnUpdateState()
		{
			base.OnUpdateState();

			if (mSkillPanel != null)
			{
				// Only these three panels receive the actor; the tutorial and diplomacy panels are
				// not given one here.
				mSkillPanel.Actor = mActor;
			}

			if (mJournalPanel != null)
			{
				mJournalPanel.Actor = mActor;
			}

			if (mInventoryPanel != null)
			{
				mInventoryPanel.Actor = mActor;
			}

			UpdateSheets();

			mCarrrierManager.Cancel();
		}
		
		/// <summary>
		/// Gets selectable object.
		/// </summary>
		public override GameObject GetSelectableObject()
		{
			// When the configured first selectable is missing or hidden, the panels are tried in a
			// fixed order and the first one that is active and offers a selectable wins; otherwise
			// the base result is used.
			if (mFirstSelectable == null || !mFirstSelectable.isActiveAndEnabled)
			{
				if (mTutorialPanel != null && mTutorialPanel.isActiveAndEnabled)
				{
					Selectable lSelectable = mTutorialPanel.GetSelectableObject();
					if (lSelectable != null)
					{
						return lSelectable.gameObject;
					}
				}

				if (mJournalPanel != null && mJournalPanel.isActiveAndEnabled)
				{
					Selectable lSelectable = mJournalPanel.GetSelectableObject();
					if (lSelectable != null)
					{
						return lSelectable.gameObject;
					}
				}

				if (mSkillPanel != null && mSkillPanel.isActiveAndEnabled)
				{
					Selectable lSelectable = mSkillPanel.GetSelectableObject();
					if (lSelectable != null)
					{
						return lSelectable.gameObject;
					}
				}

				if (mInventoryPanel != null && mInventoryPanel.isActiveAndEnabled)
				{
					Selectable lSelectable = mInventoryPanel.GetSelectableObject();
					if (lSelectable != null)
					{
						return lSelectable.gameObject;
					}
				}

				if (mDiplomacyPanel != null && mDiplomacyPanel.isActiveAndEnabled)
				{
					Selectable lSelectable = mDiplomacyPanel.GetSelectableObject();
					if (lSelectable != null)
					{
						return lSelectable.gameObject;
					}
				}
			}

			return base.GetSelectableObject();
		}

		#endregion

		#region Sheets

		private void UpdateSheets()
		{
			// Exactly one sheet, the one at mSheetIndex, is faded in; entries without an object or
			// a CanvasGroupFader are skipped.
			for (int i = 0; i < mSheets.Length; i++)
			{
				GameObject lObject = mSheets[i];
				if (lObject == null)
				{
					continue;
				}

				CanvasGroupFader lFader = lObject.GetComponent<CanvasGroupFader>();
				if (lFader == null)
				{
					continue;
				}

				if (i == mSheetIndex)
				{
					lFader.FadeIn();
				}
				else
				{
					lFader.FadeOut();
				}
			}

			// The hint labels show the description of the neighbouring tabs; when no tab is
			// returned for a neighbour, the label is set to an empty text id.
			Tab lTab = mTabs != null ? mTabs.GetTab(mSheetIndex + 1) : null;
			if (mNextTabLabel != null)
			{
				mNextTabLabel.TextId = lTab != null ? lTab.DescriptionId : string.Empty;
			}

			lTab = mTabs != null ? mTabs.GetTab(mSheetIndex - 1): null;
			if (mPrevTabLabel != null)
			{
				mPrevTabLabel.TextId = lTab != null ? lTab.DescriptionId : string.Empty;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Called when Navigation Tabs is selected.
		/// </summary>
		public void NavigationTabSelected()
		{
			Tab lTab = mTabs.SelectedTab;
			if (lTab != null)
			{
				// The tab's Data holds a sheet index; assigning it through SheetIndex clamps it
				// and refreshes the form.
				SheetIndex = lTab.Data;
			}
		}

		/// <summary>
		/// Selects the sheet.
		/// </summary>
		/// <param name="index">The index.</param>
		public void SelectSheet(int index = -1)
		{
			// A negative index, such as Sheet.None from Show, reopens the remembered sheet
			// instead.
			SheetIndex = index < 0 ? mSheetChachedIndex : index;
			if (mTabs != null)
			{
				// Uses the clamped mSheetIndex so the highlighted tab matches the sheet actually
				// shown.
				mTabs.SelectTab(mSheetIndex);
			}
		}

		/// <summary>
		/// Handels the 'Close' button events.
		/// </summary>
		public void PressClose()
		{
			MenuComponent lMenu = GetComponentInChildren<MenuComponent>();
			// With menu tabs open, the first press only closes them and a second press closes the
			// form.
			if (lMenu != null && lMenu.IsAnyTabOpen())
			{
				lMenu.CloseAllTabs();
			}
			else
			{
				DeactivateSelf();
			}
		}

		#endregion

		#region Static Access

		/// <summary>
		/// Show the instance.
		/// </summary>
		/// <param name="theActor">The actor.</param>
		/// <param name="theSheet">The sheet.</param>
		public static HeroForm Show(Actor theActor, Sheet theSheet = Sheet.None, Form.EventHandler theBeforeActivate = null, Form.EventHandler theAfterDeactivate = null)
		{
			// Returns null when no form manager can be resolved.
			Engine.UI.FormManager lManager = Engine.DContainer.Resolve<Engine.UI.FormManager>();
			if (lManager == null)
			{
				return null;
			}

			HeroForm lForm = lManager.Activate<HeroForm>(PrefabName, PrefabName, theBeforeActivate, theAfterDeactivate);
			if (lForm != null)
			{
				// The actor is set before the sheet; each setter only invalidates the state when
				// its value changes.
				lForm.Actor = theActor;
				lForm.SelectSheet((int)theSheet);
			}

			return lForm;
		}

		#endregion
	}
}
