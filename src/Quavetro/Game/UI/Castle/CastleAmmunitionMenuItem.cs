/*
 * Shows one ammunition recipe row in the castle menu. Setting Actor, Cell or Recipe marks the
 * state invalid only when the value really changes, and OnUpdateState then refreshes the item
 * view, the title, the description and the amount. The title colour and the description text
 * depend on whether the actor can craft the recipe.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Engine.Attributes;
using Engine.UI;
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Castle
{
    public class CastleAmmunitionMenuItem : CastleMenuItem
    {
        [FormerlySerializedAs("mItem")]
        [FieldName("Item")]
        [SerializeField]
        private ItemView mItemComponent;
        [FieldName("Amount Label")]
        [SerializeField]
        private TextLabel mAmountLabel;
        public Color TitleActiveColor = new global::UnityEngine.Color32(99, 177, 80, 255);
        public Color TitleInactiveColor = new global::UnityEngine.Color32(219, 55, 23, 255);
        [SerializeField]
        [FieldName("Craft Not Available Message")]
        private string mCraftNotAvailableTextId = "NOT_ABLE_CRAFT";
        private Actor mActor;
        private Cell mCell;
        private ItemRecipe mRecipe;

        public Actor Actor
        {
            get { return mActor; }
            set
            {
                if (mActor != value)
                {
                    mActor = value;
                    mInvalidState = true;
                }
            }
        }

        public Cell Cell
        {
            get { return mCell; }
            set
            {
                if (mCell != value)
                {
                    mCell = value;
                    mInvalidState = true;
                }
            }
        }

        public ItemRecipe Recipe
        {
            get { return mRecipe; }
            set
            {
                if (mRecipe != value)
                {
                    mRecipe = value;
                    mInvalidState = true;
                }
            }
        }

        public string ItemId
        {
            // Falls back to the "NULL" id when no recipe is set.
            get { return mRecipe != null ? mRecipe.Id : "NULL"; }
        }

        public Item Item
        {
            get { return mItemComponent.Item; }
        }

        public override string GetDescriptionText()
        {
            // Without an item view item the description is empty. Otherwise header,
            // characteristics, effect, armour set and durability are appended in that order.
            if (Item == null)
            {
                return string.Empty;
            }

            StringBuilder aStringBuilder = new StringBuilder();
            Item.FormatHeader(aStringBuilder);
            Item.FormatCharacteristics(aStringBuilder);
            Item.FormatEffect(aStringBuilder);
            Item.FormatArmorSet(aStringBuilder);
            Item.FormatDurability(aStringBuilder);
            return aStringBuilder.ToString();
        }

        protected override void OnUpdateState()
        {
            // This is false whenever the actor or the recipe is missing, which gives the inactive
            // colour and the not-able-to-craft message.
            var aCanCraft = mActor != null && mRecipe != null && mActor.CanCraftRecipe(mRecipe);
            if (mItemComponent != null)
            {
                mItemComponent.ItemId = ItemId;
            }
            if (mTitleLabel != null)
            {
                // The title stays blank without a cell, even when a recipe is set.
                mTitleLabel.TextId = mCell != null ? global::Quavetro.Game.Settings.Item.GetItemNameId(ItemId) : string.Empty;
                mTitleLabel.TextMesh.color = aCanCraft ? TitleActiveColor : TitleInactiveColor;
            }
            if (mDescriptionLabel != null)
            {
                mDescriptionLabel.TextId = aCanCraft ? string.Empty : mCraftNotAvailableTextId;
            }
            if (mAmountLabel != null)
            {
                // A cell holding 12 items with stack size 50 shows "12/50". Without an item only
                // "12" is shown, and without a cell the label is blank.
                mAmountLabel.Text = mCell != null ? mCell.ItemCount.ToString() + (Item != null ? "/" + Item.StackSize : string.Empty) : string.Empty;
            }
        }
    }
}
