using System;
using System.Collections.Generic;
using Engine.Common;

namespace Engine.Storage.Collections
{
	/// <summary>
	/// A Dictionary that can also be used as a list of its items in the order
	/// they were added (IList). Items are placed by id, so inserting or
	/// replacing at an index is not supported.
	/// </summary>
	public abstract class IndexedDictionary<TId, TItem> : Dictionary<TId, TItem>, IList<TItem> where TItem : DataBlock, IOwnerId<TId>, new()
	{
		protected IndexedDictionary(bool theOwn)
			: base(theOwn)
		{
		}

		TItem IList<TItem>.this[int theIndex]
		{
			get { return mIndexedItems[theIndex]; }
			set { throw new NotSupportedException("IndexedDictionary: items are placed by id."); }
		}

		int IList<TItem>.IndexOf(TItem theItem)
		{
			return mIndexedItems.IndexOf(theItem);
		}

		bool ICollection<TItem>.IsReadOnly
		{
			get { return false; }
		}

		public void RemoveAt(int theIndex)
		{
			Remove(mIndexedItems[theIndex]);
		}

		void IList<TItem>.Insert(int theIndex, TItem theItem)
		{
			throw new NotSupportedException("IndexedDictionary: items are placed by id.");
		}

		void ICollection<TItem>.Add(TItem theItem)
		{
			Add(theItem);
		}

		bool ICollection<TItem>.Contains(TItem theItem)
		{
			return mIndexedItems.Contains(theItem);
		}

		void ICollection<TItem>.CopyTo(TItem[] theArray, int theIndex)
		{
			mIndexedItems.CopyTo(theArray, theIndex);
		}
	}
}
