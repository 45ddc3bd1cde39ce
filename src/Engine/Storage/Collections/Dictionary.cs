using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine.Common;

namespace Engine.Storage.Collections
{
	/// <summary>
	/// DataBlocks kept by their own id, in the order they were added. Its block
	/// holds the item count, the items' blocks follow. Adding an item without a
	/// valid id, or with a taken one, gives it a new unique id. Items that are
	/// IChild get the dictionary as parent. An owning dictionary disposes the
	/// items it removes or clears.
	/// </summary>
	public abstract class Dictionary<TId, TItem> : DataBlock, IEnumerable<TItem> where TItem : DataBlock, IOwnerId<TId>, new()
	{
		#region Fields

		protected readonly System.Collections.Generic.Dictionary<TId, TItem> mItems = new System.Collections.Generic.Dictionary<TId, TItem>();

		protected readonly System.Collections.Generic.List<TItem> mIndexedItems = new System.Collections.Generic.List<TItem>();

		/// <summary>
		/// Item count read from the block, before the items are loaded.
		/// </summary>
		protected int mItemCount = 0;

		protected readonly bool mOwn;

		#endregion

		#region Constructors

		protected Dictionary(bool theOwn)
		{
			mOwn = theOwn;
		}

		#endregion

		#region Properties

		public int Count
		{
			get { return mItems.Count; }
		}

		public TItem this[TId theId]
		{
			get { return Get(theId); }
		}

		#endregion

		#region Virtual

		protected abstract TId GetUniqueItemId();

		protected abstract TId GetInvalidItemId();

		/// <summary>
		/// Called for each new item before it loads its block.
		/// </summary>
		protected virtual void BeforeLoadItem(TItem theItem)
		{
		}

		#endregion

		#region Methods

		public TItem Get(TId theId)
		{
			TItem anItem;
			if (theId == null || !mItems.TryGetValue(theId, out anItem))
			{
				return null;
			}
			return anItem;
		}

		public bool TryGetItem(TId theId, out TItem theItem)
		{
			theItem = Get(theId);
			return theItem != null;
		}

		public bool Contains(TId theId)
		{
			return theId != null && mItems.ContainsKey(theId);
		}

		public TItem GetByIndex(int theIndex)
		{
			if (theIndex < 0 || theIndex >= mIndexedItems.Count)
			{
				return null;
			}
			return mIndexedItems[theIndex];
		}

		/// <summary>
		/// Adds the item under its id (a new one when its id is invalid or taken).
		/// False when the item already belongs to another parent.
		/// </summary>
		public virtual bool Add(TItem theItem)
		{
			if (theItem == null)
			{
				return false;
			}
			IChild aChild = theItem as IChild;
			if (aChild != null && aChild.Parent != null && !ReferenceEquals(aChild.Parent, this))
			{
				return false;
			}

			IOwnerId<TId> anOwner = theItem;
			TId anId = anOwner.Id;
			bool isFree = anId != null && !EqualityComparer<TId>.Default.Equals(anId, GetInvalidItemId());
			TItem aStored;
			if (isFree && mItems.TryGetValue(anId, out aStored))
			{
				if (ReferenceEquals(aStored, theItem))
				{
					return false;
				}
				isFree = false;
			}
			if (!isFree)
			{
				anOwner.Id = GetUniqueItemId();
			}

			mItems.Add(anOwner.Id, theItem);
			mIndexedItems.Add(theItem);
			if (aChild != null)
			{
				aChild.Parent = this;
			}
			return true;
		}

		public virtual bool Remove(TItem theItem)
		{
			if (theItem == null)
			{
				return false;
			}
			TId anId = ((IOwnerId<TId>)theItem).Id;
			TItem aStored;
			if (anId == null || !mItems.TryGetValue(anId, out aStored) || !ReferenceEquals(aStored, theItem))
			{
				return false;
			}
			mItems.Remove(anId);
			mIndexedItems.Remove(theItem);
			Release(theItem);
			return true;
		}

		public bool Remove(TId theId)
		{
			return Remove(Get(theId));
		}

		public virtual void Clear()
		{
			TItem[] anItems = mIndexedItems.ToArray();
			mItems.Clear();
			mIndexedItems.Clear();
			for (int i = 0; i < anItems.Length; ++i)
			{
				Release(anItems[i]);
			}
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			return mIndexedItems.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mIndexedItems.GetEnumerator();
		}

		private void Release(TItem theItem)
		{
			IChild aChild = theItem as IChild;
			if (aChild != null && ReferenceEquals(aChild.Parent, this))
			{
				aChild.Parent = null;
			}
			if (mOwn)
			{
				System.IDisposable aDisposable = theItem as System.IDisposable;
				if (aDisposable != null)
					aDisposable.Dispose();
				else
					theItem.Dispose();
			}
		}

		#endregion

		#region DataBlock

		public override void Expose()
		{
			base.Expose();
			mItemCount = 0;
		}

		public override void Dispose()
		{
			Clear();
			base.Dispose();
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			mItemCount = reader.ReadInt();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(mItems.Count);
		}

		public override void Load(StreamReader theReader)
		{
			Clear();
			base.Load(theReader);
			for (int i = 0; i < mItemCount; ++i)
			{
				TItem anItem = new TItem();
				BeforeLoadItem(anItem);
				anItem.Load(theReader);
				Add(anItem);
			}
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);
			for (int i = 0; i < mIndexedItems.Count; ++i)
			{
				mIndexedItems[i].Save(theWriter);
			}
		}

		#endregion

		#region Helpers

		public static int GetUniqueItemId<T>(Dictionary<int, T> theContainer) where T : DataBlock, IOwnerId<int>, new()
		{
			for (int i = 0; i < int.MaxValue; ++i)
			{
				if (!theContainer.Contains(i))
					return i;
			}
			return -1;
		}

		public static uint GetUniqueItemId<T>(Dictionary<uint, T> theContainer) where T : DataBlock, IOwnerId<uint>, new()
		{
			for (uint i = 0; i < uint.MaxValue; ++i)
			{
				if (!theContainer.Contains(i))
					return i;
			}
			return uint.MaxValue;
		}

		public static ushort GetUniqueItemId<T>(Dictionary<ushort, T> theContainer) where T : DataBlock, IOwnerId<ushort>, new()
		{
			for (int i = 0; i < ushort.MaxValue; ++i)
			{
				if (!theContainer.Contains((ushort)i))
					return (ushort)i;
			}
			return ushort.MaxValue;
		}

		/// <summary>
		/// The first id made by theFormat from 0, 1, 2... that no item has.
		/// </summary>
		public static string GetUniqueItemId<T>(Dictionary<string, T> theContainer, string theFormat) where T : DataBlock, IOwnerId<string>, new()
		{
			for (int i = 0; i < int.MaxValue; ++i)
			{
				string anId = string.Format(theFormat, i);
				if (!theContainer.Contains(anId))
					return anId;
			}
			return null;
		}

		#endregion
	}
}
