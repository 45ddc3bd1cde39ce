using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine.Common;

namespace Engine.Storage.Collections
{
	/// <summary>
	/// An ordered list of DataBlocks that is itself a DataBlock: its block holds
	/// the item count, the items' blocks follow. Items that are IChild get the
	/// list as parent. An owning list disposes the items it removes or clears.
	/// </summary>
	public class List<T> : DataBlock, IList<T> where T : DataBlock, new()
	{
		#region Fields

		protected readonly System.Collections.Generic.List<T> mItems = new System.Collections.Generic.List<T>();

		/// <summary>
		/// Item count read from the block, before the items are loaded.
		/// </summary>
		protected int mItemCount = 0;

		protected readonly bool mOwn;

		#endregion

		#region Constructors

		public List()
			: this(false)
		{
		}

		public List(bool theOwn)
		{
			mOwn = theOwn;
		}

		#endregion

		#region Properties

		public int Count
		{
			get { return mItems.Count; }
		}

		public T this[int theIndex]
		{
			get { return mItems[theIndex]; }
			set
			{
				mItems[theIndex] = value;
				Attach(value);
			}
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return false; }
		}

		#endregion

		#region Methods

		public T GetByIndex(int theIndex)
		{
			if (theIndex < 0 || theIndex >= mItems.Count)
			{
				return null;
			}
			return mItems[theIndex];
		}

		public int IndexOf(T theItem)
		{
			return mItems.IndexOf(theItem);
		}

		public bool Contains(T theItem)
		{
			return mItems.Contains(theItem);
		}

		public virtual void Add(T theItem)
		{
			mItems.Add(theItem);
			Attach(theItem);
		}

		public virtual void Insert(int theIndex, T theItem)
		{
			mItems.Insert(theIndex, theItem);
			Attach(theItem);
		}

		public virtual bool Remove(T theItem)
		{
			if (!mItems.Remove(theItem))
			{
				return false;
			}
			Release(theItem);
			return true;
		}

		public virtual void RemoveAt(int theIndex)
		{
			T anItem = mItems[theIndex];
			mItems.RemoveAt(theIndex);
			Release(anItem);
		}

		public virtual void Clear()
		{
			T[] anItems = mItems.ToArray();
			mItems.Clear();
			for (int i = 0; i < anItems.Length; ++i)
			{
				Release(anItems[i]);
			}
		}

		public void CopyTo(T[] theArray, int theIndex)
		{
			mItems.CopyTo(theArray, theIndex);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return mItems.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mItems.GetEnumerator();
		}

		/// <summary>
		/// Called for each item an owning list lets go.
		/// </summary>
		protected virtual void DisposeItem(T theItem)
		{
			System.IDisposable aDisposable = theItem as System.IDisposable;
			if (aDisposable != null)
				aDisposable.Dispose();
			else
				theItem.Dispose();
		}

		private void Attach(T theItem)
		{
			IChild aChild = theItem as IChild;
			if (aChild != null)
			{
				aChild.Parent = this;
			}
		}

		private void Release(T theItem)
		{
			if (theItem == null)
			{
				return;
			}
			IChild aChild = theItem as IChild;
			if (aChild != null && ReferenceEquals(aChild.Parent, this))
			{
				aChild.Parent = null;
			}
			if (mOwn)
			{
				DisposeItem(theItem);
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
				T anItem = new T();
				anItem.Load(theReader);
				Add(anItem);
			}
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);
			for (int i = 0; i < mItems.Count; ++i)
			{
				mItems[i].Save(theWriter);
			}
		}

		#endregion
	}
}
