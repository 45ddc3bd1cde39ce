/*
 * Keyed session collection of data blocks that is saved as an item count followed by each item.
 * Items are held both in a map by id and in a list in add order, and Add, Remove and Clear keep
 * the two in step. An item that implements IChild gets this collection as its parent while held
 * and null when released, and an item that already has a parent is refused. Load uses the count
 * that ReadData stored to create that many new items, then prepares, loads and adds each one.
 */
using Engine.Common;
using Engine.Storage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Quavetro.Game.Session
{
	public abstract class Dictionary<TItemId, TItem> : SessionData, IEnumerable<TItem> where TItem : DataBlock, IOwnerId<TItemId>, new()
	{
		#region Data

		/// <summary>
		/// Lookup by id; each item's own Id is its key here.
		/// </summary>
		protected readonly System.Collections.Generic.Dictionary<TItemId, TItem> mItems = new System.Collections.Generic.Dictionary<TItemId, TItem>();

		/// <summary>
		/// Same items in add order, for GetByIndex and IndexOf; a removal shifts later indexes
		/// down.
		/// </summary>
		protected readonly List<TItem> mIndexedItems = new List<TItem>();
		
		/// <summary>
		/// Count read from the stream for Load, reset to zero by Expose; the live count comes from
		/// Count.
		/// </summary>
		protected int mItemCount = 0;

		public const int InvalidItemId = -1;
		#endregion

		#region Properties

		public int Count => this.mItems.Count;

		public TItem this[TItemId theItemId] => this.Get(theItemId);

		#endregion

		#region Methods

		IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
		{
			return this.mItems.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.mItems.Values.GetEnumerator();
		}

		/// <summary>
		/// Clears each item's parent link before disposing it, then empties both stores.
		/// </summary>
		public override void Dispose()
		{
			foreach (var item in this.mItems.Values)
			{
				var iChildItem = item as IChild;

				if (iChildItem != null)
					iChildItem.Parent = null;

				var iDisposableItem = item as IDisposable;

				if (iDisposableItem != null)
					iDisposableItem.Dispose();
			}

			this.mItems.Clear();

			this.mIndexedItems.Clear();

			base.Dispose();
		}

		public override void Expose()
		{
			base.Expose();

			this.mItemCount = 0;
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);

			this.mItemCount = reader.ReadInt();
		}

		/// <summary>
		/// Writes the live count, which ReadData reads back into mItemCount for Load.
		/// </summary>
		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			writer.Write(this.mItems.Count);
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);

			foreach (var item in this)
			{
				item.Save(theWriter);
			}
		}

		public override void Load(StreamReader theReader)
		{
			// Clearing first makes the loaded items replace the current ones.
			this.Clear();
			
			base.Load(theReader);

			for (int i = 0; i < this.mItemCount; i++)
			{
				var item = new TItem();

				this.BeforeLoadItem(item);
				
				item.Load(theReader);

				// Add may replace an invalid or taken id, so a loaded item can end up under a
				// different key.
				this.Add(item);
			}
		}

		protected virtual void BeforeLoadItem(TItem theItem)
		{

		}

		public virtual void Clear()
		{
			foreach (var item in this.mItems.Values)
			{
				var itemAsIChild = item as IChild;

				if (itemAsIChild != null)
					itemAsIChild.Parent = null;

				var itemAsIDisposable = item as IDisposable;

				if (itemAsIDisposable != null)
					itemAsIDisposable.Dispose();
			}

			this.mIndexedItems.Clear();
			
			this.mItems.Clear();
		}

		/// <summary>
		/// Stamps the id before adding; an item refused for having a parent keeps its old id.
		/// </summary>
		public bool Add(TItem theItem, TItemId theItemId)
		{
			var itemAsIChild = theItem as IChild;

			if (itemAsIChild != null && !ReferenceEquals(itemAsIChild.Parent, null))
				return false;

			((IOwnerId<TItemId>)theItem).Id = theItemId;

			return this.Add(theItem);
		}

		public bool Add(TItem theItem)
		{
			var itemAsIChild = theItem as IChild;

			if (itemAsIChild != null && !ReferenceEquals(itemAsIChild.Parent, null))
				return false;

			var itemAsIOwnerId = (IOwnerId<TItemId>)theItem;

			// An invalid or already used id is replaced by GetUniqueItemId; for example, adding id
			// 3 while 3 is held gives the item a new id.
			if (itemAsIOwnerId.Id.Equals(this.GetInvalidItemId()) || this.Contains(itemAsIOwnerId.Id))
				itemAsIOwnerId.Id = this.GetUniqueItemId();

			this.mItems.Add(itemAsIOwnerId.Id, theItem);

			if (itemAsIChild != null)
				itemAsIChild.Parent = this;

			this.mIndexedItems.Add(theItem);

			return true;
		}

		public bool Contains(TItemId theItemId)
		{
			return this.mItems.ContainsKey(theItemId);
		}

		/// <summary>
		/// Detaches the item without disposing it, so the caller keeps it.
		/// </summary>
		public bool Remove(TItem theItem)
		{
			if (theItem == null)
				return false;

			var itemAsIChild = theItem as IChild;

			// An IChild item whose parent is not this collection is refused before the map is
			// touched; for any other item, the map removal alone decides.
			if ((itemAsIChild != null && !ReferenceEquals(itemAsIChild.Parent, this)) || !this.mItems.Remove(((IOwnerId<TItemId>)theItem).Id))
				return false;

			if (itemAsIChild != null)
				itemAsIChild.Parent = null;

			this.mIndexedItems.Remove(theItem);

			return true;
		}

		public TItem Add(TItemId theItemId)
		{
			var item = new TItem();

			this.Add(item, theItemId);

			return item;
		}

		/// <summary>
		/// Returns null when the id is absent.
		/// </summary>
		public TItem Get(TItemId theItemId)
		{
			TItem item;

			this.mItems.TryGetValue(theItemId, out item);

			return item;
		}

		public bool TryGetItem(TItemId theItemId, out TItem theItem)
		{
			return this.mItems.TryGetValue(theItemId, out theItem);
		}

		/// <summary>
		/// Unlike Remove(TItem), also disposes the item after detaching it.
		/// </summary>
		public bool Remove(TItemId theItemId)
		{
			TItem item;

			if (!this.mItems.TryGetValue(theItemId, out item))
				return false;

			if (!this.Remove(item))
				return false;

			var iDisposableItem = item as IDisposable;

			if (iDisposableItem != null)
				iDisposableItem.Dispose();

			return true;
		}

		/// <summary>
		/// An index out of range gives null instead of throwing.
		/// </summary>
		public TItem GetByIndex(int theIndex)
		{
			if (theIndex < 0 || theIndex >= this.mIndexedItems.Count)
				return null;

			return this.mIndexedItems[theIndex];
		}

		public int IndexOf(TItem theItem)
		{
			return this.mIndexedItems.IndexOf(theItem);
		}

		#region Helpers

		/// <summary>
		/// Scans upward from zero for the lowest unused id; with 0, 1 and 3 held, it returns 2.
		/// </summary>
		public static int GetUniqueItemId<TContainerItem>(Dictionary<int, TContainerItem> theContainer) where TContainerItem : DataBlock, IOwnerId<int>, new()
		{
			var uniqueItemId = 0;

			// Counting in long avoids wrapping; int.MaxValue itself is never tried, and if every
			// id below it is taken, the invalid id is returned.
			for (long i = uniqueItemId; i < int.MaxValue; ++i)
			{
				uniqueItemId = (int)i;

				if (!theContainer.Contains(uniqueItemId))
					return uniqueItemId;
			}
			return theContainer.GetInvalidItemId();
		}

		public static uint GetUniqueItemId<TContainerItem>(Dictionary<uint, TContainerItem> theContainer) where TContainerItem : DataBlock, IOwnerId<uint>, new()
		{
			var uniqueItemId = 0u;

			for (long i = uniqueItemId; i < uint.MaxValue; ++i)
			{
				uniqueItemId = (uint)i;

				if (!theContainer.Contains(uniqueItemId))
					return uniqueItemId;
			}
			return theContainer.GetInvalidItemId();
		}

		public static ushort GetUniqueItemId<TContainerItem>(Dictionary<ushort, TContainerItem> theContainer) where TContainerItem : DataBlock, IOwnerId<ushort>, new()
		{
			var uniqueItemId = (ushort)0;

			// Counted in int for the same reason; ushort.MaxValue itself is never tried.
			for (int i = uniqueItemId; i < ushort.MaxValue; ++i)
			{
				uniqueItemId = (ushort)i;

				if (!theContainer.Contains(uniqueItemId))
					return uniqueItemId;
			}
			return theContainer.GetInvalidItemId();
		}
		#endregion

		#region Virtual

		/// <summary>
		/// Add calls this when an item's id is invalid or already taken.
		/// </summary>
		public abstract TItemId GetUniqueItemId();

		/// <summary>
		/// Add compares each item's id against this value to spot an unassigned id.
		/// </summary>
		public abstract TItemId GetInvalidItemId();

		#endregion

		#endregion
	}
}
