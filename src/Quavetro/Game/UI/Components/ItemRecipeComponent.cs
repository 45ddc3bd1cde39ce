/*
 * Shows an item recipe by filling the description label from the item in the resolved game
 * balance, or from the item's name id when the balance has no entry. It also shows the product
 * item with its count. OnExpose resolves the balance and hooks the product label's tag handler.
 * OnDispose undoes both, and OnUpdateState refreshes the view from the current recipe.
 */
namespace Quavetro.Game.UI.Components
{
    using Engine;
    using Engine.Attributes;
    using Settings;
    using UnityEngine;
    using UnityEngine.Serialization;
    using Utils;

    public class ItemRecipeComponent : RecipeComponent
    {
        [SerializeField]
        [FormerlySerializedAs("mProductCell")]
        [FieldName("Product Item")]
        protected ItemView mProductItem;

        protected GameBalance mGameBalance;

        public ItemView ProductItem
        {
            get { return mProductItem; }
        }

        /// <summary>
        /// Null when no recipe is set or the recipe is not an ItemRecipe, and the state update then
        /// clears the view.
        /// </summary>
        public ItemRecipe ItemRecipe
        {
            get { return mRecipe as ItemRecipe; }
        }

        protected override void OnExpose()
        {
            base.OnExpose();

            // TryResolve may leave the balance null; GetItem then returns null and the description
            // falls back to the name id.
            DContainer.TryResolve(out mGameBalance);

            if (mProductItem != null)
            {
                mProductItem.Expose();

                if (mProductItem.Label != null)
                {
                    mProductItem.Label.AddTagHandler(TagResolver);
                }
            }
        }

        protected override void OnDispose()
        {
            mGameBalance = null;

            // The tag handler is removed before the product item is disposed, in the reverse order
            // of OnExpose.
            if (mProductItem != null)
            {
                if (mProductItem.Label != null)
                {
                    mProductItem.Label.RemoveTagHandler(TagResolver);
                }
                mProductItem.Dispose();
            }

            base.OnDispose();
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();

            var aItemRecipe = ItemRecipe;

            if (mDescriptionLabel != null)
            {
                if (aItemRecipe != null)
                {
                    var aItem = GetItem(aItemRecipe.Id);
                    if (aItem != null)
                    {
                        Description = aItem.GetDescription();
                    }
                    else
                    {
                        DescriptionId = Settings.Item.GetItemNameId(aItemRecipe.Id);
                    }
                }
                else
                {
                    Description = string.Empty;
                }
            }

            if (mProductItem != null)
            {
                if (aItemRecipe != null)
                {
                    mProductItem.ItemId = aItemRecipe.Id;
                    // With no text id the label gets the plain count, so a ProductCount of 3 shows
                    // "3"; with a text id the label is invalidated so it re-resolves its tags,
                    // including Product.Count through TagResolver.
                    if (string.IsNullOrEmpty(mProductItem.LabelTextId))
                    {
                        mProductItem.LabelText = aItemRecipe.ProductCount.ToString();
                    }
                    else
                    {
                        mProductItem.Label.InvalidateState();
                    }
                }
                else
                {
                    // With no recipe the product cell is reset to the "NULL" item id and blank
                    // text.
                    mProductItem.ItemId = "NULL";
                    mProductItem.LabelText = string.Empty;
                }
            }
        }

        private Settings.Item GetItem(string theItemId)
        {
            if (mGameBalance == null)
            {
                return null;
            }
            return mGameBalance.Items.Get(theItemId);
        }

        /// <summary>
        /// Answers only the Product.Count tag, and only while an ItemRecipe is set; any other tag
        /// yields false and empty text.
        /// </summary>
        private bool TagResolver(string theTag, out string theText)
        {
            switch (theTag)
            {
                case "Product.Count":
                    var aItem = ItemRecipe;
                    if (aItem != null)
                    {
                        theText = aItem.ProductCount.ToString();
                        return true;
                    }
                    break;
            }
            theText = string.Empty;
            return false;
        }
    }
}
