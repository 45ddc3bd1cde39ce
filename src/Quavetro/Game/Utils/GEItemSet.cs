/*
 * Extension helper that draws an editable, foldable list of item packs through the base's generic
 * list drawer. Its callbacks are static methods that cannot receive the editor or localization as
 * arguments, so DrawItemSet stores both in static fields for the length of the call and clears
 * them afterwards.
 */
using System.Collections.Generic;
using Quavetro.Game.Items;
using Engine.Localization;

namespace Quavetro.Game.Utils
{
    public static class GEItemSet
    {
        public static void DrawItemSet(this GEBase theBase, IList<ItemPack> theItemSet, 
            ref int theItemIndex, string theFolderName, string theFolderKey, ILocalization theLocalization = null)
        {
            sBase = theBase;
            sLocalization = theLocalization;
            bool folder;
            // If the folder is closed, the list is not drawn at all.
            theBase.Foldout(theFolderName, theFolderKey, out folder);
            if (!folder)
                return;

            // The list key is the folder key with "i" appended; the static callbacks draw each
            // pack, name its row and copy one pack into another.
            theBase.DrawIList<ItemPack, byte>(theItemSet, ref theItemIndex,
                DrawItemPack, GetItemPackName, theFolderKey + "i", null, CopyItemPack);
            sLocalization = null;
            sBase = null;
        }

        #region Auxulary
        
        private static void DrawItemPack(ItemPack theItem, int theIndex)
        {
            // Skips drawing when no editor is stored.
            if (sBase == null)
                return;
            
            // The item image is drawn from the ID as it was before this pass's edit to the Item Id
            // field.
            sBase.ItemImageField(theItem.ItemId);
            theItem.ItemId = sBase.Field("Item Id", theItem.ItemId);
            theItem.ItemCount = sBase.Field("Item Count", theItem.ItemCount);
        }

        private static string GetItemPackName(ItemPack theItem, int theIndex)
        {
            var item = theItem.ItemId;
            // Without localization the row shows only the ID; with it, for example, ID "wood"
            // shows as wood followed by its localized name in single quotes.
            if (sLocalization != null)
                item += " '" + sLocalization.Get(Settings.Item.GetItemNameId(theItem.ItemId)) + "'";
            return item;
        }

        private static void CopyItemPack(ItemPack theDstItem, ItemPack theSrcItem)
        {
            theDstItem.Copy(theSrcItem);
        }

        private static GEBase sBase = null;
        private static ILocalization sLocalization;
        #endregion
    }
}
