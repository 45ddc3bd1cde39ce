/*
 * Drives the castle menu form, which has a row of menu items indexed by the MenuItems enum and
 * three detail panels for building, repairing and crafting ammunition. Assigning Castle or Actor
 * only marks the menu as stale. Update and each activation call UpdateState, which rebuilds item
 * visibility and then pushes actor, castle, cell and recipe data into the items. SelectMenuItem
 * fills the description label and sets up the panel that matches the chosen item. PressBuild and
 * PressRepair record an ActionResult and then deactivate the form, so callers read Result once it
 * closes.
 */
using System;
using UnityEngine;
using Engine;
using Engine.Attributes;
using Engine.Common;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Data;
using Quavetro.Game.UI;
using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;
using Quavetro.Game.Buildings;
using Quavetro.Game.UI.Castle;

namespace Quavetro.Game.UI.Forms
{
	public class CastleForm : Form
	{
		public const string PrefabName = "Castle";
		
		[FieldName("Build Panel")]
		[SerializeField] private CastleBuildPanel mBuildPanel = null;
		[FieldName("Repair Panel")]
		[SerializeField] private CastleRepairPanel mRepairPanel = null;
		[SerializeField][FieldName("Ammunition Panel")] private CastleAmmunitionPanel mAmmunitionPanel = null;
		[SerializeField][FieldName("Description Label")] private TextLabel mDescriptionLabel = null;
		/// <summary>
		/// GetMenuItem and UpdateMenuItemData index this array by casting MenuItems values to int,
		/// so slot 0 must hold the tower header, slot 7 the repair item, and so on. A shorter array
		/// makes GetMenuItem return null for the slots it lacks.
		/// </summary>
		[Tooltip("Элементы должны идти в том же порядке как в enum MenuItems")]
		[SerializeField] private CastleMenuItem[] mMenuItems;
		private Quavetro.Game.Buildings.Castle mCastle = null;
		private Quavetro.Game.Actors.Actor mActor = null;
		/// <summary>
		/// Set when Castle or Actor changes or the form activates. UpdateMenuState clears it and
		/// rebuilds the menu once, so the per-frame Update does no work while nothing has changed.
		/// </summary>
		private bool mInvalidMenuState = false;
		
		/// <summary>
		/// Values double as indices into mMenuItems; None is -1 so that GetMenuItem rejects it.
		/// </summary>
		public enum MenuItems {
			None = -1,
			TowerHeader = 0,
			Ammunition1 = 1,
			Ammunition2 = 2,
			CastleHeader = 3,
			Citadel = 4,
			Wall = 5,
			Tower = 6,
			Repair = 7
		}
		
		public enum PanelTypes {
			None,
			Build,
			Repair,
			Ammunition
		}
		
		/// <summary>
		/// Outcome the caller reads after the form deactivates; None means neither build nor repair
		/// was pressed since the last expose or activation.
		/// </summary>
		public enum ActionResult {
			None,
			Build,
			Reapair
		}
		private ActionResult mResult = ActionResult.None;
		private GameBalance mGameBalance = null;
		
		public CastleForm(): base ()
		{
		}
		
		public Quavetro.Game.Buildings.Castle Castle {
			get {
				return mCastle;
			}
			set {
				// Only a different reference marks the menu stale; assigning the same castle again
				// does not trigger a rebuild.
				if (!object.ReferenceEquals(mCastle, value)) {
					mCastle = value;
					mInvalidMenuState = true;
				}
			}
		}
		
		public Quavetro.Game.Actors.Actor Actor {
			get {
				return mActor;
			}
			set {
				// As with Castle, a new reference defers the menu rebuild to the next UpdateState.
				if (!object.ReferenceEquals(mActor, value)) {
					mActor = value;
					mInvalidMenuState = true;
				}
			}
		}

		public string DescriptionText {
			get {
				return mDescriptionLabel != null ? mDescriptionLabel.Text : string.Empty;
			}
			set {
				if (mDescriptionLabel != null) {
					mDescriptionLabel.Text = value;
				}
			}
		}

		public string DescriptionTextId {
			get {
				return mDescriptionLabel != null ? mDescriptionLabel.TextId : string.Empty;
			}
			set {
				if (mDescriptionLabel != null) {
					// Clears literal text left by DescriptionText before switching the label over
					// to the id.
					mDescriptionLabel.Text = string.Empty;
					mDescriptionLabel.TextId = value;
				}
			}
		}

		public ActionResult Result {
			get {
				return mResult;
			}
		}

		public CastleBuildPanel BuildPanel {
			get {
				return mBuildPanel;
			}
		}

		public CastleRepairPanel RepairPanel {
			get {
				return mRepairPanel;
			}
		}
		
		/// <summary>
		/// Runs every frame, but UpdateMenuState only rebuilds when mInvalidMenuState is set.
		/// </summary>
		protected void Update()
		{
			UpdateState();
		}
		
		protected override void OnExpose()
		{
			base.OnExpose();
			
			// The game balance supplies the recipe lookups and the repair description key used
			// later by UpdateMenuItemData and the panel updates.
			DContainer.TryResolve<GameBalance>(out mGameBalance);
			
			// Reset on each expose so that a press from an earlier showing is not reported again.
			mResult = ActionResult.None;
			if (mBuildPanel != null) {
				mBuildPanel.Expose();
			}
			if (mRepairPanel != null) {
				mRepairPanel.Expose();
			}
			foreach (CastleMenuItem aMenuItem in mMenuItems) {
				aMenuItem.Expose();
			}
		}
		
		protected override void OnDispose()
		{
			mGameBalance = null;
			mActor = null;
			mCastle = null;
			if (mBuildPanel != null) {
				mBuildPanel.Dispose();
			}
			if (mRepairPanel != null) {
				mRepairPanel.Dispose();
			}
			foreach (CastleMenuItem aMenuItem in mMenuItems) {
				aMenuItem.Dispose();
			}
			base.OnDispose();
		}
		
		protected override void OnActivate()
		{
			base.OnActivate();
			mResult = ActionResult.None;
			// Forces a rebuild on every activation even if Castle and Actor are unchanged, so the
			// menu reflects castle changes made while the form was hidden. InvalidateMenuItems
			// then lets each item refresh its own state.
			mInvalidMenuState = true;
			InvalidateMenuItems();
			UpdateState();
		}
		
		public void InvalidateMenuItems()
		{
			foreach (CastleMenuItem aMenuItem in mMenuItems) {
				aMenuItem.InvalidateState();
			}
		}
		
		public void UpdateState()
		{
			UpdateMenuState();
		}

		public void UpdateMenuState()
		{
			// The flag is cleared before the rebuild, so one change causes exactly one rebuild.
			if (mInvalidMenuState) {
				mInvalidMenuState = false;
				OnUpdateMenuState();
			}
		}

		/// <summary>
		/// Requires Castle to be set, because mCastle and its parts are read without a check. All
		/// items are hidden first, then the castle header plus one of three cases is shown. With no
		/// citadel material only Citadel appears. With HpRatio at or below 0.9 only Repair appears
		/// (0.85 qualifies, 0.91 does not). Otherwise the upgrade items and the tower group are
		/// evaluated, and the tower and ammunition items stay hidden in the first two cases.
		/// </summary>
		private void OnUpdateMenuState()
		{
			ShowMenuItems(false);

			ShowMenuItem(MenuItems.CastleHeader, true);
			if (mCastle.Citadel.Material == CastlePartMaterial.None) {
				ShowMenuItem(MenuItems.Citadel, true);
			} else if (mCastle.HpRatio <= 0.9f) {
				ShowMenuItem(MenuItems.Repair, true);
			} else {
				// Citadel stays offered while its MaterialLevel is below 3, or once
				// IsMaterialUpgradedToMax holds and its material is not Stone; a level 3 Stone
				// citadel is therefore hidden.
				bool aState = mCastle.Citadel.MaterialLevel < 3 || (mCastle.IsMaterialUpgradedToMax() && mCastle.Citadel.Material != CastlePartMaterial.Stone);
				ShowMenuItem(MenuItems.Citadel, aState);
				// Wall is offered below MaterialLevel 3, or at level 3 when its material differs
				// from the citadel's.
				aState = mCastle.LeftWall.MaterialLevel < 3 || mCastle.Citadel.Material != mCastle.LeftWall.Material;
				ShowMenuItem(MenuItems.Wall, aState);
				// Tower additionally needs the wall at MaterialLevel above 0, then follows the
				// same rule as the wall: below level 3, or a material different from the
				// citadel's.
				aState = mCastle.LeftWall.MaterialLevel > 0 && (mCastle.LeftTower.MaterialLevel < 3 || mCastle.Citadel.Material != mCastle.LeftTower.Material);
				ShowMenuItem(MenuItems.Tower, aState);
				// The tower header and both ammunition slots appear together, and only once the
				// left tower's Level is above 0.
				aState = mCastle.LeftTower.Level > 0;
				ShowMenuItem(MenuItems.TowerHeader, aState);
				ShowMenuItem(MenuItems.Ammunition1, aState);
				ShowMenuItem(MenuItems.Ammunition2, aState);
			}

			UpdateMenuItemData();
		}

		/// <summary>
		/// Fills every item whether visible or not, and skips any slot whose item is not of the
		/// expected subtype. Build items get the recipe for the next level, Level + 1, so a citadel
		/// at level 2 shows the level 3 recipe. They get null when the castle has no Data or that
		/// level is not found. Ammunition items get the recipes named by the left tower's current
		/// level settings.
		/// </summary>
		protected void UpdateMenuItemData()
		{
			CastlePartLevel aTowerLevelSettings = mCastle.LeftTower.LevelData;

			CastleTowerMenuItem aMenuItemTowerHeader = mMenuItems[(int)MenuItems.TowerHeader] as CastleTowerMenuItem;
			if (aMenuItemTowerHeader != null) {
				aMenuItemTowerHeader.Castle = mCastle;
			}
			// Боеприпасы на башне
			CastleAmmunitionMenuItem aMenuItemAmmunition1 = mMenuItems[(int)MenuItems.Ammunition1] as CastleAmmunitionMenuItem;
			if (aMenuItemAmmunition1 != null) {
				aMenuItemAmmunition1.Actor = mActor;
				aMenuItemAmmunition1.Castle = mCastle;
				aMenuItemAmmunition1.Cell = mCastle.AmmunitionCell1;
				// Without tower level settings the recipe is null; otherwise WeaponAmmmoId1 is
				// looked up in the game balance recipes.
				aMenuItemAmmunition1.Recipe = aTowerLevelSettings != null ? mGameBalance.Recipes.Get(aTowerLevelSettings.WeaponAmmmoId1) : null;
			}
			CastleAmmunitionMenuItem aMenuItemAmmunition2 = mMenuItems[(int)MenuItems.Ammunition2] as CastleAmmunitionMenuItem;
			if (aMenuItemAmmunition2 != null) {
				aMenuItemAmmunition2.Actor = mActor;
				aMenuItemAmmunition2.Castle = mCastle;
				aMenuItemAmmunition2.Cell = mCastle.AmmunitionCell2;
				aMenuItemAmmunition2.Recipe = aTowerLevelSettings != null ? mGameBalance.Recipes.Get(aTowerLevelSettings.WeaponAmmmoId2) : null;
			}
			
			CastleHeaderMenuItem aMenuItemHeader = mMenuItems[(int)MenuItems.CastleHeader] as CastleHeaderMenuItem;
			if (aMenuItemHeader != null) {
				aMenuItemHeader.Castle = mCastle;
			}
			// Развитие замка
			CastleBuildMenuItem aMenuItemBuild1 = mMenuItems[(int)MenuItems.Citadel] as CastleBuildMenuItem;
			if (aMenuItemBuild1 != null) {
				aMenuItemBuild1.Actor = mActor;
				aMenuItemBuild1.Castle = mCastle;
				CastlePartLevel aLevelSettings = mCastle.Data?.GetPartLevel(mCastle.Citadel.Type, mCastle.Citadel.Level + 1);
				aMenuItemBuild1.Recipe = aLevelSettings != null ? aLevelSettings.Recipe : null;
			}
			CastleBuildMenuItem aMenuItemBuild2 = mMenuItems[(int)MenuItems.Wall] as CastleBuildMenuItem;
			if (aMenuItemBuild2 != null) {
				aMenuItemBuild2.Actor = mActor;
				aMenuItemBuild2.Castle = mCastle;
				CastlePartLevel aLevelSettings = mCastle.Data?.GetPartLevel(mCastle.LeftWall.Type, mCastle.LeftWall.Level + 1);
				aMenuItemBuild2.Recipe = aLevelSettings != null ? aLevelSettings.Recipe : null;
			}
			CastleBuildMenuItem aMenuItemBuild3 = mMenuItems[(int)MenuItems.Tower] as CastleBuildMenuItem;
			if (aMenuItemBuild3 != null) {
				aMenuItemBuild3.Actor = mActor;
				aMenuItemBuild3.Castle = mCastle;
				CastlePartLevel aLevelSettings = mCastle.Data?.GetPartLevel(mCastle.LeftTower.Type, mCastle.LeftTower.Level + 1);
				aMenuItemBuild3.Recipe = aLevelSettings != null ? aLevelSettings.Recipe : null;
			}
		}

		public CastleMenuItem GetMenuItem(MenuItems theItem)
		{
			int aMenuIndex = (int)theItem;
			// Out-of-range values, including None (-1), return null instead of throwing, so
			// ShowMenuItem ignores them.
			if (aMenuIndex < 0 || aMenuIndex >= mMenuItems.Length) {
				return null;
			}
			return mMenuItems[aMenuIndex];
		}

		private void ShowMenuItems(bool state)
		{
			foreach (CastleMenuItem aMenuItem in mMenuItems) {
				aMenuItem.gameObject.SetActive(state);
			}
		}

		private void ShowMenuItem(MenuItems theMenuItem, bool theValue) {
			CastleMenuItem aMenuItem = GetMenuItem(theMenuItem);
			if (aMenuItem != null) {
				aMenuItem.gameObject.SetActive(theValue);
			}
		}

		/// <summary>
		/// Points the build panel at the part of the given type and its next level. With no castle,
		/// or no part at that place, PartIndex falls back to int.MaxValue and Recipe to null.
		/// </summary>
		private void UpdateBuildPanel(CastlePartType theType)
		{
			if (mBuildPanel == null) {
				return;
			}
			mBuildPanel.Actor = mActor;
			mBuildPanel.PartType = theType;
			// GetLeftPartPlace turns the part type into its left-side place, so the left part's
			// level decides the next level shown.
			Quavetro.Game.Buildings.CastlePart aCastlePart = mCastle != null ? mCastle.GetPart(Quavetro.Game.Buildings.Castle.GetLeftPartPlace(theType)) : null;
			if (aCastlePart != null) {
				mBuildPanel.PartIndex = Quavetro.Game.Settings.Castle.GetPartIndex(aCastlePart.Type, aCastlePart.Level + 1);
			} else {
				mBuildPanel.PartIndex = int.MaxValue;
			}
			Quavetro.Game.Settings.Castle aData = mCastle != null ? mCastle.Data : null;
			CastlePartLevel aLevelSettings = aData != null && aCastlePart != null ? aData.GetPartLevel(aCastlePart.Type, aCastlePart.Level + 1) : null;
			if (aLevelSettings != null) {
				mBuildPanel.Recipe = aLevelSettings.Recipe;
			} else {
				mBuildPanel.Recipe = null;
			}
		}

		/// <summary>
		/// Besides the panel data, this switches the description label to the game balance's repair
		/// text id, replacing the text SelectMenuItem set just before.
		/// </summary>
		private void UpdateRepairPanel()
		{
			if (mRepairPanel == null) {
				return;
			}
			mRepairPanel.Actor = mActor;
			mRepairPanel.Castle = mCastle;
			Recipe aRecipe = mCastle != null ? mCastle.GetRepairRecipe() : null;
			mRepairPanel.Recipe = aRecipe;
			DescriptionTextId = mGameBalance.Buildings.keyRepair;
		}

		/// <summary>
		/// The item's Type picks slot 1 or 2. The same choice selects both the recipe id from the
		/// left tower's level settings and the castle cell.
		/// </summary>
		private void UpdateAmmuntionPanel(CastleAmmunitionMenuItem theMenuItem)
		{
			if (mAmmunitionPanel == null || mCastle == null || theMenuItem == null) {
				return;
			}
			string anAmmoRecipeId = String.Empty;
			CastlePartLevel aTowerLevelSettings = mCastle.LeftTower.LevelData;
			if (aTowerLevelSettings != null) {
				anAmmoRecipeId = theMenuItem.Type == MenuItems.Ammunition1 ? aTowerLevelSettings.WeaponAmmmoId1 : aTowerLevelSettings.WeaponAmmmoId2;
			}
			mAmmunitionPanel.Actor = mActor;
			mAmmunitionPanel.Castle = mCastle;
			mAmmunitionPanel.Recipe = mGameBalance.Recipes.Get(anAmmoRecipeId);
			mAmmunitionPanel.Cell = theMenuItem.Type == MenuItems.Ammunition1 ? mCastle.AmmunitionCell1 : mCastle.AmmunitionCell2;
		}

		/// <summary>
		/// Null is ignored. Old tag handlers are cleared before the new item's resolver is added,
		/// so handlers from earlier selections do not pile up. Header items match no case and leave
		/// all panels as they are.
		/// </summary>
		public void SelectMenuItem(CastleMenuItem theMenuItem)
		{
			if (theMenuItem == null) {
				return;
			}
			// Обновляем данные панели нужного типа
			if (mDescriptionLabel != null) {
				mDescriptionLabel.ClearTagHandlers();
				mDescriptionLabel.Text = theMenuItem.GetDescriptionText();
				mDescriptionLabel.AddTagHandler(theMenuItem.GetDescriptionTagResolver());
			}
			switch (theMenuItem.Type) {
				case MenuItems.Citadel:
					UpdateBuildPanel(CastlePartType.Citadel);
					break;
				case MenuItems.Wall:
					UpdateBuildPanel(CastlePartType.Wall);
					break;
				case MenuItems.Tower:
					UpdateBuildPanel(CastlePartType.Tower);
					break;
				case MenuItems.Repair:
					UpdateRepairPanel();
					break;
				case MenuItems.Ammunition1:
				case MenuItems.Ammunition2:
					UpdateAmmuntionPanel(theMenuItem as CastleAmmunitionMenuItem);
					break;
			}
		}

		/// <summary>
		/// Deactivates only panels that are currently active and leaves hidden ones untouched.
		/// </summary>
		public void HideAllPanel()
		{
			if (mBuildPanel != null && mBuildPanel.gameObject != null && mBuildPanel.gameObject.activeSelf) {
				mBuildPanel.gameObject.SetActive(false);
			}
			if (mRepairPanel != null && mRepairPanel.gameObject != null && mRepairPanel.gameObject.activeSelf) {
				mRepairPanel.gameObject.SetActive(false);
			}
			if (mAmmunitionPanel != null && mAmmunitionPanel.gameObject != null && mAmmunitionPanel.gameObject.activeSelf) {
				mAmmunitionPanel.gameObject.SetActive(false);
			}
		}
		
		public void PressBuild()
		{
			// Result is set before DeactivateSelf so that it is already in place when the closing
			// form is handled.
			mResult = ActionResult.Build;
			DeactivateSelf();
		}
		
		public void PressRepair()
		{
			mResult = ActionResult.Reapair;
			DeactivateSelf();
		}
		
		/// <summary>
		/// Only asks each menu item to refresh its own state; the menu layout is not rebuilt here.
		/// </summary>
		public void PressCraftAmmunition()
		{
			InvalidateMenuItems();
		}
	}
}
