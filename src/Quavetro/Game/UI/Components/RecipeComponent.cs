/*
 * Displays one recipe for one actor: each ingredient slot view gets the recipe entry at the same
 * index, and a price label shows the actor's money against the recipe cost. Setting Recipe or
 * Actor to a different object sets the inherited invalid-state flag, and OnUpdateState rebuilds
 * the slots and price from both. Exposing and disposing are forwarded to every non-null ingredient
 * view, and UpdateState reaches the ingredient views and the description label after the base
 * update. Tag evaluation and item removal are handed to the recipe and the actor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Engine.Components;
using Engine.Attributes;
using Engine.UI;
using Engine.Localization;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Quavetro.Game.Actors;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Components
{
    public class RecipeComponent : StateComponent
    {
        [SerializeField]
        [FieldName("Description")]
        protected TextLabel mDescriptionLabel;

        /// <summary>
        /// Slot i shows ingredient i of the recipe, so the array order must match the recipe order.
        /// </summary>
        [SerializeField]
        protected IngredientComponent[] mIngredients;

        [SerializeField]
        [FieldName("Price Label")]
        protected TextLabel mPriceLabel;

        protected Recipe mRecipe;
        protected Actor mActor;

        public string Description
        {
            get { return mDescriptionLabel != null ? mDescriptionLabel.Text : string.Empty; }
            set { if (mDescriptionLabel != null) mDescriptionLabel.Text = value; }
        }

        public string DescriptionId
        {
            get { return mDescriptionLabel != null ? mDescriptionLabel.TextId : string.Empty; }
            set { if (mDescriptionLabel != null) mDescriptionLabel.TextId = value; }
        }

        public Recipe Recipe
        {
            get { return mRecipe; }
            set
            {
                // Compares references, so assigning the same recipe object again leaves the state
                // valid.
                if(!object.ReferenceEquals(mRecipe,value))
                {
                    mRecipe = value;
                    mInvalidState = true;
                }
            }
        }

        public Actor Actor
        {
            get { return mActor; }
            set
            {
                // A change of actor invalidates the state because the ingredient counts and the
                // money shown depend on it.
                if (!object.ReferenceEquals(mActor, value))
                {
                    mInvalidState = true;
                }
                mActor = value;
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();

            if(mIngredients != null)
            {
                for (int i = 0; i < mIngredients.Length; i++)
                {
                    var aIngType = mIngredients[i];
                    if (aIngType == null)
                    {
                        continue;
                    }
                    aIngType.Expose();
                }
            }
        }

        protected override void OnDispose()
        {
            // References are dropped before the ingredient views are disposed, and the base
            // dispose runs last, the reverse of OnExpose.
            mActor = null;
            mRecipe = null;
            if (mIngredients != null)
            {
                for (int i = 0; i < mIngredients.Length; i++)
                {
                    var aIngType = mIngredients[i];
                    if(aIngType == null)
                    {
                        continue;
                    }
                    aIngType.Dispose();
                }
            }

            base.OnDispose();
        }

        public override void UpdateState()
        {
            base.UpdateState();
            if (mIngredients != null)
            {
                foreach (var aIngType in mIngredients)
                {
                    if (aIngType == null)
                    {
                        continue;
                    }
                    aIngType.UpdateState();
                }
            }
            if (mDescriptionLabel != null)
            {
                mDescriptionLabel.UpdateState();
            }
        }

        protected override void OnUpdateState()
        {
            // Without a recipe every slot and the price label are hidden and nothing else is
            // refreshed.
            if(mRecipe == null)
            {
                if(mIngredients != null)
                {
                    var aLength = mIngredients.Length;
                    for (int i = 0; i < aLength; i++)
                    {
                        var aIngComp = mIngredients[i];
                        if (aIngComp == null)
                            continue;
                        aIngComp.gameObject.SetActive(false);
                    }
                }
                if(mPriceLabel != null)
                {
                    mPriceLabel.gameObject.SetActive(false);
                }
                return;
            }

            if (mIngredients != null)
            {
                var aLength = mIngredients.Length;
                for (int i = 0; i < aLength; i++)
                {
                    var aIngComp = mIngredients[i];
                    if (aIngComp == null)
                        continue;
                    // A null entry at this index hides the slot; otherwise the slot is shown and
                    // given the item id, count and actor.
                    var aIngredient = mRecipe[i];
                    if(aIngredient == null)
                    {
                        aIngComp.gameObject.SetActive(false);
                        continue;
                    }
                    else
                    {
                        aIngComp.gameObject.SetActive(true);
                    }
                    aIngComp.SetItem(aIngredient.ItemId, aIngredient.ItemCount, mActor);
                }
            }

            if(mPriceLabel != null)
            {
                // A zero or negative cost hides the label entirely.
                mPriceLabel.gameObject.SetActive(mRecipe.Cost > 0);
                if(mRecipe.Cost > 0)
                {
                    // With no actor the money counts as 0. Example: money 30 and cost 50 give red
                    // text reading 30/50 after the coin sprite; money 60 gives green 60/50.
                    int aPlayerMoney = mActor != null ? mActor.Money : 0;
                    string aColor = aPlayerMoney >= mRecipe.Cost ? "green" : "red";
                    string aCost = string.Format("<sprite name=\"coins\"><color={0}>{1}/{2}</color>", aColor, aPlayerMoney ,mRecipe.Cost);               
                    mPriceLabel.Text = aCost;
                }
            }
        }

        /// <summary>
        /// The recipe is asked first, so for a tag both can evaluate, the recipe's text wins; the
        /// actor is asked only when the recipe is missing or declines.
        /// </summary>
        protected bool EvalTag(string theTag, out string theText)
        {
            theText = string.Empty;
            if (mRecipe != null && mRecipe.EvalTag(theTag, out theText))
            {
                return true;
            }

            if (mActor != null && mActor.EvalTag(theTag, out theText))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false without asking the actor when either the actor or the recipe is unset.
        /// </summary>
        public bool RemoveItemByRecipe()
        {
            if (mActor == null || mRecipe == null)
            {
                return false;
            }
            return mActor.RemoveItemByRecipe(mRecipe);
        }
    }
}
