/*
 * Editor drawing helpers for ItemChance and ItemChanceLevel entries: single-entry field drawers,
 * foldout variants, and list drawers that hand per-item callbacks to DrawIList. Those callbacks
 * have fixed signatures and cannot receive the GEBase or localization. So each list method stores
 * both in the static fields mBase and mLocalization just before drawing and sets them back to null
 * afterwards. The ItemChanceLevel path edits a copy and writes it back only when a field actually
 * changed, letting a caller react through onChanged first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavetro.Game.Base;
using Quavetro.Game.Items;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine.Localization;

namespace Quavetro.Game.GameEditor
{
    public static class GEItemChance
    {
        /// <summary>
        /// Localization read by GetItemChanceName during a list draw; null outside one, in which
        /// case list entries are labelled with the bare item id.
        /// </summary>
        private static ILocalization mLocalization;

        /// <summary>
        /// Plain variant: every value returned by a field is written straight back into
        /// theItemChance, with no foldout and no change detection.
        /// </summary>
        public static void DrawItemChance(this GEBase theBase, ItemChance theItemChance)
        {
            theBase.ItemImageField(theItemChance.ItemId);
            theItemChance.ItemId = theBase.Field("Item Id", theItemChance.ItemId);
            theItemChance.ItemCount.Min = theBase.Field("Item Count Min", theItemChance.ItemCount.Min);
            theItemChance.ItemCount.Max = theBase.Field("Item Count Max", theItemChance.ItemCount.Max);
            theItemChance.Chance = theBase.Field("Chance (0..100)", theItemChance.Chance);
        }

        /// <summary>
        /// Same fields as the plain variant, but inside a foldout whose open state is keyed by
        /// theFolderKey; nothing but the header is drawn while it is closed.
        /// </summary>
        public static void DrawItemChance(this GEBase theBase, ItemChance theItemChance,
            string theFolderKey, ILocalization theLocalization)
        {
            bool folder;
            theBase.Foldout(GetItemChanceFolderName(theItemChance, theLocalization), theFolderKey, out folder);
            if (folder)
            {
                theBase.IndentLevel++;
                theBase.ItemImageField(theItemChance.ItemId);
                theItemChance.ItemId = theBase.Field("Item Id", theItemChance.ItemId);
                theItemChance.ItemCount.Min = theBase.Field("Item Count Min", theItemChance.ItemCount.Min);
                theItemChance.ItemCount.Max = theBase.Field("Item Count Max", theItemChance.ItemCount.Max);
                theItemChance.Chance = theBase.Field("Chance (0..100)", theItemChance.Chance);
                theBase.IndentLevel--;
            }
        }

        /// <summary>
        /// Header text is the item id, plus the localized name in single quotes when localization
        /// is given, e.g. id "axe" becomes "axe '&lt;localized name&gt;'"; with null localization
        /// it is just "axe".
        /// </summary>
        public static string GetItemChanceFolderName(ItemChance theItemChance, ILocalization theLocalization)
        {
            var item = theItemChance.ItemId;
            if (theLocalization != null)
                item += " '" + theLocalization.Get(Item.GetItemNameId(theItemChance.ItemId)) + "'";
            return item;
        }

        public static void DrawItemChanceList(this GEBase theBase, IList<ItemChance> theLoots, 
            ref int theSelectedIndex, ILocalization theLocalization, string theFolderPrefix)
        {
            // Must be set before DrawIList runs, because DrawItem and GetItemChanceName read these
            // statics instead of parameters.
            mBase = theBase;
            mLocalization = theLocalization;
            theBase.DrawIList<ItemChance, string>(theLoots, ref theSelectedIndex,
                DrawItem, GetItemChanceName, theFolderPrefix, null, CopyItemChance, null, Sort);
            // Clearing afterwards makes a stray DrawItem call return early and makes list names
            // fall back to bare ids.
            mBase = null;
            mLocalization = null;
        }

        public static void DrawItemChanceList(this GEBase theBase, IList<ItemChance> theLoots,
            string theFolderName, string theFolderKey, ref int theSelectedIndex, ILocalization theLocalization,
            string theFolderPrefix)
        {
            // The statics are set before the foldout and cleared after it, whether or not the
            // foldout is open.
            mBase = theBase;
            mLocalization = theLocalization;
            bool folder;
            theBase.Foldout(theFolderName, theFolderKey, out folder);
            if (folder)
            {
                theBase.IndentLevel++;
                theBase.DrawIList<ItemChance, string>(theLoots, ref theSelectedIndex,
                    DrawItem, GetItemChanceName, theFolderPrefix, null, CopyItemChance, null, Sort);
                theBase.IndentLevel--;
            }
            mBase = null;
            mLocalization = null;
        }
        
        /// <summary>
        /// Same steps as the foldout overload of DrawItemChanceList above.
        /// </summary>
        public static void DrawLevelItemChanceList(this GEBase theBase, IList<ItemChance> theLoots,
            string theFolderName, string theFolderKey, ref int theSelectedIndex, ILocalization theLocalization,
            string theFolderPrefix)
        {
            mBase = theBase;
            mLocalization = theLocalization;
            bool folder;
            theBase.Foldout(theFolderName, theFolderKey, out folder);
            if (folder)
            {
                theBase.IndentLevel++;
                theBase.DrawIList<ItemChance, string>(theLoots, ref theSelectedIndex,
                    DrawItem, GetItemChanceName, theFolderPrefix, null, CopyItemChance, null, Sort);
                theBase.IndentLevel--;
            }
            mBase = null;
            mLocalization = null;
        }

        /// <summary>
        /// The ItemChanceLevel overload wraps DrawItem in a lambda to pass onChanged through, and
        /// also gives DrawIList the add and remove callbacks.
        /// </summary>
        public static void DrawItemChanceList(this GEBase theBase, IList<ItemChanceLevel> theLoots,
            string theFolderName, string theFolderKey, ref int theSelectedIndex, ILocalization theLocalization,
            string theFolderPrefix, Action<ItemChanceLevel> addAction, Func<ItemChanceLevel, bool> onChanged,
            Action<int> rmAction)
        {
            mBase = theBase;
            mLocalization = theLocalization;
            bool folder;
            theBase.Foldout(theFolderName, theFolderKey, out folder);
            if (folder)
            {
                theBase.IndentLevel++;
                
                theBase.DrawIList<ItemChanceLevel, string>(theLoots, ref theSelectedIndex,
                    (x, y) => DrawItem(x, y, onChanged), GetItemChanceName, theFolderPrefix, null,
                    CopyItemChance, null, Sort, addAction, rmAction);
                theBase.IndentLevel--;
            }
            mBase = null;
            mLocalization = null;
        }

        #region Auxulary
        
        /// <summary>
        /// Ordering by ItemId is materialised with ToList before Clear, since enumerating a list
        /// while it is cleared would fail. The same instances are re-added, so only their order
        /// changes.
        /// </summary>
        private static void Sort(IList<ItemChance> theList)
        {
            var ordered = theList.OrderBy(theItem => theItem.ItemId).ToList();
            theList.Clear();
            foreach (var item in ordered)
                theList.Add(item);
        }
        
        private static void Sort(IList<ItemChanceLevel> theList)
        {
            var ordered = theList.OrderBy(theItem => theItem.ItemId).ToList();
            theList.Clear();
            foreach (var item in ordered)
                theList.Add(item);
        }

        /// <summary>
        /// Copy callback for DrawIList; the values are taken from theSrc and put into the existing
        /// theDst object.
        /// </summary>
        private static void CopyItemChance(ItemChance theDst, ItemChance theSrc)
        {
            theDst.Copy(theSrc);
        }
        
        /// <summary>
        /// Reuses the ItemChance label format through the cast.
        /// </summary>
        private static string GetItemChanceName(ItemChanceLevel theItemChance, int theIndex)
        {
            return GetItemChanceName((ItemChance)theItemChance, theIndex);
        }
        
        /// <summary>
        /// Same format as GetItemChanceFolderName, but the localization comes from mLocalization
        /// because DrawIList passes only the item and its index; theIndex is unused.
        /// </summary>
        private static string GetItemChanceName(ItemChance theItemChance, int theIndex)
        {
            var item = theItemChance.ItemId;
            if (mLocalization != null)
                item += " '" + mLocalization.Get(Item.GetItemNameId(theItemChance.ItemId)) + "'";
            return item;
        }

        /// <summary>
        /// Does nothing unless a list draw has set mBase; theIndex is unused.
        /// </summary>
        private static void DrawItem(ItemChanceLevel theItemChance, int theIndex, Func<ItemChanceLevel, bool> onChanged = null)
        {
            if (mBase == null)
                return;

            mBase.DrawItemChance(theItemChance, onChanged);
        }

        private static void DrawItem(ItemChance theItemChance, int theIndex)
        {
            if (mBase == null)
                return;

            mBase.DrawItemChance(theItemChance);
        }
        
        /// <summary>
        /// Fields read from item and write into newItem, a copy of it, so item keeps its old values
        /// until the four fields are compared. Only on a difference is onChanged called with
        /// newItem, before item.Copy(newItem) commits it. The callback therefore sees old and new
        /// values together; its bool result is not read here.
        /// </summary>
        public static void DrawItemChance(this GEBase theBase, ItemChanceLevel item, Func<ItemChanceLevel, bool> onChanged = null)
        {
            ItemChanceLevel newItem = new ItemChanceLevel(item);
            theBase.ItemImageField(newItem.ItemId);
            newItem.ItemId = theBase.Field("Item Id", item.ItemId);
            newItem.ItemCount.Min = theBase.Field("Item Count Min", item.ItemCount.Min);
            newItem.ItemCount.Max = theBase.Field("Item Count Max", item.ItemCount.Max);
            newItem.Chance = theBase.Field("Chance (0..100)", item.Chance);

            bool hasChanged = false;
            if (newItem.ItemId != item.ItemId || newItem.ItemCount.Min != item.ItemCount.Min ||
                newItem.ItemCount.Max != item.ItemCount.Max || newItem.Chance != item.Chance)
                hasChanged = true;

            if (hasChanged)
            {
                onChanged?.Invoke(newItem);
                item.Copy(newItem);
            }
        }

        /// <summary>
        /// GEBase of the list draw in progress; the DrawItem callbacks render through it.
        /// </summary>
        private static GEBase mBase = null;

        #endregion
    }
}
