/*
 * Keeps an ordered list of cells whose list index always equals their Id, optionally viewed as a
 * row-major grid through ColumnCount. Resize adds and disposes cells only at the end, so ids stay
 * contiguous from 0 to Count minus 1. Adding items follows two phases: AppendPack tops up existing
 * stacks of the same item, then PutPack fills empty cells; CanAddItem predicts the same two phases
 * without changing anything. Cells call the internal Notify methods, which re-raise storage events
 * and forward change and replacement notices to the StorageManager. WriteData records only shape
 * (id, columns, count), and Load and Save then stream each cell in index order.
 */
using System;
using System.Collections.Generic;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Items;
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Storages
{
	public class Storage : DataBlock, IEnumerable<Cell>, IChild, IOwnerId<ushort>, IDisposable
	{
        #region Attributes

		public delegate void		CellEventHandler(Storage theStorage, Cell theCell);
		/// <summary>
		/// Returns how many of the offered items a cell allows; CellFilter passes the count through
		/// unchanged when no filter is set.
		/// </summary>
		public delegate int			CellFilterHandler(Storage theStorage, Cell theCell, string theItemId, int theItemCount);
		public delegate void		PackEventHandler(Storage theStorage, Cell theCell, Pack thePack);
		
		public const ushort			InvalidId = ushort.MaxValue;
        private StorageManager		mStorageManager;
        private ushort              mId = InvalidId;
		private int					mColumnCount = 1;
		/// <summary>
		/// Index equals cell Id; Add, Remove and CreateStlot keep that true.
		/// </summary>
		private readonly List<Cell>	mCells = new List<Cell>();

		private CellEventHandler    mCellChangeEvent;
        private CellEventHandler    mPackReplacmentEvent;

		private CellFilterHandler	mCellFilter = null;
		
		private PackEventHandler	mAddPackEvent;
		private PackEventHandler	mRemovePackEvent;
		
		#endregion

		#region Properties

		object IChild.              Parent      
		{ 
			get { return mStorageManager; }
		    set
		    {
		        // Detaching from the manager invalidates the storage id.
		        mStorageManager = value as StorageManager;
		        if (mStorageManager == null) {
		            mId = InvalidId;
		        }
		    }
		}

        ushort IOwnerId<ushort>.    Id          
		{ 
			get { return mId; }
		    set
		    {
		        if (mStorageManager == null) {
		            mId = value;
		        }
		    }
		}
        
        public ushort				Id						{ get { return mId; } }
        public bool					IsValid						{ get { return mId != InvalidId; } }

		public Cell					this[int theCellId]			{ get { return GetCell(theCellId); } }
		/// <summary>
		/// Row-major: with 5 columns, row 2 column 3 is index 13; an index outside the list gives
		/// null through GetCell.
		/// </summary>
		public Cell					this[int theRow, int theCol]{ get { return GetCell(theRow * mColumnCount + theCol);  } }
		public int					Count						{ get { return mCells.Count; } }
		public int					ColumnCount					{ get { return mColumnCount; } set { mColumnCount = value; } }
		/// <summary>
		/// Integer division counts only full rows: 10 cells with 3 columns gives 3.
		/// </summary>
		public int					RowCount					{ get { return Count / mColumnCount; } }

		public StorageManager		StorageManager				{ get { return mStorageManager; } }
		public IGameSession			GameSession					{ get { return mStorageManager != null ? mStorageManager.GameSession : null; } }
		public GameBalance			GameBalance					{ get { return mStorageManager != null ? mStorageManager.GameBalance : null; } }
		
		public event CellEventHandler		CellChangeEvent		{ add { mCellChangeEvent -= value; mCellChangeEvent += value; } remove { mCellChangeEvent -= value; } }
		public event CellEventHandler		PackReplacmentEvent	{ add { mPackReplacmentEvent -= value; mPackReplacmentEvent += value; } remove { mPackReplacmentEvent -= value; } }
		public event PackEventHandler		AddPackEvent		{ add { mAddPackEvent -= value; mAddPackEvent += value; } remove { mAddPackEvent -= value; } }
		public event PackEventHandler		RemovePackEvent		{ add { mRemovePackEvent -= value; mRemovePackEvent += value; } remove { mRemovePackEvent -= value; } }
        
		#endregion

		#region IEnumerable

		public IEnumerator<Cell>	GetEnumerator()
		{
			return mCells.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return mCells.GetEnumerator();
		}

		#endregion

		#region DataBlock

		/// <summary>
		/// Restores id and column count, then Resize creates or disposes cells to match; cell
		/// contents arrive afterwards through Load.
		/// </summary>
		public override void		ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			mId = reader.ReadUShort();
			ColumnCount = reader.ReadInt();
			int			cellCount = reader.ReadInt();
			Resize(cellCount);
		}
		public override void		WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(mId);
			writer.Write(mColumnCount);
			writer.Write(mCells.Count);
		}
		
		public override void		Load(System.IO.StreamReader theReader)
		{
			base.Load(theReader);
			// Cells are loaded in the same index order Save writes them, so both loops must stay
			// aligned.
			foreach (Cell _cell in mCells) {
				_cell.Load(theReader);
			}
		}
		
		public override void		Save(System.IO.StreamWriter theWriter)
		{
			base.Save(theWriter);
			foreach (Cell _cell in mCells) {
				_cell.Save(theWriter);
			}
		}


		#endregion

		#region Methods
		
		public void					Dispose()
		{
			// Clear disposes every cell, releasing their pack references, before the storage's own
			// subscribers are dropped.
			Clear();
			mCellFilter = null;
			mCellChangeEvent = null;
			mPackReplacmentEvent = null;
			mAddPackEvent = null;
			mRemovePackEvent = null;
		}
		
		public void					Expose()
		{
			mColumnCount = 1;
		}
		
		public void					Reset()
		{
			Dispose();
			Expose();
		}
		
		public void					SetCellFilter(CellFilterHandler theCellFilter)
		{
			mCellFilter = theCellFilter;
		}
		
		public bool					Contains(UInt16 theCellId)
		{
			// Membership is by index only, which matches ids because index equals Id.
			return theCellId < mCells.Count;
		}
        
		public void					Clear()
		{
			Resize(0);
		}
		
		public bool					Add(Cell theCell)
		{
            // Ids already in range are rejected; CreateStlot supplies an id equal to Count so the
            // appended cell lands at its own index.
            if (theCell.Id == InvalidId || Contains(theCell.Id)) {
				return false;
			}
			mCells.Add(theCell);
			((IChild)theCell).Parent = this;
			return true;
		}
		
		public bool					Remove(Cell theCell)
		{
			// Only the last cell, and only one owned by this storage, can be removed, so no gap
			// opens in the ids.
			if (theCell.Id != mCells.Count - 1 || !Object.ReferenceEquals(theCell.Storage, this)) {
				return false;
			}
			mCells.RemoveAt(theCell.Id);	
			((IChild)theCell).Parent = null;
			return true;
		}
		
		public Cell					CreateStlot()
		{
			Cell		cell = new Cell();
			((IOwnerId<ushort>)cell).Id = (ushort)mCells.Count;
			Add(cell);
			return cell;
		}
		
		public Cell					GetCell(int theCellId)
		{
			if (theCellId < 0 || theCellId >= mCells.Count) {
				return null;
			}
			return mCells[theCellId];
		}

		public void					Resize(int theCount)
		{
			theCount		= Math.Max(0, theCount);
			if (mCells.Count > theCount) {
				// Shrinking walks down from the end, so each cell is the last one when Remove
				// checks it: 5 to 3 removes ids 4 then 3, disposing each.
				for (int i = mCells.Count - 1; i >= theCount; i--) {
					Cell		cell = GetCell(i);
					Remove(cell);
					cell.Dispose();
				}
			} else if (theCount > mCells.Count) {
				mCells.Capacity = theCount;
				for (int i = mCells.Count; i < theCount; i++) {
					CreateStlot();
				}
			}
		}

		public void					RemoveAllItems()
		{
			foreach (Cell cell in mCells) {
				cell.RemoveItems();
			}
		}
		
		public int					GetBusyCellCount()
		{
			int		count = 0;
			foreach (Cell cell in mCells) {
				if (cell.IsEmpty) {
					continue;
				}
				count++;
			}
			return count;
		}
		
		public int					GetEmptyCellCount()
		{
			int		count = 0;
			foreach (Cell cell in mCells) {
				if (!cell.IsEmpty) {
					continue;
				}
				count++;
			}
			return count;
		}
		
		/// <summary>
		/// Pulls packs toward the front: each empty cell swaps with the next non-empty cell after
		/// it. [A,_,_,B,C] becomes [A,B,_,_,C], then [A,B,C,_,_], and the scan stops when no
		/// non-empty cell is left behind. Returns true if any swap happened.
		/// </summary>
		public bool					Defragmentation()
		{
			bool	status = false;
			int		max = mCells.Count;
			for (int i = 0; i < mCells.Count; i++) {
				Cell	cell = mCells[i];
				if (!cell.IsEmpty) {
					continue;
				}
				Cell	backCell = null;
				for (int j = i + 1; j < max; j++) {
					backCell = mCells[j];
					if (!backCell.IsEmpty) {
						status = true;
						break;
					}
					backCell = null;
				}
				if (backCell == null) {
					break;
				}
				cell.SwapPacks(backCell);
			}
			return status;
		}
		
		public bool					Sort(Comparison<Pack> theComparison)
		{
			bool	status = false;
			int		max = mCells.Count;
			// Bubble sort by swapping packs, not cells; each pass shortens the range by one. The
			// comparison receives null for empty cells and must order it.
			for (int i = 0; i < mCells.Count; i++) {
				int		limit = max - i;
				for (int d = 1; d < limit; d++) {
					Cell	cell1 = mCells[d - 1];
					Cell	cell2 = mCells[d];
					if (theComparison(cell1.Pack, cell2.Pack) > 0) {
						cell1.SwapPacks(cell2);
					}
				}
			}
			return status;
		}

		public bool					SortByIndex()
		{
			return Sort(Pack.CompareIndex);
		}
		
		/// <summary>
		/// Total room is stack space first, then empty cells. For a request of 25 with an existing
		/// stack at 15 of 20 and stack size 20: 5 is appended and the remaining 20 fit one empty
		/// cell, giving 25.
		/// </summary>
		public int					CanAddItem(string theItemId, int theItemCount)
		{
			int		candAdd = 0;
			
			int		canAdd = CanAppendItem(theItemId, theItemCount);
			candAdd += canAdd;
			theItemCount -= canAdd;
			if (theItemCount == 0) {
				return candAdd;
			}
			
			canAdd = CanPutItem(theItemId, theItemCount);
			candAdd += canAdd;
			return candAdd;
		}
		
		public int					CanAppendItem(string theItemId, int theItemCount = 1)
		{
			int		canAdd = 0;
			foreach (Cell cell in mCells) {
				// Only non-empty cells of the same item with room in both capacity and stack
				// count.
				if (cell.ItemId != theItemId || cell.IsEmpty || cell.IsFull || cell.IsFullStack) {
					continue;
				}
				int     cellItemCount = cell.ItemCount;
				// Room in one cell is min(held + requested, stack) − held; with 15 held, 10
				// requested and stack 20, that is 5.
				int		_canAdd = Math.Min(cellItemCount + theItemCount, cell.StackSize);
				    	_canAdd -= cellItemCount;
				canAdd += _canAdd;
				theItemCount -= _canAdd;
				if (theItemCount <= 0) {
					break;
				}
			}
			return canAdd;
		}
		
		/// <summary>
		/// Each empty cell is counted as taking up to one stack, using the stack size from the game
		/// balance; cell capacity is not consulted.
		/// </summary>
		public int					CanPutItem(string theItemId, int theItemCount = 1)
		{
			int     canAdd = 0;
			var     balance = GameBalance;
			if (balance == null) {
				return canAdd;
			}
			var     item = balance.Items[theItemId];
			if (item == null) {
				return canAdd;
			}
			foreach (Cell cell in mCells) {
				if (!cell.IsEmpty) {
					continue;
				}
				int     count = Math.Min(theItemCount, item.StackSize);
				canAdd += count;
				theItemCount -= count;
				if (theItemCount <= 0) {
					break;
				}
			}
			return canAdd;
		}
		
		public int					AppendPack(Pack thePack)
		{
			int		itemCount = 0;
			if (thePack == null) {
				return itemCount;
			}
			int		addCount = thePack.ItemCount;
			
			// The same pack is offered to each matching cell in index order, and the loop ends
			// once the accepted total reaches the pack's starting count.
			foreach (Cell cell in mCells) {
				if (cell.ItemId != thePack.ItemId || cell.IsEmpty || cell.IsFull || cell.IsFullStack) {
					continue;
				}
				int		addItemCount = cell.AddPack(thePack);
				itemCount += addItemCount;
				addCount -= addItemCount;
				if (addCount <= 0) {
					break;
				}
			}
			return itemCount;
		}
		
		public int					PutPack(Pack thePack)
		{
			int		itemCount = 0;
			if (thePack == null) {
				return itemCount;
			}
			int		addCount = thePack.ItemCount;
			
			foreach (Cell cell in mCells) {
				if (!cell.IsEmpty) {
					continue;
				}
				// Each empty cell takes the whole pack if it fits one stack, or a stack-sized
				// piece split off with Sub.
				int		addItemCount = cell.AddPack(thePack);
				itemCount += addItemCount;
				addCount -= addItemCount;
				if (addCount <= 0) {
					break;
				}
			}
			return itemCount;
		}
		
		public int					AddPack(Pack thePack)
		{
			if (thePack == null) {
				return 0;
			}
			int		addCount = thePack.ItemCount;
			// Merging comes before new cells, so existing stacks fill up before any empty cell is
			// used.
			int		itemCount = AppendPack(thePack);
		    addCount -= itemCount;
		    if (addCount <= 0) {
			    return itemCount;
		    }
		    itemCount += PutPack(thePack);
			return itemCount;
		}
		
		public int					RemoveItem(string theItemId, int theCount)
		{
			int		itemCount = 0;
			foreach (Cell cell in mCells) {
                if (cell.ItemId != theItemId || cell.IsEmpty) {
					continue;
				}
                // Takes from matching cells in index order until the requested count has been
                // removed; returns how many were taken.
                int		removeCount = cell.RemoveItem(theCount);
				itemCount += removeCount;
                theCount -= removeCount;
                if (theCount <= 0) {
					return itemCount;
				}
			}
			return itemCount;
		}
        
		public int					GetItemCount(string theItemId)
		{
			int		count = 0;
			foreach (Cell cell in mCells) {
				if (cell.IsEmpty || cell.ItemId != theItemId) {
					continue;
				}
				count += cell.ItemCount;
			}
			return count;
		}
		
		public int					CellFilter(Cell theCell, string theItemId, int theItemCount)
		{
			if (mCellFilter != null) {
				return mCellFilter(this, theCell, theItemId, theItemCount);
			}
			return theItemCount;
		}
		
		public void					RemoveRange(int theStartId, int theCount)
		{
			for (int i = 0; i < theCount; i++) {
				Cell		cell = GetCell(theStartId + i);
				if (cell == null) {
					continue;
				}
				cell.RemoveItems();
			}
		}
		
		public int					AddFullStack(string theItemId)
		{
			GameBalance			balance = GameBalance;
			IGameSession		theGame = GameSession;
			if (balance == null || theGame == null) {
				return 0;
			}
			Item				item = balance.Items.Get(theItemId);
			if (item == null) {
				return 0;
			}
			
			// Proceeds when any room exists, not only room for the full stack; the returned count
			// says how many items were actually placed.
			if (CanAddItem(theItemId, item.StackSize) <= 0) {
				return 0;
			}
			Pack			pack = theGame.Packs.Create(theItemId, item.StackSize, Cell.InvalidPackId);
			if (pack == null) {
				return 0;
			}
			// The temporary reference gives the new pack a holder while cells take their own
			// references through SetPack.
			pack.AddRef();
			int itemCount = AddPack(pack);
			pack.ReleaseRef();
			return itemCount;
		}
		
		public int					AddItem(string theItemId, int theItemCount)
		{
			IGameSession		theGame = GameSession;
			if (theGame == null) {
				return 0;
			}
		    
			if (CanAddItem(theItemId, theItemCount) <= 0) {
				return 0;
			}
            Pack				pack = theGame.Packs.Create(theItemId, theItemCount, Cell.InvalidPackId);
			if (pack == null) {
				return 0;
			}
			pack.AddRef();
			int itemCount = AddPack(pack);
			pack.ReleaseRef();
			return itemCount;
		}

		public void                 AddItems(IList<ItemPack> thePackCollection)
		{
		    // Entries are added from last to first, stopping at the first one that adds nothing.
		    for (int i = thePackCollection.Count - 1; i >= 0; i--) {
		        ItemPack	pack = thePackCollection[i];
		        if (AddItem(pack.ItemId, pack.ItemCount) == 0) {
		            break;
		        }
		    }
		}

		public Cell					GetRandomNonEmptyCell()
		{
		    // Starts at a random index and wraps, so every cell is checked once; with no cells the
		    // loop does not run and the result is null.
		    int     random = UnityEngine.Random.Range(0, Count);
		    for (int i = 0; i < Count; i++) {
		        int             index = (random + i) % Count;
		        Cell            _cell = mCells[index];
		        if (_cell.IsEmpty) {
		            continue;
		        }
		        return _cell;
		    }
		    return null;
		}
		
		public Cell					Find<TItem>(Predicate<TItem> thePredicate) where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new()
        {
			GameBalance				balance = GameBalance;
			if (balance == null) {
				return null;
			}

			foreach (Cell cell in this) {
				if (cell.IsEmpty || cell.Pack == null || cell.Item == null) {
					continue;
				}
				// Looks up the balance record of type TItem for the cell's item id and returns the
				// first cell whose record satisfies the predicate.
				var		item = balance.Get<string, TItem>(cell.ItemId);
				if (item == null) {
					continue;
				}
				if (thePredicate(item)) {
					return cell;
				}
			}
			return null;
		}

		public Cell					MaxCell<TItem, TResult>(Func<Item, TItem, bool> theFilter, Func<Item, TItem, TResult> theSelector) where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new() where TResult : IComparable
        {
			GameBalance				balance = GameBalance;
			if (balance == null) {
				return null;
			}
            var maxValue = default(TResult);
            Cell    resultCell = null;
			foreach (Cell cell in this) {
				var		item = balance.Get<string, TItem>(cell.ItemId);
				if (item == null) {
					continue;
				}
				if (cell.IsEmpty) {
					continue;
				}
				if (!theFilter(cell.Item, item)) {
					continue;
				}
				var     result = theSelector(cell.Item, item); 
				// The first qualifying cell sets the baseline whatever the default value; later
				// cells replace it only when strictly greater, so ties keep the earliest cell.
				if (resultCell == null || result.CompareTo(maxValue) > 0) {
					resultCell = cell;
					maxValue = result;
				}
			}
			return resultCell;
		}

		public Cell					MinCell<TItem, TResult>(Func<Item, TItem, bool> theFilter, Func<Item, TItem, TResult> theSelector) where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new() where TResult : IComparable
        {
			GameBalance				balance = GameBalance;
			if (balance == null) {
				return null;
			}

			var minValue = default(TResult);
			Cell		resultCell = null;
			foreach (Cell cell in this) {
				var		item = balance.Get<string, TItem>(cell.ItemId);
				if (item == null) {
					continue;
				}
				if (cell.IsEmpty) {
					continue;
				}
				if (!theFilter(cell.Item, item)) {
					continue;
				}
				var     result = theSelector(cell.Item, item); 
				// Same rule as MaxCell: the first match is the baseline, and only a strictly
				// smaller result replaces it.
				if (resultCell == null || result.CompareTo(minValue) < 0) {
					resultCell = cell;
					minValue = result;
				}
			}
			return resultCell;
		}

        public Cell                 Find(string theItemId)
        {
            foreach (Cell cell in this) {
                if (cell.IsEmpty || cell.Pack == null) {
                    continue;
                }
                if (cell.ItemId == theItemId) {
                    return cell;
                }
            }
            return null;
        }

        internal void				NotifyCellChange(Cell theCell)
		{
            // Cells no longer owned by this storage are ignored, and the manager hears of changes
            // after the storage's own subscribers.
            if (!Object.ReferenceEquals(theCell.Storage, this)) {
				return;
			}
            if (mCellChangeEvent != null) {
                mCellChangeEvent(this, theCell);
            }
            if (mStorageManager != null) {
                mStorageManager.CellChangeNotify(this, theCell);
            }
		}

        internal void               NofifyReplacePack(Cell theCell)
        {
            if (!Object.ReferenceEquals(theCell.Storage, this)) {
                return;
            }
            if (mPackReplacmentEvent != null) {
                mPackReplacmentEvent(this, theCell);
            }
            if (mStorageManager != null) {
                mStorageManager.PackReplacementNotify(this, theCell);
            }
        }

		internal void				NotifyAddPack(Cell theCell, Pack thePack)
		{
			// Add and remove notices go only to the storage's subscribers, not to the manager.
			if (mAddPackEvent != null) {
				mAddPackEvent(this, theCell, thePack);
			}
		}
		
		internal void				NotifyRemovePack(Cell theCell, Pack thePack)
		{
			if (mRemovePackEvent != null) {
				mRemovePackEvent(this, theCell, thePack);
			}
		}

		#endregion
	}
}
