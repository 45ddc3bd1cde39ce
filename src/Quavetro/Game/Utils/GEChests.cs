/*
 * Edits the chest part of the game balance settings through two collapsible list editors: one for
 * the item packs in a safe and one for the item chances of a grave chest. Both lists are drawn by
 * the base class's DrawIList, and each gets its own callbacks for drawing, naming and copying an
 * entry. Load and Save act only on the shared chest settings object.
 */
using Quavetro.Game.Items;

using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class GEChests : GEEditor
    {
        public const string Name = "Chests";
        /// <summary>
        /// Taken from Kernel.GameBalance at construction, so every edit writes straight into the
        /// game balance object that Load and Save operate on.
        /// </summary>
        private Settings.ChestSettings mChests;
        /// <summary>
        /// Selection state for each list editor, passed by ref into DrawIList so that it persists
        /// between UI redraws. It starts at -1.
        /// </summary>
        private int mSafeCollectionIndex = -1;
        private int mChestCollectionIndex = -1;

        public GEChests() : base(Name)
        {
            mChests = Kernel.GameBalance.Chests;
        }

        public override void DrawUI()
        {
            base.DrawUI();
            DrawSafeItemSet();
            DrawGraveChectIngredients();
        }

        private void DrawSafeItemSet()
        {
            bool show;
            Foldout("Random list Safe ingredients", out show);
            // When the foldout is collapsed, the list is not drawn at all for this frame.
            if (!show) return;
            DrawIList<ItemPack, byte>(mChests.SafeItemSet, ref mSafeCollectionIndex,
                DrawSafeCollectionItem,
                GetSafeCollectionItemName,
                "Safe", null, CopyItemPack);
        }

        private void DrawSafeCollectionItem(ItemPack theItem, int theIndex)
        {
            // The preview is drawn before the Id field, so it shows the id as it stood before this
            // frame's edit.
            ItemImageField(theItem.ItemId);
            theItem.ItemId = Field("Item Id", theItem.ItemId);
            theItem.ItemCount = Field("Item Count", theItem.ItemCount);
        }

        private string GetSafeCollectionItemName(ItemPack theItem, int theIndex)
        {
            return theItem.ItemId;
        }

        public string GetChestItemName(ItemChance theItem, int theIndex)
        {
            // Labels an entry by its id and chance, for example ItemId "Bone" with Chance 25 gives
            // "Bone 25".
            return string.Format("{0} {1}", theItem.ItemId, theItem.Chance);
        }

        private void DrawChestItem(ItemChance theItemChance, int theIndex)
        {
            GameEditor.GEItemChance.DrawItemChance(this, theItemChance);
        }

        private void CopyItemPack(ItemPack theDstItem, ItemPack theSrcItem)
        {
            theDstItem.Copy(theSrcItem);
        }

        private void CopyItemChance(ItemChance theDstItem, ItemChance theSrcItem)
        {
            theDstItem.Copy(theSrcItem);
        }

        private void DrawGraveChectIngredients()
        {
            bool show;
            Foldout("Random list grave chest items", out show);
            if (!show) return;
            DrawIList<ItemChance, int>(mChests.GraveItemChanceSet, ref mChestCollectionIndex,
                DrawChestItem,
                GetChestItemName,
                "Grave", null, CopyItemChance);
        }

        /// <summary>
        /// Only the chest settings are reloaded, and the base Load is not called.
        /// </summary>
        public override void Load()
        {
            mChests.Load();
        }

        public override void Save()
        {
            mChests.Save();
        }
    }
}
