/*
 * Sorted-list editor for string-keyed data blocks. When a localization service resolves from the
 * container, each item's label is its base name followed by its localized name in single quotes.
 */
using System;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;

namespace Quavetro.Game.Utils
{
    public class GEBaseItems<TItem> : GESortedList<string, TItem> where TItem : DataBlock, IOwnerId<string>, IComparable<TItem>, new()
    {
        protected readonly ILocalization mLocalization;

        public GEBaseItems(string name) : base(name)
        {
            DContainer.TryResolve<ILocalization>(out mLocalization);
        }

        protected override String GetItemName(TItem theItem)
        {
            // The localization service is optional, so without it labels fall back to the plain
            // base name.
            if (mLocalization == null)
                return base.GetItemName(theItem);
            return base.GetItemName(theItem) + " '" + mLocalization.Get(Item.GetItemNameId(theItem.Id)) + "'";
        }
    }
}
