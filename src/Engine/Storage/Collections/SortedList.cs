using System;
using System.Collections.Generic;
using Engine.Common;

namespace Engine.Storage.Collections
{
	/// <summary>
	/// A List of items that carry their own id, found by id and sorted by their
	/// IComparable order on Sort(). Subclasses say how new and invalid ids look.
	/// </summary>
	public abstract class SortedList<TKey, T> : List<T> where T : DataBlock, IComparable<T>, IOwnerId<TKey>, new()
	{
		#region Constructors

		protected SortedList(bool theOwn)
			: base(theOwn)
		{
		}

		#endregion

		#region Virtual

		public abstract TKey GetUniqueItemId();

		public abstract TKey GetInvalidItemId();

		#endregion

		#region Methods

		public T this[TKey theId]
		{
			get { return Get(theId); }
		}

		public virtual T Get(TKey theId)
		{
			int anIndex = FindId(theId);
			return anIndex >= 0 ? mItems[anIndex] : null;
		}

		public bool ContainsId(TKey theId)
		{
			return FindId(theId) >= 0;
		}

		/// <summary>
		/// Index of the item with this id, or -1.
		/// </summary>
		public int FindId(TKey theId)
		{
			EqualityComparer<TKey> aComparer = EqualityComparer<TKey>.Default;
			for (int i = 0; i < mItems.Count; ++i)
			{
				if (aComparer.Equals(((IOwnerId<TKey>)mItems[i]).Id, theId))
				{
					return i;
				}
			}
			return -1;
		}

		public void Sort()
		{
			mItems.Sort();
		}

		#endregion

		#region Helpers

		public static int GetUniqueItemId<TItem>(SortedList<int, TItem> theList) where TItem : DataBlock, IComparable<TItem>, IOwnerId<int>, new()
		{
			for (int i = 0; i < int.MaxValue; ++i)
			{
				if (!theList.ContainsId(i))
					return i;
			}
			return -1;
		}

		public static ushort GetUniqueItemId<TItem>(SortedList<ushort, TItem> theList) where TItem : DataBlock, IComparable<TItem>, IOwnerId<ushort>, new()
		{
			for (int i = 0; i < ushort.MaxValue; ++i)
			{
				if (!theList.ContainsId((ushort)i))
					return (ushort)i;
			}
			return ushort.MaxValue;
		}

		/// <summary>
		/// The first id made by theFormat from 0, 1, 2... that no item has.
		/// </summary>
		public static string GetUniqueItemId<TItem>(SortedList<string, TItem> theList, string theFormat) where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new()
		{
			for (int i = 0; i < int.MaxValue; ++i)
			{
				string anId = string.Format(theFormat, i);
				if (!theList.ContainsId(anId))
					return anId;
			}
			return null;
		}

		#endregion
	}
}
