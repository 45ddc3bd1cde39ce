/*
 * An immediate-mode (OnGUI) dropdown. Per-control state is kept in a shared registry keyed by the
 * caller's id. On each GUI event, Draw shows a button with the current choice. Once the button is
 * clicked, Draw opens a GUI.Window under it, using the same id as the window id. That window's
 * callback, DrawOptions, looks up the same state, records the clicked row in NewSelectedIndex and
 * sets PopupDone. A later Draw call then closes the popup and returns the new index. Only one
 * popup is open at a time, because opening one hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public partial class ComboBoxData
    {
        /// <summary>
        /// Set by Draw when the button is clicked. Cleared at the end of a Draw call that saw a
        /// mouse-up or scroll event, or in which PopupDone was set.
        /// </summary>
        public bool PopupVisible;
        /// <summary>
        /// Set by DrawOptions when the chosen row differs from NewSelectedIndex, so that the next
        /// Draw closes the popup.
        /// </summary>
        public bool PopupDone;
        /// <summary>
        /// The button's rect in screen coordinates, captured only on Repaint events.
        /// </summary>
        public Rect Rect;
        public Rect PopupRect;
        public Rect ContentRect;
        public int SelectedIndex;
        /// <summary>
        /// The value Draw returns. While the popup is closed, it follows the caller's index; once a
        /// row is picked, it holds that row.
        /// </summary>
        public int NewSelectedIndex;
        public string[] Names;
        public GUISkin Skin;

        public ComboBoxData()
        {
            ScrollPos = Vector2.zero;
            SelectedIndex = -1;
            NewSelectedIndex = -1;
            Names = new string[0];
        }
    }

    public class GEComboBox
    {
        public static readonly GEComboBox Singleton = new GEComboBox();

        private readonly Dictionary<int, ComboBoxData> mControls = new Dictionary<int, ComboBoxData>();

        private GEComboBox()
        {
        }

        public Dictionary<int, ComboBoxData> Controls
        {
            get { return mControls; }
        }

        /// <summary>
        /// Negative ids give null and store nothing. Any other id gets its state created on first
        /// use and reused afterwards.
        /// </summary>
        public ComboBoxData Get(int theComboboxId)
        {
            if (theComboboxId < 0) return null;
            ComboBoxData item;
            if (!mControls.TryGetValue(theComboboxId, out item))
            {
                item = new ComboBoxData();
                mControls.Add(theComboboxId, item);
            }
            return item;
        }

        /// <summary>
        /// Closes every popup except the one with the given id. Draw calls this before opening its
        /// own.
        /// </summary>
        public void HidePopupLists(int theIgnoreId)
        {
            foreach (var item in mControls)
            {
                if (item.Key != theIgnoreId)
                {
                    var i = item.Value;
                    if (i != null) i.PopupVisible = false;
                }
            }
        }

        /// <summary>
        /// Must be called for every GUI event with the same id and the caller's current index. The
        /// returned index should be fed back in as theSelectedIndex.
        /// </summary>
        public static int Draw(int theComboBoxId, int theSelectedIndex,
            string theDefault,
            string[] theNames,
            GUIStyle theStyle,
            GUISkin theSkin, params GUILayoutOption[] theLayoutOptions)
        {
            var mouseUp = false;
            var item = Singleton.Get(theComboBoxId);
            item.SelectedIndex = theSelectedIndex;
            item.Names = theNames;
            item.Skin = theSkin;
            // This id is used only to read the event type filtered for this control. It is
            // separate from theComboBoxId, which keys the state and the window.
            var controlId = GUIUtility.GetControlID(FocusType.Keyboard);
            var type = Event.current.GetTypeForControl(controlId);
            switch (type)
            {
                case EventType.MouseUp:
                case EventType.ScrollWheel:
                    // A mouse-up or wheel event while open marks the popup to close once this call
                    // has drawn it.
                    if (item.PopupVisible)
                    {
                        mouseUp = true;
                    }
                    break;
            }
            string selectedName = null;
            if (theNames != null)
            {
                // An out-of-range or negative index, or null names, falls back to theDefault
                // label.
                if (theSelectedIndex >= 0 && theSelectedIndex < theNames.Length)
                {
                    selectedName = theNames[theSelectedIndex];
                }
            }
            if (selectedName == null)
            {
                selectedName = theDefault;
            }

            if (item.PopupVisible)
                selectedName = "▼ " + selectedName;
            else
                selectedName = "► " + selectedName;
            
            if (GUILayout.Button(selectedName, theStyle, theLayoutOptions))
            {
                Singleton.HidePopupLists(theComboBoxId);
                item.PopupVisible = true;
            }
            var curEvent = Event.current;
            if (curEvent.type == EventType.Repaint)
            {
                // GetLastRect is only meaningful during Repaint. The rect is turned into screen
                // points so the popup window opens right below the button.
                item.Rect = GUILayoutUtility.GetLastRect();
                item.Rect.min = GUIUtility.GUIToScreenPoint(item.Rect.min);
                item.Rect.max = GUIUtility.GUIToScreenPoint(item.Rect.max);
            }
            if (item.PopupVisible)
            {
                var content = new GUIContent(selectedName);
                var trim = item.Skin.button.CalcHeight(content, 1);
                // Height is one row per name; for example, 3 names with a row height of 20 give
                // 60.
                item.PopupRect = new Rect(item.Rect.x, item.Rect.yMax, item.Rect.width, trim*item.Names.Length);
                item.ContentRect = new Rect(0, 0, item.PopupRect.width, item.PopupRect.height);

                // Keeps the popup on screen. For example, with the bottom at 800 on a 700-high
                // screen, max.y becomes 699 and the height shrinks, so the content no longer fits.
                if (item.PopupRect.max.y > Screen.height)
                {
                    item.PopupRect.max = new Vector2(item.PopupRect.max.x, Screen.height - 1);
                }

                GUI.Window(theComboBoxId, item.PopupRect, Singleton.DrawOptions, string.Empty, theSkin.window);
            }
            else if (!item.PopupDone)
            {
                // Without a pending choice, the result resets to whatever the caller passed in.
                item.NewSelectedIndex = item.SelectedIndex;
            }
            if (mouseUp || item.PopupDone)
            {
                item.PopupVisible = false;
                item.PopupDone = false;
            }
            return item.NewSelectedIndex;
        }

        /// <summary>
        /// Window callback. theId is the combobox id passed as the window id to GUI.Window, so it
        /// finds the same state.
        /// </summary>
        public void DrawOptions(int theId)
        {
            var item = Singleton.Get(theId);
            var popupRect = item.PopupRect;
            popupRect.position = Vector2.zero;
            var contentRect = item.ContentRect;
            // A height mismatch means the popup was clamped. The content is then narrowed by 20 so
            // the rows fit beside the scroll view's bar.
            if (!contentRect.height.Equals(popupRect.height))
            {
                contentRect.width -= 20;
            }
            if (item.Names != null && item.Names.Length > 0)
            {
                GUI.Box(popupRect, string.Empty, item.Skin.box);
                item.ScrollPos = GUI.BeginScrollView(popupRect, item.ScrollPos, contentRect);
                var selected = item.SelectedIndex;
                var itemHeight = item.Skin.button.CalcHeight(new GUIContent("Text"), 1);
                popupRect = Rect.MinMaxRect(contentRect.xMin, contentRect.yMin, contentRect.xMax,
                    contentRect.yMin + itemHeight);
                for (var i = 0; i < item.Names.Length; i++)
                {
                    // The currently selected row is tinted green.
                    GUI.contentColor = i == item.SelectedIndex ? Color.green : Color.white;
                    string name = item.Names[i];
                    if (item.Names != null && i < item.Names.Length)
                    {
                        name = item.Names[i];
                    }
                    if (GUI.Button(popupRect, name, item.Skin.button))
                    {
                        selected = i;
                        // Clears mouse and keyboard focus after a pick.
                        GUIUtility.hotControl = 0;
                        GUIUtility.keyboardControl = 0;
                    }
                    popupRect.y += itemHeight;
                }
                GUI.EndScrollView();
                // PopupDone is only set when the pick differs from NewSelectedIndex. Clicking the
                // already chosen row leaves the popup open.
                if (item.NewSelectedIndex != selected)
                {
                    item.NewSelectedIndex = selected;
                    item.PopupDone = true;
                }
            }
        }
    }
}
