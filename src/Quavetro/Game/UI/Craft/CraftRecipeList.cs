/*
 * Builds and maintains a scrollable list of craft recipe entries by cloning a template entry once
 * per recipe. CreateRecipes fills the list, links neighbouring entries for left/right navigation,
 * then triggers a state update. That update refreshes every entry and sorts them, so the on-screen
 * order follows CraftRecipeListItem.Comparison. The Actor assigned here is pushed to every entry,
 * and the entries are destroyed again on dispose or before a rebuild.
 */
namespace Quavetro.Game.UI.Craft
{
    using System.Collections.Generic;
    using Actors;
    using Components;
    using Engine.Attributes;
    using Engine.Components;
    using Engine.UI.Components;
    using Settings;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Serialization;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;
    using Actor = Quavetro.Game.Actors.Actor;

    public class CraftRecipeList : StateComponent
    {
        /// <summary>
        /// Template entry that is cloned for each recipe; it is never added to mRecipes itself, and
        /// without it CreateRecipes does nothing.
        /// </summary>
        [SerializeField]
        [FieldName("Etalon Item")]
        [FormerlySerializedAs("item")]
        private CraftRecipeListItem mEtalon;

        private readonly List<CraftRecipeListItem> mRecipes = new List<CraftRecipeListItem>();
        private Actor mActor;
        private ScrollRectAssistant mVerticalScroll;

        public Actor Actor
        {
            get { return mActor; }
            // Pushes the new actor to every existing entry only when the reference changes;
            // entries created later receive it in CreateRecipes.
            set
            {
                if (!ReferenceEquals(mActor, value))
                {
                    mActor = value;
                    foreach (var aItem in mRecipes)
                    {
                        aItem.Actor = value;
                    }
                }
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            mVerticalScroll = GetComponent<ScrollRectAssistant>();
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            mVerticalScroll = null;
            mActor = null;
            ClearRecipes();
        }

        protected override void OnUpdateState()
        {
            // Every entry is marked invalid first so that the sort below compares freshly computed
            // craftability.
            foreach (var aItem in mRecipes)
            {
                aItem.InvalidateState();
            }
            SortRecipes();
        }

        public void SortRecipes()
        {
            // List.Sort is not stable, so Comparison ends with the entry's Index to keep the order
            // repeatable.
            mRecipes.Sort(CraftRecipeListItem.Comparison);
            for (var i = 0; i < mRecipes.Count; i++)
            {
                var aItem = mRecipes[i];
                // Setting indices 0..n-1 in list order moves the entries to the front of their
                // parent in sorted order, leaving the template and any other children behind them.
                aItem.transform.SetSiblingIndex(i);
            }
        }

        public void ClearRecipes()
        {
            foreach (var aItem in mRecipes)
            {
                Destroy(aItem.gameObject);
            }
            mRecipes.Clear();
        }

        public void CreateRecipes(IEnumerable<ItemRecipe> theRecipes, int theMaxLevel, bool theHideLocked)
        {
            if (mEtalon == null)
            {
                return;
            }

            ClearRecipes();

            GameObject aPrevCompound = null;
            // Counts every recipe, including hidden ones, so Index keeps its position in
            // theRecipes: with theHideLocked, theMaxLevel 2 and levels [1, 4, 2], the created
            // entries get Index 0 and 2.
            var i = -1;
            foreach (var aRecipe in theRecipes)
            {
                i++;

                if (theHideLocked && aRecipe.Level > theMaxLevel)
                {
                    continue;
                }

                // The clone shares the template's parent and is activated explicitly, so it shows
                // even if the template itself is inactive.
                var aCompoundObject = Instantiate(mEtalon.gameObject, mEtalon.transform.parent);
                aCompoundObject.SetActive(true);

                var aCompound = aCompoundObject.GetComponent<CraftRecipeListItem>();
                aCompound.Actor = mActor;
                aCompound.Recipe = aRecipe;
                aCompound.Index = i;
                aCompound.IsLocked = aRecipe.Level > theMaxLevel;
                mRecipes.Add(aCompound);

                if (aPrevCompound != null)
                {
                    var aPrevSelectable = aPrevCompound.GetComponent<Selectable>();
                    var aSelectable = aCompoundObject.GetComponent<Selectable>();
                    if (aSelectable != null && aPrevSelectable != null)
                    {
                        // Navigation is a struct, so it is copied, changed and assigned back; the
                        // pair is linked both ways only when both objects have a Selectable.
                        var aNavigation = aPrevSelectable.navigation;
                        aNavigation.selectOnRight = aSelectable;
                        aPrevSelectable.navigation = aNavigation;

                        aNavigation = aSelectable.navigation;
                        aNavigation.selectOnLeft = aPrevSelectable;
                        aSelectable.navigation = aNavigation;
                    }
                }

                aPrevCompound = aCompoundObject;
            }

            // Forces OnUpdateState to run, which refreshes and sorts the new entries.
            InvalidateState();
            UpdateState();
        }

        public void SelectItem(CraftRecipeListItem theItem)
        {
            if (theItem == null)
            {
                return;
            }
            // Moves the EventSystem's selection to the entry, which keyboard and gamepad
            // navigation start from.
            EventSystem.current.SetSelectedGameObject(theItem.gameObject);
        }

        public void SelectFirstItem()
        {
            if (mRecipes.Count <= 0)
            {
                return;
            }
            // The first entry in sorted order, meaning the lowest level.
            SelectItem(mRecipes[0]);
        }

        public void ScrollLeft()
        {
            // The scroll commands do nothing when the object has no ScrollRectAssistant.
            if (mVerticalScroll != null)
            {
                mVerticalScroll.ScrollLeft();
            }
        }

        public void ScrollRight()
        {
            if (mVerticalScroll != null)
            {
                mVerticalScroll.ScrollRight();
            }
        }

        public void ScrollUp()
        {
            if (mVerticalScroll != null)
            {
                mVerticalScroll.ScrollUp();
            }
        }

        public void ScrollDown()
        {
            if (mVerticalScroll != null)
            {
                mVerticalScroll.ScrollDown();
            }
        }
    }
}
