/*
 * A generic editor for a list of DataBlock items, drawn with Unity's immediate-mode GUI. A top bar
 * offers Add, Duplicate, Remove, Move Up and Move Down, and all of them act on mList at
 * mSelectedIndex. DrawUI shows a titled foldout with one foldout per item; clicking an item's
 * header selects it, and its fields are drawn through DrawItem. Subclasses supply mList and can
 * override AllocateItem, GetItemName and DrawItem. Load and Save are passed on to mList only when
 * it implements ISettings.
 */
using System;
using UnityEngine;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GEList<TItem> : GEEditor where TItem: DataBlock, new()
    {
        /// <summary>
        /// This must be assigned by a subclass constructor, because drawing and every button use it
        /// without a null check.
        /// </summary>
        protected List<TItem> mList = null;
        protected string mTitle = "ListSettings";
        /// <summary>
        /// -1 means nothing is selected. Every button checks this against the bounds of mList
        /// before it is shown.
        /// </summary>
        protected int mSelectedIndex = -1;
        
        public GEList(string name) : base(name) {}

        /// <summary>
        /// This is null when the list does not implement ISettings, and Load and Save then do
        /// nothing.
        /// </summary>
        public ISettings Settings { get { return mList as ISettings; } }

        public override void DrawTop()
        {
            base.DrawTop();
            GUILayout.BeginHorizontal();

            OnDrawTopMenu();

            GUILayout.EndHorizontal();
        }

        protected virtual void OnDrawTopMenu()
        {
            DrawAddItemButton();
            DrawDuplicateButton();
            DrawRemoveItemButton();
            DrawUpButton();
            DrawDownButton();
        }

        protected virtual void DrawAddItemButton()
        {
            if(GUILayout.Button("Add", GEMain.buttonsSkin.button))
            {
                OnAddButtonPress();
            }
        }

        /// <summary>
        /// The new item goes at the end and becomes the selection, so its foldout is highlighted on
        /// the next draw.
        /// </summary>
        protected virtual void OnAddButtonPress()
        {
            TItem theNewItem = AllocateItem();
            mList.Add(theNewItem);
            mSelectedIndex = mList.IndexOf(theNewItem);
        }

        protected virtual void DrawRemoveItemButton()
        {
            if(mSelectedIndex >= 0 && mSelectedIndex < mList.Count)
            {
                string itemName = string.Format("Remove '{0}'", GetItemName(mSelectedIndex));
                if(GUILayout.Button(itemName, GEMain.buttonsSkin.button))
                {
                    OnRemoveButtonPress();
                }
            }
        }

        /// <summary>
        /// The selection index is not changed. After removing the last item it lies past the end,
        /// which hides the Remove, Move, Duplicate buttons until another item is clicked.
        /// </summary>
        protected virtual void OnRemoveButtonPress()
        {
            mList.RemoveAt(mSelectedIndex);
        }

        protected virtual void DrawUpButton()
        {
            // The index must be above 0, because the swap reads the item at mSelectedIndex - 1.
            if(mSelectedIndex > 0 && mSelectedIndex < mList.Count )
            {
                string itemName = string.Format("Move Up '{0}'", GetItemName(mSelectedIndex));
                if(GUILayout.Button(itemName, GEMain.buttonsSkin.button))
                {
                    OnUpButtonPress();
                }
            }
        }

        /// <summary>
        /// Swaps with the item above and moves the selection along with it. Example: with index 2
        /// selected, items 1 and 2 trade places and the selection becomes 1.
        /// </summary>
        public virtual void OnUpButtonPress()
        {
            TItem theUpItem = mList[mSelectedIndex - 1];
            mList[mSelectedIndex - 1] = mList[mSelectedIndex];
            mList[mSelectedIndex] = theUpItem;
            --mSelectedIndex;
        }

        protected virtual void DrawDownButton()
        {
            // The index must be below Count - 1, so that there is a next item to swap with.
            if(mSelectedIndex >= 0 && mSelectedIndex < mList.Count - 1 )
            {
                string itemName = string.Format("Move Down '{0}'", GetItemName(mSelectedIndex));
                if(GUILayout.Button(itemName, GEMain.buttonsSkin.button))
                {
                    OnDownButtonPress();
                }
            }
        }

        protected virtual void OnDownButtonPress()
        {
            TItem theDownItem = mList[mSelectedIndex + 1];
            mList[mSelectedIndex + 1] = mList[mSelectedIndex];
            mList[mSelectedIndex] = theDownItem;
            ++mSelectedIndex;
        }

        protected virtual void DrawDuplicateButton()
        {
            // Duplicate is only offered when TItem implements ICopyable<TItem>.
            if(!typeof(ICopyable<TItem>).IsAssignableFrom(typeof(TItem)))
                return;
            
            if(mSelectedIndex < 0 || mSelectedIndex >= mList.Count)
                return;

            if(GUILayout.Button("Duplicate", GEMain.buttonsSkin.button))
            {
                OnDuplicateButtonPress();
            }
        }

        /// <summary>
        /// The copy is allocated through AllocateItem so that subclasses can choose its concrete
        /// type, then filled from the selected item. It is appended at the end, not placed next to
        /// its source.
        /// </summary>
        protected virtual void OnDuplicateButtonPress()
        {
            TItem theNewItem = AllocateItem();
            ICopyable<TItem> theNewItemAsCopy = theNewItem as ICopyable<TItem>;
            if(theNewItemAsCopy != null)
                theNewItemAsCopy.Copy(mList[mSelectedIndex]);
            
            mList.Add(theNewItem);
            mSelectedIndex = mList.IndexOf(theNewItem);
        }
        
        public virtual TItem AllocateItem()
        {
            return new TItem();
        }

        public override void DrawUI()
        {
            base.DrawUI();

            bool isFoldout = ShowFoldout(mTitle);
            if(isFoldout)
            {
                DrawItems();
            }
        }

        protected virtual void DrawItems()
        {
            // Null entries are skipped but still use up their index, so the index passed to
            // DrawItem matches the position in mList.
            for (int i=0;i<mList.Count;++i )
            {
                TItem theItem = mList[i];
                if(theItem == null)
                    continue;

                // Every increment of IndentLevel has a matching decrement, so the indent is back
                // at its starting level after each item.
                ++IndentLevel;

                bool show = false;
                Color oldColor = UnityEngine.GUI.color;
                bool isActive = mSelectedIndex == i;
                // The selected item is drawn in yellow. The old color is restored straight after
                // the header so that the item's fields keep their normal color.
                UnityEngine.GUI.color = isActive ? Color.yellow :oldColor;
                // When Foldout returns true the item becomes the selection. show decides whether
                // its fields are drawn this frame.
                if(Foldout(GetItemName(theItem), i.ToString(), out show))
                {
                    mSelectedIndex = i;
                }
                UnityEngine.GUI.color = oldColor;

                if(show)
                {
                    ++IndentLevel;

                    DrawItem(theItem, i);

                    --IndentLevel;
                }

                --IndentLevel;
            }
        }

        protected virtual string GetItemName(TItem theItem)
        {
            // The default name is the item's position. IndexOf returns the first match, so an item
            // that appears twice shows the lower index.
            return mList.IndexOf(theItem).ToString();
        }
        
        public virtual void DrawItem(TItem theItem, int theIndex)
        {}

        
        public override void Load()
        {
            ISettings theSettings = Settings;
            if(theSettings != null)
                theSettings.Load();
        }

        public override void Save()
        {
            ISettings theSettings = Settings;
            if(theSettings != null)
                theSettings.Save();
        }

        /// <summary>
        /// Returns an empty string for an out-of-range index, such as the -1 of "nothing selected".
        /// </summary>
        public string GetItemName(int theItemIndex)
        {
            if(theItemIndex < 0 || theItemIndex >= mList.Count)
                return string.Empty;

            return GetItemName(mList[theItemIndex]);
        }
    }
}
