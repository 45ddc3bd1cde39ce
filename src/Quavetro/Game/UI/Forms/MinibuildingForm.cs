/*
 * Drives the menu for one building slot, offering build, repair and production choices for a given
 * actor and building. Each update sets the title, refreshes the building's product id and rebuilds
 * the menu. The menu is built by hiding every item, then showing build options for an empty slot,
 * the building's own item when it is at full health, or repair otherwise. Product rows are cloned
 * from a template object and reused on later updates. Choosing a menu item fills the matching
 * detail panel and description. The build, repair and destroy buttons store an ActionResult and
 * close the form so the caller can read Result.
 */
using System;
using System.Linq;
using UnityEngine;
using Engine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using Engine.Storage.Collections;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.Settings;
using Building = Quavetro.Game.Buildings.Building;
using Quavetro.Game.UI.Minibuilding;
using Quavetro.Game.Utils;
using UnityEngine.Serialization;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Forms
{
    /// <summary>
    /// Uses GameBalance, resolved on each expose, for building levels and repair recipes, so the
    /// panel updates depend on that expose having happened.
    /// </summary>
    public class MinibuildingForm : StateForm
    {
        public enum ActionResult
        {
            None,
            Build,
            Repair,
            Remove,
        }

        /// <summary>
        /// Positions index mMenuItems; ShowMenuItem casts a BuildingType to this enum, so building
        /// type values must line up with the first three entries.
        /// </summary>
        public enum MenuItems
        {
            Greenhouse,
            Coop,
            Sheepfold,
            Repair,
        }

        [FormerlySerializedAs("mInfoPanel")]
        [FieldName("Product Panel")]
        [SerializeField]
        private MinibuildingProductPanel mProductPanel = null;

        [FormerlySerializedAs("buildPanel")]
        [SerializeField]
        [FieldName("Build Panel")]
        private MinibuildingBuildPanel mBuildPanel = null;

        [FormerlySerializedAs("repairPanel")]
        [SerializeField]
        [FieldName("Repair Panel")]
        private MinibuildingRepairPanel mRepairPanel = null;

        [SerializeField]
        [FieldName("Production Group")]
        private GameObject mProducuctionGroup = null;        

        [SerializeField]
        [FieldName("Title Label")]
        private TextLabel mTitleLabel = null;

        [SerializeField]
        [FieldName("Description Label")]
        private TextLabel mDescriptionLabel = null;

        /// <summary>
        /// Serialized array ordered like MenuItems, with Greenhouse at 0 through Repair at 3.
        /// </summary>
        [SerializeField]
        private MinibuildingMenuItem[] mMenuItems = null;

        [SerializeField]
        [FieldName("Product Menu Item")]
        private GameObject mProductMenuObject = null;

        /// <summary>
        /// Title ids laid out three per building type, one per level, with index 9 for an empty
        /// slot; see UpdateTitle.
        /// </summary>
        [SerializeField]
        private string[] mTitleIds = null;

        private Building mBuilding = null;
        private Actor mActor = null;
        private MinibuildingMenuItem mSelectedMenuItem = null;
        /// <summary>
        /// None until one of the press handlers runs, and reset on each expose and activate.
        /// </summary>
        private ActionResult mResult = ActionResult.None;
        private GameBalance mGameBalance = null;
        
        public const string PrefabName = "Minibuilding";

        #region Properties
        public Building Building
        {
            get { return mBuilding; }
            set
            {
                // Reference comparison, so assigning the same building does not force a rebuild.
                if (!object.ReferenceEquals(mBuilding, value))
                {
                    mBuilding = value;

                    InvalidateState();
                }
            }
        }

        public Actor Actor
        {
            get { return mActor; }
            set 
            { 
                if(!object.ReferenceEquals(mActor, value))
                {
                    mActor = value;
                    
                    InvalidateState();
                }
            }
        }

        public MinibuildingBuildPanel BuildPanel
        {
            get { return mBuildPanel; }
        }

        public MinibuildingRepairPanel RepairPanel
        {
            get { return mRepairPanel; }
        }

        public string DescriptionText
        {
            get { return (mDescriptionLabel != null) ? mDescriptionLabel.Text : string.Empty; }
            set 
            { 
                if(mDescriptionLabel != null)
                {
                    mDescriptionLabel.Text = value;
                }
            }
        }

        public MinibuildingMenuItem SelectedMenuItem
        {
            get { return mSelectedMenuItem; }
        }

        public ActionResult Result
        {
            get { return mResult; }
        }
        #endregion
        // ------------------------------------------------------
        #region Operations
        protected override void OnExpose()
        {
            base.OnExpose();

            mResult = ActionResult.None;

            DContainer.TryResolve<GameBalance>(out mGameBalance);

            if (mBuildPanel != null)
            {
                mBuildPanel.Expose();
            }

            if (mRepairPanel != null)
            {
                mRepairPanel.Expose();
            }

            if (mProductPanel != null)
            {
                mProductPanel.Expose();
            }

            // All detail panels start hidden and the description empty until a menu item is
            // selected.
            HideAllPanel();
            DescriptionText = string.Empty;
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            mGameBalance = null;
            mSelectedMenuItem = null;
            mActor = null;
            mBuilding = null;

            if (mBuildPanel != null)
            {
                mBuildPanel.Dispose();
            }

            if (mRepairPanel != null)
            {
                mRepairPanel.Dispose();
            }

            if (mProductPanel != null)
            {
                mProductPanel.Dispose();
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            mResult = ActionResult.None;
            // Updated at once so the menu matches the current building as soon as the form opens.
            UpdateState();
        }

        protected override void OnUpdateState()
        {
            UpdateTitle();

            if (mBuilding != null)
            {
                // The product id is refreshed before the menu is rebuilt, so the product rows read
                // the current value.
                mBuilding.UpdateProductId();
            }

            UpdateMenuState();
        }

        /// <summary>
        /// Product i goes into the sibling slot straight after the template, at template index + 1
        /// + i; for example, with the template at index 3, product 0 uses child 4. An existing
        /// child is reused and a missing one is cloned from the template.
        /// </summary>
        public void UpdateProductItems()
        {
            if (mBuilding == null || mBuilding.Data == null || mProductMenuObject == null)
            {
                return;
            }

            List<BuildingProduct> lProducts = mBuilding.Data.Products;
            Transform lProductParent = mProductMenuObject.transform.parent;
            int lSiblingIndex = mProductMenuObject.transform.GetSiblingIndex();

            for (int i = 0; i < lProducts.Count; i++)
            {
                BuildingProduct lProduct = lProducts[i];

                if (lProduct == null)
                {
                    // A null product is skipped but still takes its index, so its slot stays
                    // hidden and later products keep their positions.
                    continue;
                }

                MinibuildingProductItem lProductItem = null;
                int lProductItemIndex = i + lSiblingIndex + 1;
                Transform lTransform = lProductItemIndex < lProductParent.childCount ? lProductParent.GetChild(lProductItemIndex) : null;

                if (lTransform != null)
                {
                    lProductItem = lTransform.GetComponent<MinibuildingProductItem>();
                }
                else
                {
                    // The clone is appended as the last child, which is the slot just computed
                    // when the children up to it already exist.
                    GameObject lProductItemGameObject = UnityEngine.Object.Instantiate(mProductMenuObject, lProductParent);
                    lProductItem = lProductItemGameObject != null ? lProductItemGameObject.GetComponent<MinibuildingProductItem>() : null;
                }

                if (lProductItem == null)
                {
                    continue;
                }

                lProductItem.gameObject.SetActive(true);
                // Index stores the sibling position, while ProductIndex stores the position in the
                // product list.
                lProductItem.Index = lProductItemIndex;
                lProductItem.Type = MinibuildingMenuItem.Types.Product;
                lProductItem.Actor = mActor;
                lProductItem.Building = mBuilding;
                lProductItem.Product = lProduct;
                lProductItem.ProductIndex = i;
                lProductItem.InvalidateState();
                lProductItem.UpdateState();
            }
        }

        public void HideAllProductItems()
        {
            if (mProductMenuObject == null)
            {
                return;
            }

            Transform lProductParent = mProductMenuObject.transform.parent;
            int lStartIndex = mProductMenuObject.transform.GetSiblingIndex();

            // Starts at the template itself, so the template is hidden along with every row after
            // it, whether or not the row is a product item.
            for (int i = lStartIndex; i < lProductParent.childCount; i++)
            {
                Transform lTransform = lProductParent.GetChild(i);

                if (lTransform == null)
                {
                    continue;
                }

                lTransform.gameObject.SetActive(false);
            }
        }

        private void UpdateMenuState()
        {
            // Everything is hidden first, and the branches below switch back on only the items
            // that apply.
            ShowMenuItems(false);
            HideAllProductItems();

            if (mBuilding != null)
            {
                // The production group is shown only for a built building, not for an empty slot.
                mProducuctionGroup.SetActive(mBuilding.Type != BuildingType.None);

                if (mBuilding.Type == BuildingType.None)
                {
                    ShowMenuItem(MenuItems.Coop, true);
                    ShowMenuItem(MenuItems.Sheepfold, true);
                    ShowMenuItem(MenuItems.Greenhouse, true);
                }
                else
                {
                    if (mBuilding.IsFullHp)
                    {
                        // A built building at full health shows its own menu item and a damaged
                        // one shows only Repair.
                        ShowMenuItem((MenuItems)mBuilding.Type, true);
                    }
                    else
                    {
                        ShowMenuItem(MenuItems.Repair, true);
                    }
                }
            }

            UpdateProductItems();
        }

        /// <summary>
        /// Returns an empty id for any index outside the array, including the -1 used when there is
        /// no building.
        /// </summary>
        protected string GetTileId(int theIndex)
        {
            if (theIndex >= 0 && theIndex < mTitleIds.Length)
            {
                return mTitleIds[theIndex];
            }

            return string.Empty;
        }

        public void UpdateTitle()
        {
            if (mTitleLabel != null)
            {
                // Index is type * 3 + level - 1; for example, type 1 at level 2 gives 1 * 3 + 2 -
                // 1 = 4.
                int lTitleIndex = mBuilding != null ? ((int)mBuilding.Type * 3) + mBuilding.Level - 1 : -1;
                // An empty slot overrides the formula and always uses index 9.
                lTitleIndex = mBuilding != null && mBuilding.Type == BuildingType.None ? 9 : lTitleIndex;

                mTitleLabel.TextId = GetTileId(lTitleIndex);
            }
        }

        private void UpdateBuildPanel(BuildingType theType, int theLevel = 1)
        {
            if (mBuildPanel == null)
            {
                return;
            }

            // With no data for this type and level, the recipe is cleared and the description left
            // empty.
            BuildingLevel lBuildingData = mGameBalance.Buildings.GetBuildingData(theType, theLevel);
            mBuildPanel.Actor = mActor;
            mBuildPanel.BuildingType = theType;
            mBuildPanel.BuildingLevel = theLevel;
            mBuildPanel.Building = mBuilding;

            if (lBuildingData != null)
            {
                mBuildPanel.Recipe = lBuildingData.Recipe;
                // The description key is wrapped in braces before it is given to the label.
                DescriptionText = "{" + lBuildingData.KeyDescription + "}";
            }
            else
            {
                mBuildPanel.Recipe = null;
                DescriptionText = string.Empty;
            }
        }

        private void UpdateRepairPanel()
        {
            if (mRepairPanel == null)
            {
                return;
            }

            mRepairPanel.Actor = mActor;
            // The repair recipe is taken from GameBalance for the current building.
            mRepairPanel.Recipe = mGameBalance.Buildings.GetRepairRecipe(mBuilding);
            mRepairPanel.Building = mBuilding;

            DescriptionText = "{" + mGameBalance.Buildings.keyRepair + "}";
        }

        private void UpdateProductionPanel(MinibuildingProductItem theProductItem)
        {
            if (mProductPanel == null || mBuilding == null || theProductItem == null)
            {
                return;
            }

            mProductPanel.Actor = mActor;
            mProductPanel.Building = mBuilding;
            mProductPanel.Product = theProductItem.Product;
        }

        private void ShowMenuItems(bool state)
        {
            foreach (var item in mMenuItems)
            {
                item.gameObject.SetActive(state);
            }
        }

        private void ShowMenuItem(MenuItems theMenuItemType, bool theValue)
        {
            int lIndex = (int)theMenuItemType;

            // Indexes beyond the serialized array are ignored rather than throwing.
            if(lIndex >= mMenuItems.Length)
            {
                return;
            }

            mMenuItems[(int)theMenuItemType].gameObject.SetActive(theValue);
        }

        /// <summary>
        /// Stores the selection, sets its description text, then fills the detail panel that
        /// matches the item type; a null item is ignored.
        /// </summary>
        public void SelectMenuItem(MinibuildingMenuItem theMenuItem)
        {
            if(theMenuItem == null)
            {
                return;
            }

            mSelectedMenuItem = theMenuItem;
            DescriptionText = theMenuItem.GetDescriptionText();

            switch(theMenuItem.Type)
            {
                case MinibuildingMenuItem.Types.Build:
                    // The item's Index is read as the building type, and the panel shows the level
                    // after the current one; for example, a level 1 building gives level 2.
                    UpdateBuildPanel((BuildingType)theMenuItem.Index, mBuilding.Level + 1);
                    break;
                case MinibuildingMenuItem.Types.Repair:
                    UpdateRepairPanel();
                    break;
                case MinibuildingMenuItem.Types.Product:
                    UpdateProductionPanel(theMenuItem as MinibuildingProductItem);
                    break;
            }
        }

        public void HideAllPanel()
        {
            // Each panel is switched off only when it is active, and the null checks allow panels
            // to be left unassigned.
            if (mBuildPanel != null && mBuildPanel.gameObject != null && mBuildPanel.gameObject.activeSelf)
            {
                mBuildPanel.gameObject.SetActive(false);
            }

            if (mRepairPanel != null && mRepairPanel.gameObject != null && mRepairPanel.gameObject.activeSelf)
            {
                mRepairPanel.gameObject.SetActive(false);
            }

            if (mProductPanel != null && mProductPanel.gameObject != null && mProductPanel.gameObject.activeSelf)
            {
                mProductPanel.gameObject.SetActive(false);
            }
        }

        public void StartProduction()
        {
            // Only marks the state invalid, so the menu and product rows are rebuilt on the next
            // state update.
            InvalidateState();
        }

        public void StopProduction()
        {
            InvalidateState();
        }

        // Button click events
        public void PressBuild()
        {
            // The result is stored before closing so that code run on deactivation can read which
            // action was chosen.
            mResult = ActionResult.Build;
            DeactivateSelf();
        }

        public void PressRepair()
        {
            mResult = ActionResult.Repair;
            DeactivateSelf();
        }

        public void PressDestroy()
        {
            mResult = ActionResult.Remove;
            DeactivateSelf();
        }
        #endregion Operations
    }
}
