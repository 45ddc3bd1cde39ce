/*
 * A crafting window that lists recipes, shows the selected recipe's details and a create button,
 * and plays animations after crafting. Setting TitleId, Level or Actor invalidates the form, and
 * OnUpdateState then redraws the title, level numeral, descriptions, recipe view and stock label
 * from the selected list item. PressCraft raises CraftEvent with the selected recipe and restarts
 * a fill-and-pulse sequence. When that sequence completes, OnProcessComplete refreshes the
 * recipes, reselects the item one frame later and fades a log message in and out. OnExpose builds
 * both tween sequences paused and OnDispose kills them, while TagResolver fills the "Item.Count"
 * and "Item.Name" tags on the stock and log labels.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Craft;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Forms
{
	public class CraftForm : StateForm
	{
        #region Private Fields

        [SerializeField]
        [FieldName("Title Label")]
        private TextLabel mTitleLabel;

        [SerializeField]
		[FieldName("Level Label")]
		private TextLabel mLevelLabel;

        /// <summary>
        /// Seconds the process image takes to fill from 0 to 1, the first step of the process
        /// sequence.
        /// </summary>
        [SerializeField]
        [FieldName("Process Tween Duration")]
	    private float mProcessTweenDuration = 0.3f;

        [SerializeField]
        [FieldName("Recipe List")]
        [UnityEngine.Serialization.FormerlySerializedAs("recipeList")]
        private CraftRecipeList mRecipeList;

        [UnityEngine.Serialization.FormerlySerializedAs("mRecipePanel")]
        [SerializeField]
		[FieldName("Recipe View")]
		private ItemRecipeComponent mRecipeView;

        [SerializeField]
        [FieldName("Description Label")]
        private TextLabel mDescriptionLabel;

        [SerializeField]
        [FieldName("General Description Label")]
        private TextLabel mGeneralDescriptionLabel;

        [SerializeField]
        [FieldName("Create Button")]
        private Button mCreateButton;

        [SerializeField]
        [FieldName("Create Block")]
        private Transform mCreateBlock;

        [SerializeField]
        [FieldName("In Stock Label")]
        private TextLabel mInStockLabel;

        [SerializeField]
        [FieldName("Process Image")]
        private Image mProcessImage;

        /// <summary>
        /// Peak scale of the product image pulse, which is appended after the fill; it grows to 1.5
        /// and yoyos back.
        /// </summary>
        [SerializeField]
        [FieldName("Product Tween Scale")]
	    private float mProductTweenScale = 1.5f;

        /// <summary>
        /// Length of one half of the pulse; two yoyo loops at 0.1 s make the pulse last 0.2 s.
        /// </summary>
        [SerializeField]
        [FieldName("Product Tween Duration")]
        private float mProductTweenDuration = 0.1f;

        [SerializeField]
        [FieldName("Log Canvas Group")]
		private CanvasGroup mLogCanvasGroup;

        /// <summary>
        /// Seconds the log stays fully visible between fade-in and fade-out, so with the defaults
        /// the log runs 0.3 + 3 + 0.3 = 3.6 s.
        /// </summary>
        [SerializeField]
        [FieldName("Log Tween Delay")]
        private float mLogDelay = 3;

        [SerializeField]
        [FieldName("Log FadeIn Duration")]
        private float mLogFadeInDuration = 0.3f;

        [SerializeField]
        [FieldName("Log FadeOut Duration")]
        private float mLogFadeOutDuration = 0.3f;

        [SerializeField]
        [FieldName("Log Label")]
        private TextLabel mLogLabel;

        /// <summary>
        /// Built paused in OnExpose and restarted on every craft; it is killed and nulled in
        /// OnDispose.
        /// </summary>
        protected Sequence mProcessTween;

        protected Sequence mLogTween;

        private Actor mActor;

        private string mTitleId = string.Empty;

        /// <summary>
        /// The item whose recipe drives the descriptions, recipe view, create button and tag
        /// resolution; it stays null until SelectRecipe is called.
        /// </summary>
        private CraftRecipeListItem mSelectedItem;

        private int mLevel;

	    private CraftEventHandler mCraftEvent;

        private bool mResult;

	    #endregion

        #region Public Fields
        public const string PrefabName = "Craft";
        #endregion

        #region Properties

        public bool Result
	    {
	        get { return mResult; }
	    }

        /// <summary>
        /// The setter redraws only on a real change, so assigning the same id again triggers no
        /// update.
        /// </summary>
        public string TitleId
        {
            get { return mTitleId; }
            set
            {
                if( mTitleId != value )
                {
                    mTitleId = value;
                    InvalidateState();
                }
            }
        }

        public int Level
        {
            get { return mLevel; }
            set
            {
                if( mLevel != value )
                {
                    mLevel = value;
                    InvalidateState();
                }
            }
        }

        /// <summary>
        /// The setter invalidates only on change but always passes the actor on to the list and the
        /// view, even when the value is the same.
        /// </summary>
        public Actor Actor
        {
            get { return mActor; }
            set
            {
                if( mActor != value )
                {
                    mActor = value;
                    InvalidateState();
                }

                if( mRecipeList != null )
                {
                    mRecipeList.Actor = value;
                }

                if( mRecipeView != null )
                {
                    mRecipeView.Actor = value;
                }
            }
        }

        /// <summary>
        /// Reads back whatever recipe the view shows, and gives null when no view is assigned.
        /// </summary>
        public Recipe Recipe
        {
            get
            {
                return mRecipeView != null ? mRecipeView.Recipe : null;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The add accessor removes the handler before adding it, so subscribing the same handler
        /// twice still runs it once per craft.
        /// </summary>
        public event CraftEventHandler CraftEvent
        {
            add
            {
                mCraftEvent -= value;
                mCraftEvent += value;
            }
            remove
            {
                mCraftEvent -= value;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Resets result, level and title, then builds both sequences paused. The process sequence
        /// must exist before the recipe view is exposed so the product pulse can be appended to it.
        /// </summary>
        protected override void OnExpose()
        {
            base.OnExpose();

            mResult = false;

            mLevel = 0;
            mTitleId = string.Empty;
            InvalidateState();

            if( mRecipeList != null )
            {
                mRecipeList.Expose();
            }

            if( mInStockLabel != null )
            {
                mInStockLabel.Expose();
                mInStockLabel.AddTagHandler( TagResolver );
            }

            if( mProcessImage != null )
            {
                mProcessImage.fillAmount = 0;

                mProcessTween = DOTween.Sequence();
                mProcessTween.Append(mProcessImage.DOFillAmount(1f, mProcessTweenDuration));
                mProcessTween.OnComplete(OnProcessComplete);
                // Turning off auto-kill keeps the finished sequence alive so PressCraft can
                // Restart it. SetUpdate(true) runs it independently of Unity's time scale.
                mProcessTween.SetAutoKill(false);
                mProcessTween.SetUpdate(true);
                mProcessTween.Pause();
            }

            if( mRecipeView != null )
            {
                mRecipeView.Expose();
                // The product pulse is added only when a process image exists, because the
                // sequence is created only in that case.
                if( mProcessTween != null && mRecipeView.ProductItem != null && mRecipeView.ProductItem.ItemImage != null )
                {
                    mProcessTween.Append(mRecipeView.ProductItem.ItemImage.rectTransform.DOScale(new Vector3(mProductTweenScale, mProductTweenScale, 1), mProductTweenDuration).SetLoops(2, LoopType.Yoyo));
                }
            }

            if( mLogCanvasGroup != null )
            {
                mLogCanvasGroup.alpha = 0;
                mLogTween = DOTween.Sequence();
                mLogTween.Append(mLogCanvasGroup.DOFade(1, mLogFadeInDuration));
                mLogTween.AppendInterval(mLogDelay);
                mLogTween.Append(mLogCanvasGroup.DOFade(0, mLogFadeOutDuration));
                mLogTween.SetAutoKill(false);
                mLogTween.SetUpdate(true);
                mLogTween.Pause();
            }

            if( mLogLabel != null )
            {
                mLogLabel.Expose();
                mLogLabel.AddTagHandler(TagResolver);
            }
        }

        /// <summary>
        /// Clearing the actor and every craft handler stops further event calls once the form is
        /// disposed. Killing the sequences stops any tween that is still running.
        /// </summary>
        protected override void OnDispose()
		{

			mActor = null;
            mCraftEvent = null;

            if ( mRecipeView != null )
			{
				mRecipeView.Dispose();
			}

			if ( mRecipeList != null )
			{
				mRecipeList.Dispose();
			}

            if( mProcessTween != null )
            {
                mProcessTween.Kill();
                mProcessTween = null;
            }

            if( mLogTween != null )
            {
                mLogTween.Kill();
                mLogTween = null;
            }

            if( mLogLabel != null )
            {
                mLogLabel.Dispose();
            }

            if ( mInStockLabel != null )
            {
                mInStockLabel.Dispose();
            }

            if( mLogLabel != null )
            {
                mLogLabel.Dispose();
            }

            base.OnDispose();
		}

        /// <summary>
        /// Each activation starts with the first recipe selected.
        /// </summary>
        protected override void OnActivate()
		{
            base.OnActivate();
            mRecipeList.SelectFirstItem();
        }

	    /// <summary>
	    /// Everything shown is derived from mSelectedItem. Any invalidation also pauses the process
	    /// sequence and empties the fill, so a redraw during the animation halts it and
	    /// OnProcessComplete does not fire for that craft.
	    /// </summary>
	    protected override void OnUpdateState()
		{
			base.OnUpdateState();

            UpdateButtonState();
            
			UpdateTitleState();

            if( mDescriptionLabel != null )
            {
                mDescriptionLabel.Text = mSelectedItem != null ? mSelectedItem.GetItemDescription() : string.Empty;
            }

            if( mGeneralDescriptionLabel != null )
            {
                mGeneralDescriptionLabel.Text = mSelectedItem != null && mSelectedItem.Item != null ? mSelectedItem.Item.GetGeneralDescription() : string.Empty;
            }

            if( mRecipeView != null )
			{
				mRecipeView.Recipe = mSelectedItem != null ? mSelectedItem.Recipe : null;
			}

            if( mInStockLabel != null )
            {
                // The label is refreshed at once so its tags resolve against the newly selected
                // recipe.
                mInStockLabel.InvalidateState();
                mInStockLabel.UpdateState();
            }

            if (mProcessTween != null)
            {
                mProcessTween.Pause();
            }

            if (mProcessImage != null)
            {
                mProcessImage.fillAmount = 0;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Uses the current mLevel, which OnExpose resets to 0, so Level should be set before
        /// recipes are passed in.
        /// </summary>
        public void SetRecipes(List<ItemRecipe> recipes, bool hideLockedRecipes = false)
		{
            if( mRecipeList != null )
			{
				mRecipeList.CreateRecipes(recipes, mLevel, hideLockedRecipes);
			}
		}

        /// <summary>
        /// Refreshes the selected item first so its lock and enabled flags are current. It also
        /// makes the button interactable again, undoing the disable applied in PressCraft. Nothing
        /// happens at all, including to the create block, when no button is assigned.
        /// </summary>
        public void UpdateButtonState()
        {
            if (mCreateButton != null)
            {
                if (mSelectedItem != null)
                {
                    mSelectedItem.UpdateState();
                }

                // The button is shown only when an item is selected, unlocked and enabled.
                bool isActive = mSelectedItem != null && !mSelectedItem.IsLocked && mSelectedItem.Enabled;

                mCreateButton.interactable = true;

                mCreateButton.gameObject.SetActive(isActive);

                // The create block is hidden only for a locked selection; with no selection it
                // stays visible.
                if (mCreateBlock != null)
                    mCreateBlock.gameObject.SetActive(!(mSelectedItem != null && mSelectedItem.IsLocked));
            }
        }

        private void UpdateTitleState()
        {
            if ( mTitleLabel != null )
            {
                mTitleLabel.Text = string.Empty;
                mTitleLabel.TextId = mTitleId;
                // Level becomes a Roman numeral. For example Level 4 gives "IV", while any value
                // outside 2 to 5, including the 0 set by OnExpose, shows "I".
                string levelText = "I";
                if (mLevel == 2)
                    levelText = "II";
                else if (mLevel == 3)
                    levelText = "III";
                else if (mLevel == 4)
                    levelText = "IV";
                else if (mLevel == 5)
                    levelText = "V";

                mLevelLabel.Text = levelText;
            }
        }

        /// <summary>
        /// Only stores the item and invalidates; the visible change happens on the next state
        /// update.
        /// </summary>
        public void SelectRecipe(CraftRecipeListItem theItem)
        {
            mSelectedItem = theItem;
            InvalidateState();
        }

        /// <summary>
        /// Re-checks the lock and enabled state just before crafting. The event is raised before
        /// the animation starts, and the button stays non-interactable until UpdateButtonState runs
        /// again.
        /// </summary>
        public void PressCraft()
        {
            if ((mSelectedItem == null))
            {
                return;
            }

            mSelectedItem.UpdateState();
            if (mSelectedItem.IsLocked || !mSelectedItem.Enabled)
            {
                return;
            }

			if ( mCraftEvent != null )
			{
				mCraftEvent( mSelectedItem.Recipe );
			}

            if (mProcessImage != null)
            {
                mProcessImage.fillAmount = 0;
            }

            if (mProcessTween != null)
            {
                mProcessTween.Restart();
            }

            if ( mCreateButton != null )
            {
                mCreateButton.interactable = false;
            }
        }

        /// <summary>
        /// Invalidates the view, the list and the form, then restores the previous selection
        /// through a coroutine.
        /// </summary>
        public void RefreshRecipes()
        {
            mRecipeView.InvalidateState();
            mRecipeList.InvalidateState();
            InvalidateState();
            StartCoroutine(RestoreSelectedItem());
        }

        /// <summary>
        /// Yields one frame before reselecting the stored item, so the selection is applied on a
        /// later frame rather than inside RefreshRecipes.
        /// </summary>
        private System.Collections.IEnumerator RestoreSelectedItem()
        {
            yield return null;
            mRecipeList.SelectItem(mSelectedItem);
        }

        /// <summary>
        /// Returns true and the text for a known tag. An unknown tag, or a missing actor, selection
        /// or recipe, falls through to an empty string and false.
        /// </summary>
        private bool TagResolver( string theTag, out string theText )
        {
            switch( theTag )
            {
                case "Item.Count":
                    {
                        if ( mActor == null || mSelectedItem == null || mSelectedItem.Recipe == null )
                        {
                            break;
                        }

                        // The count is how many items the actor holds under the selected recipe's
                        // id.
                        int itemsCount = mActor.GetItemCount(mSelectedItem.Recipe.Id);
                        theText = itemsCount.ToString();
                        return true;
                    }

                case "Item.Name":
                    {
                        if ( mActor == null || mSelectedItem == null || mSelectedItem.Recipe == null )
                        {
                            break;
                        }

                        // The item's name id is wrapped in braces, for example "{" + nameId + "}",
                        // rather than returned as plain text.
                        theText = "{" + Item.GetItemNameId(mSelectedItem.Recipe.Id) + "}";
                        return true;
                    }                    
            }
            theText = string.Empty;
            return false;
        }

        #endregion

        /// <summary>
        /// Receives the recipe of the selected item at the moment of crafting.
        /// </summary>
        public delegate void CraftEventHandler( ItemRecipe recipe );

        /// <summary>
        /// Runs after the fill and the product pulse finish. It refreshes the recipes, updates the
        /// log text so its tags resolve, then replays the log fade from the start.
        /// </summary>
        private void OnProcessComplete()
        {
            RefreshRecipes();

            if( mLogLabel != null )
            {
                mLogLabel.InvalidateState();
                mLogLabel.UpdateState();
            }

            if( mLogTween != null )
            {
                mLogTween.Restart();
            }
        }
	}
}
