/*
 * A generic list editor for items that carry an id, compare with each other and live in a
 * SortedListSettings. Add, duplicate and remove each re-sort the list afterward. Add and duplicate
 * then look up the new item's index and select it, since its position is known only after sorting.
 * SortedSettings gives null when mList holds another kind of list, and the Sort button is then not
 * drawn.
 */
using System;

using UnityEngine;
using Engine;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GESortedList<TKey, TItem> : GEList<TItem> where TItem : DataBlock, IOwnerId<TKey>, System.IComparable<TItem>, new()
    {
        public GESortedList(string name) : base(name)
        {
        }

        public SortedListSettings<TKey, TItem> SortedSettings { get { return mList as SortedListSettings<TKey, TItem>; } }

        protected override void OnDrawTopMenu()
        {
            DrawAddItemButton();
            DrawDuplicateButton();
            DrawRemoveItemButton();
            DrawSortButton();
        } //OnDrawTopMenu

        public virtual void DrawSortButton()
        {
            SortedListSettings<TKey, TItem> sorted = SortedSettings;
            if (sorted == null) return;
            if (GUILayout.Button("Sort", GEMain.buttonsSkin.button))
            { //Sort
                sorted.Sort();
            } //if
        } //DrawSortButton

        protected override void OnAddButtonPress()
        {
            SortedListSettings<TKey, TItem> sorted = SortedSettings;
            TItem newItem = AllocateItem();
            ((IOwnerId<TKey>)newItem).Id = sorted.GetUniqueItemId();
            sorted.Add(newItem);
            sorted.Sort();
            mSelectedIndex = sorted.IndexOf(newItem);
        } //OnAddButtonPress

        protected override void OnDuplicateButtonPress()
        {
            TItem anItem = AllocateItem();
            // Field values are copied from the selected item only when the item type implements
            // ICopyable; otherwise a default item is added.
            ICopyable<TItem> aCopyable = anItem as ICopyable<TItem>;
            if (aCopyable != null)
            {
                aCopyable.Copy(mList[mSelectedIndex]);
            } //if
            mList.Add(anItem);
            SortedSettings.Sort();
            mSelectedIndex = mList.IndexOf(anItem);
        } //OnDuplicateButtonPress

        protected override void OnRemoveButtonPress()
        {
            base.OnRemoveButtonPress();
            SortedSettings.Sort();
        }

        protected override string GetItemName(TItem theItem)
        {
            return theItem.Id.ToString();
        } //GetItemName
    }
} //Quavetro.Game.Utils
