/*
 * A generic sorted settings list keyed by string ids. New items are named from the pattern ID_{0},
 * and NULL is the invalid id.
 */
using System;
using Engine.Storage.Collections;
using Engine.Storage;
using Engine.Common;

namespace Quavetro.Game.Settings
{
	public class BaseItemSettings<TItem> : SortedListSettings<string, TItem> where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new()
	{
		public BaseItemSettings() : base() {
		}

		public override string GetUniqueItemId()
		{
			return GetUniqueItemId<TItem>(this, "ID_{0}");
		}
		
		public override string GetInvalidItemId()
		{
			return "NULL";
		}
	}
}
