/*
 * Drives one entry of the craft recipe list, showing a recipe's product, title, comment text and a
 * state marker. The owning list sets Actor, Recipe, Index and IsLocked, and either property setter
 * marks the state invalid. The state update then decides whether the entry is locked, craftable or
 * disabled. It picks the matching marker image, comment template and title colour from that state.
 * The static Comparison orders entries by level, then craftability, then original position.
 */
namespace Quavetro.Game.UI.Craft
{
    using System;
    using System.Collections.Generic;
    using Engine.Common;
    using Components;
    using Engine.Components.Extenstions;
    using Engine.Attributes;
    using Engine.Components;
    using Engine.UI;
    using Engine.UI.Components;
    using Settings;
    using UnityEngine;
    using UnityEngine.Serialization;
    using UnityEngine.UI;
    using Actor = Actors.Actor;

    public class CraftRecipeListItem : StateComponent
    {
        [SerializeField]
        [FieldName("Title Active Color")]
        [FormerlySerializedAs("TitleActiveColor")]
        private Color mTitleActiveColor = new Color32(99, 177, 80, 255);
        /// <summary>
        /// Used for the title when the entry is locked or the actor cannot craft the recipe;
        /// mTitleActiveColor is used otherwise.
        /// </summary>
        [FormerlySerializedAs("TitleInactiveColor")]
        [FieldName("Title Inactive Color")]
        [SerializeField]
        private Color mTitleInactiveColor = new Color32(219, 55, 23, 255);

        [SerializeField]
        [FieldName("Item Comment Text")]
        private string mItemCommentText = "{SKILL_LEVEL} : {Recipe.Level}";

        /// <summary>
        /// The {Recipe.Level} tag in these templates is answered by TagResolver, which is
        /// registered on the comment label in OnExpose.
        /// </summary>
        [SerializeField]
        [FieldName("Item Disabled Comment Text")]
        private string mItemDisabledCommentText = "{SKILL_LEVEL} : {Recipe.Level} <color=red>{NOT_ABLE_CRAFT}</color>";

        [SerializeField]
        [FieldName("Item Locked Comment Text")]
        private string mItemLockedCommentText = "{HAVE_TO_UPDATE} {Recipe.Level}";

        [HideInInspector]
        [NonSerialized]
        public int Index = -1;

        private ItemRecipe mRecipe;
        private readonly List<GameObject> mStateImages = new List<GameObject>();
        private bool mIsLocked;
        private bool mEnabled;
        private Actor mActor;
        private ItemView mProductItem;
        private TextLabel mTitleLabel;
        private TextLabel mCommentLabel;
        private TooltipOwner mTooltipOwner;

        public bool IsLocked
        {
            get { return mIsLocked; }
            set { mIsLocked = value; }
        }

        public bool Enabled
        {
            get { return mEnabled; }
        }

        public int Level
        {
            // Reports 0 when there is no recipe, so such entries sort ahead of any recipe with a
            // positive level.
            get { return mRecipe != null ? mRecipe.Level : 0; }
        }

        public Actor Actor
        {
            get { return mActor; }
            set
            {
                if (!ReferenceEquals(mActor, value))
                {
                    mActor = value;
                    mInvalidState = true;
                }
            }
        }

        public ItemRecipe Recipe
        {
            get { return mRecipe; }
            set
            {
                if (!ReferenceEquals(mRecipe, value))
                {
                    mRecipe = value;
                    mInvalidState = true;
                }
            }
        }

        public Settings.Item Item
        {
            get
            {
                return mRecipe != null ? mRecipe.Item : null;
            }
        }

        protected override void OnExpose()
        {
            // The order of these three additions must match the State enum: Disabled maps to index
            // 0 and Locked to index 1. The "Hide" object is only ever switched off.
            mStateImages.Add(gameObject.FindRecursive("Disable", false));
            mStateImages.Add(gameObject.FindRecursive("Lock", false));
            mStateImages.Add(gameObject.FindRecursive("Hide", false));

            mProductItem = gameObject.FindRecursive<ItemView>("Cell");
            mTitleLabel = gameObject.FindRecursive<TextLabel>("Title");
            mCommentLabel = gameObject.FindRecursive<TextLabel>("Comment");
            mTooltipOwner = GetComponent<TooltipOwner>();

            if (mProductItem != null)
            {
                mProductItem.Expose();
            }
            if (mCommentLabel != null)
            {
                mCommentLabel.Expose();
                mCommentLabel.AddTagHandler(TagResolver);
            }
        }

        protected override void OnDispose()
        {
            mStateImages.Clear();
            if (mProductItem != null)
            {
                mProductItem.Dispose();
                mProductItem = null;
            }

            mTooltipOwner = null;
            mTitleLabel = null;
            if (mCommentLabel != null)
            {
                mCommentLabel.Dispose();
                mCommentLabel = null;
            }
        }

        protected override void OnUpdateState()
        {
            mEnabled = false;

            if (mRecipe != null)
            {
                // Craftability is computed even for locked entries, because the title colour and
                // Comparison read it.
                mEnabled = mActor != null && mActor.CanCraftRecipe(mRecipe);

                // Locked takes priority over craftability, so a locked recipe shows the lock
                // marker and locked text even when the actor could craft it.
                if (mIsLocked)
                {
                    SetStateImage(State.Locked);

                    if (mCommentLabel != null)
                    {
                        mCommentLabel.TextId = string.Empty;
                        mCommentLabel.Text = mItemLockedCommentText;
                    }
                }
                else if (mEnabled)
                {
                    SetStateImage(State.Other);

                    if (mCommentLabel != null)
                    {
                        mCommentLabel.TextId = string.Empty;
                        mCommentLabel.Text = mItemCommentText;
                    }
                }
                else
                {
                    SetStateImage(State.Disabled);

                    if (mCommentLabel != null)
                    {
                        mCommentLabel.Text = mItemDisabledCommentText;
                        mCommentLabel.TextId = string.Empty;
                    }
                }

                if (mTitleLabel != null)
                {
                    // With mEnabled true and mIsLocked false the title gets the active colour; any
                    // other combination gets the inactive colour.
                    mTitleLabel.TextMesh.color = mIsLocked || !mEnabled ? mTitleInactiveColor : mTitleActiveColor;
                    mTitleLabel.TextId = Settings.Item.GetItemNameId(mRecipe.Id);
                }
                if (mProductItem != null)
                {
                    mProductItem.ItemId = mRecipe.Id;
                }
                if (mTooltipOwner != null)
                {
                    mTooltipOwner.Text = mRecipe.Item != null ? mRecipe.Item.GetDescription() : string.Empty;
                }
            }
        }

        /// <summary>
        /// The values double as indices into mStateImages. Other has no image and just hides all of
        /// them.
        /// </summary>
        private enum State
        {
            Disabled
            , Locked
            , Other
        }

        private void SetStateImage(State theState)
        {
            foreach (var aItem in mStateImages)
            {
                // All markers are switched off first, so at most one is visible afterwards.
                aItem.SetActive(false);
            }
            if (theState != State.Other)
            {
                mStateImages[(int)theState].SetActive(true);
            }
        }

        private bool TagResolver(string theTag, out string theText)
        {
            switch (theTag)
            {
                case "Recipe.Level":
                    // Falls back to 0 when no recipe is set.
                    theText = Level.ToString();
                    return true;
                default:
                    theText = string.Empty;
                    return false;
            }
        }

        public string GetItemDescription()
        {
            // The pooled builder is returned to the pool after its text is taken. With no recipe
            // item nothing is appended to it.
            var aBuilder = StringBuilderPool.Singleton.Allocate();
            var aItem = mRecipe != null ? mRecipe.Item : null;
            if (aItem != null)
            {
                aItem.FormatHeader(aBuilder);
                // With an actor, the characteristics are formatted by the actor; without one, the
                // item formats them itself.
                if (mActor != null)
                {
                    mActor.FormatCharacteristics(aBuilder, aItem);
                }
                else
                {
                    aItem.FormatCharacteristics(aBuilder);
                }
                aItem.FormatEffect(aBuilder);
                aItem.FormatArmorSet(aBuilder);
                aItem.FormatDurability(aBuilder);
            }
            var aText = aBuilder.ToString();
            StringBuilderPool.Singleton.Free(aBuilder);

            return aText;
        }

        public static int Comparison(CraftRecipeListItem theFirst, CraftRecipeListItem theSecond)
        {
            if (theFirst == null && theSecond == null)
            {
                return 0;
            }
            // Null entries sort before non-null ones.
            if (theFirst == null)
            {
                return -1;
            }
            if (theSecond == null)
            {
                return 1;
            }

            if (theFirst.Level != theSecond.Level)
            {
                // Lower levels come first, for example level 3 before level 5.
                return theFirst.Level.CompareTo(theSecond.Level);
            }

            // Brings Enabled up to date before it is compared; these calls run for each comparison
            // made during the sort.
            theFirst.UpdateState();
            theSecond.UpdateState();

            if (theFirst.Enabled != theSecond.Enabled)
            {
                // At equal level, craftable recipes come before those the actor cannot craft.
                if (theFirst.Enabled && !theSecond.Enabled)
                {
                    return -1;
                }
                if (!theFirst.Enabled && theSecond.Enabled)
                {
                    return 1;
                }
            }

            return theFirst.Index.CompareTo(theSecond.Index);
        }
    }
}
