/*
 * Runs the ammunition crafting panel of a recipe component, which crafts into one castle storage
 * cell. OnUpdateState shows either the craft button or a message label, depending on whether the
 * actor can craft the recipe and whether the cell has room for the recipe's product count.
 * PressCraft repeats these checks, takes the ingredients, creates or tops up the cell, refreshes
 * the panel and raises CraftEvent.
 */
using Engine.Attributes;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Quavetro.Game.UI.Components;
using Engine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Castle
{
    public class CastleAmmunitionPanel : ItemRecipeComponent
    {
        [SerializeField]
        [FieldName("Craft Button")]
        protected Button mCraftButton;
        [SerializeField]
        [FieldName("Craft Block")]
        protected TextLabel mTextLabel;
        private global::Quavetro.Game.Buildings.Castle mCastle;
        private Cell mCell;
        /// <summary>
        /// Raised after each successful craft in PressCraft.
        /// </summary>
        [EventName("Repair Event")]
        [SerializeField]
        private ComponentEvent mCraftEvent = new ComponentEvent();

        public ComponentEvent CraftEvent
        {
            get { return mCraftEvent; }
        }

        public global::Quavetro.Game.Buildings.Castle Castle
        {
            get { return mCastle; }
            set { mCastle = value; }
        }

        public Cell Cell
        {
            get { return mCell; }
            set { mCell = value; }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Drops both references when the panel is disposed.
            mCastle = null;
            mCell = null;
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();

            ItemRecipe aItemRecipe = mRecipe as ItemRecipe;
            // With FreeSpace 3 and ProductCount 5, for example, the cell counts as overflowing.
            var aCellOverflow = aItemRecipe != null && mCell.FreeSpace < aItemRecipe.ProductCount;
            var aCanCraft = mActor != null && mActor.CanCraftRecipe(mRecipe);
            if (mTextLabel != null)
            {
                mTextLabel.gameObject.SetActive(!aCanCraft || aCellOverflow);
                // When both conditions block crafting, the full-cell message is shown in
                // preference to the no-ammo message.
                mTextLabel.TextId = aCellOverflow ? "CASTLE_AMMO_FULL" : "CASTLE_AMMO_NO";
            }
            if (mCraftButton != null)
            {
                mCraftButton.gameObject.SetActive(aCanCraft && !aCellOverflow);
            }
        }

        private void OnInput(int action, GameObject selectedObject)
        {
            // The Build action acts like a click, but only while the button exists and is
            // interactable.
            if (action == RewiredActions.Build && mCraftButton != null && mCraftButton.interactable)
            {
                PressCraft();
            }
        }

        public void PressCraft()
        {
            if (mCell == null || mActor == null || mRecipe == null)
            {
                return;
            }

            ItemRecipe aItemRecipe = mRecipe as ItemRecipe;
            if (aItemRecipe == null)
            {
                return;
            }

            // The checks from OnUpdateState run again, because PressCraft is public and can be
            // called while the button is hidden.
            if (mCell.FreeSpace < aItemRecipe.ProductCount || !mActor.CanCraftRecipe(mRecipe))
            {
                return;
            }

            // Ingredients are removed before the product is added to the cell.
            mActor.RemoveItemByRecipe(mRecipe);
            // An empty cell gets a new pack with the recipe id and product count; otherwise the
            // count is added to the pack already in the cell.
            if (mCell.IsEmpty)
            {
                mCell.CreatePack(aItemRecipe.Id, aItemRecipe.ProductCount);
            }
            else
            {
                mCell.AddItem(aItemRecipe.ProductCount);
            }
            // Invalidating the state lets the button and the label reflect the new cell contents
            // and the remaining ingredients.
            InvalidateState();
            mCraftEvent.Invoke();
        }

        [System.Serializable]
        public class ComponentEvent : UnityEvent
        {
        }
    }
}
