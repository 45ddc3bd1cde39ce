/*
 * Lets a UI cell act as both source and target of a carrier drag of item packs, routing carrier
 * callbacks to Take, Filter, Drop and Cancel. Take moves or splits the cell's Pack into the
 * CarrierEventData. Filter sets the Swap, Drop, Append and Take flags before a drop, and Drop or
 * Cancel put all or part of the carried pack into the cell. Optional limit handlers clamp counts,
 * and events report what moved. Packs handed to the event data get AddRef and are released with
 * ReleaseRef once no longer carried.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;

using Engine.Carrier;

using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Packs;
using Quavetro.Game.Storages;
using Engine;

namespace Quavetro.Game.UI
{
	[RequireComponent(typeof(CellView))]
	public class CellTransfer :
		MonoBehaviour
		, ICarrierTake, ICarrierCancel, ICarrierFilter, ICarrierDrop
	{
		// types

		/** Function to define a limit size*/
		public delegate int LimitHandler(CellTransfer theTransfer, int theCount);

		/** Event to drag an item */
		public delegate void TransferHandler(CellTransfer theTransfer, Item theItem, int theItemCount);

		/** Event to cancel a drag action */
		public delegate void PackHandler(CellTransfer theTransfer, Pack thePack);

		// props

		public CellView Cell { get { return mCell; } }

		// public

		public CellTransfer()
		{
			// Resolved in the constructor so the field can be readonly.
			DContainer.TryResolve<IGameSession>(out mGameSession);
		}

		// protected

		protected CellView mCell = null;
		protected CellFilter mFilter = null;
		protected LimitHandler mTakeLimitHandler = null;
		protected LimitHandler mDropLimitHandler = null;
		protected TransferHandler mTakeEvent = null;
		protected TransferHandler mDropEvent = null;
		protected PackHandler mCancelEvent = null;
		protected readonly IGameSession mGameSession;

		// MonoBehaviour

		void Awake()
		{
			mCell = GetComponent<CellView>();
			mFilter = GetComponent<CellFilter>();
		}

		void OnDestroy()
		{
			mCell = null;
			mFilter = null;

			mTakeLimitHandler = null;
			mDropLimitHandler = null;

			mTakeEvent = null;
			mDropEvent = null;
			mCancelEvent = null;
		}

		// ICarrierTake

		void ICarrierTake.OnCarrierTake(CarrierEventData theEventData)
		{
			// An empty cell has nothing to take, so the request is ignored.
			if(mCell == null || mCell.IsEmpty)
				return;

			Take(theEventData);
		}

		// ICarrierCancel

		void ICarrierCancel.OnCarrierCancel(CarrierEventData theEventData)
		{
			if(mCell == null)
				return;

			// Cancel returns true whenever a Pack is carried, so Drop only runs when the carried
			// item is not a Pack, where it just zeroes PortionSize.
			if(Cancel(theEventData))
				return;
			
			Drop(theEventData);
		}

		// ICarrierFilter

		void ICarrierFilter.OnCarrierFilter(CarrierEventData theEventData)
		{
			if(mCell == null)
				return;

			Filter(theEventData);
		}

		// ICarrierDrop

		void ICarrierDrop.OnCarrierDrop(CarrierEventData theEventData)
		{
			if(mCell == null)
				return;

			Drop(theEventData);
		}

		// protected
		
		protected virtual bool Cancel(CarrierEventData theEventData)
		{
			Pack carrierPack = theEventData.Item as Pack;
			if(mCell == null || carrierPack == null)
				return false;

			// Counts what is still unplaced; e.g. 10 carried and 7 accepted by AddPack leaves 3.
			int carrierPackCount = carrierPack.ItemCount;
			if(mCell.IsEmpty || mCell.ItemId == carrierPack.ItemId)
			{
				int cellPackCount = mCell.AddPack(carrierPack);

				carrierPackCount -= cellPackCount;

				if(cellPackCount > 0 && mDropEvent != null)
					mDropEvent(this, mCell.Item, cellPackCount);
			}

			// Any remainder goes to CancelEvent together with the whole pack.
			if(carrierPackCount > 0 && mCancelEvent != null)
				mCancelEvent(this, carrierPack);

			// remove reference to item
			carrierPack.ReleaseRef();
			// The carrier is emptied even when part of the pack was not placed.
			theEventData.Item = null;
			
			return true;
		}

		protected virtual bool Filter(CarrierEventData theEventData)
		{
			Pack carrierPack = theEventData.Item as Pack;
			if(mCell == null || carrierPack == null)
				return false;

			// All flags start false, so an invalid cell or a refused swap leaves every action
			// disallowed.
			theEventData.Swap = false;
			theEventData.Drop = false;
			theEventData.Append = false;
			theEventData.Take = false;

			if(!mCell.IsEmpty && mCell.Pack == null)
			{
				Debug.LogWarningFormat("Invalid item {0} in the cell '{1}'", mCell.PackId, mCell.Id);
			}
			else if(mCell.IsEmpty || mCell.ItemId == carrierPack.ItemId)
			{
				// True only for a non-empty cell of the same item while the portion is not All;
				// Take then adds cell items to the carried pack instead of replacing it.
				theEventData.Append = !mCell.IsEmpty && mCell.ItemId == carrierPack.ItemId && theEventData.Portion != Manager.Portion.All;
				// Without a CellFilter every drop is allowed.
				theEventData.Drop = (mFilter == null) ? true : mFilter.DropFilter(this, carrierPack);
			}
			else
			{
				// A different item allows a swap only if SwapFilter passes or no filter exists.
				bool complete_filtering = (mFilter == null) ? true : mFilter.SwapFilter(this, carrierPack);
				if(complete_filtering)
				{
					theEventData.Swap = true;
					theEventData.Drop = (mFilter == null) ? true : mFilter.DropFilter(this, carrierPack);
				}
			}
			
			return true;
		}

		protected virtual bool Take(CarrierEventData theEventData)
		{
			int takeCount = mCell.ItemCount;
			switch(theEventData.Portion)
			{
				case Manager.Portion.One:
					takeCount = 1;
					break;
				case Manager.Portion.Half:
					// Rounds down but never below one: 7 gives 3, 1 gives 1.
					takeCount = (mCell.ItemCount > 1) ? (mCell.ItemCount / 2) : 1;
					break;
				default:
					takeCount = mCell.ItemCount;
					break;
			}

			// call take limit handler
			if(mTakeLimitHandler != null)
				takeCount = mTakeLimitHandler(this, takeCount);
			
			// A limit handler returning zero or less cancels the take before the cell is touched.
			if(takeCount <= 0)
				return false;

			Pack cellPack = mCell.Pack;
			if(cellPack == null)
				return false;
			
			Pack carrierPack = theEventData.Item as Pack;
			if(theEventData.Append && carrierPack != null && carrierPack.ItemId == cellPack.ItemId)
			{
				// Only the count Add returns leaves the cell; e.g. takeCount 5 with Add returning
				// 2 removes 2 and reports 2.
				int appendCount = carrierPack.Add(takeCount);
				cellPack.Remove(appendCount);
				takeCount = appendCount;
				// Reports the carried pack's total, not just this take.
				theEventData.ItemCount = carrierPack.ItemCount;
				theEventData.Take = true;
			}
			else
			{
				// A partial take splits off takeCount items with Sub; taking the whole stack hands
				// over the cell's own pack and empties the cell.
				if(cellPack.ItemCount != takeCount)
				{
					carrierPack = cellPack.Sub(takeCount);
					// Gives the carrier its own reference, released later in Drop or Cancel.
					carrierPack.AddRef();
				}
				else
				{
					carrierPack = cellPack;
					carrierPack.AddRef();
					mCell.RemovePack();
				}
				
				theEventData.ItemCount = takeCount;
				theEventData.Take = true;
				theEventData.Item = carrierPack;
				theEventData.ItemSprite = mCell.Sprite;
			}

			if(mTakeEvent != null)
				mTakeEvent(this, carrierPack.Item, takeCount);

			return true;
		}

		protected virtual bool Drop(CarrierEventData theEventData)
		{
			if(theEventData == null)
				return false;

			Pack carrierPack = theEventData.Item as Pack;
			// Because && binds tighter than ||, the last test means a different item in a
			// non-empty cell.
			if(mCell == null || carrierPack == null || carrierPack.ItemId != mCell.ItemId && !mCell.IsEmpty)
			{
				theEventData.PortionSize = 0;
				return false;
			}

			// PortionSize is the requested drop count, which the limit handler may change.
			int dropCount = theEventData.PortionSize;
			dropCount = (mDropLimitHandler != null) ? mDropLimitHandler(this, dropCount) : dropCount;
			if(dropCount <= 0)
			{
				theEventData.PortionSize = 0;
				return false;
			}

			int cellPackCount = 0;
			// Dropping less than is carried splits off a sub-pack, which is merged back into the
			// carrier with Add when the cell accepts fewer than requested.
			if(theEventData.ItemCount != dropCount)
			{
				Pack subPack = carrierPack.Sub(dropCount);
				subPack.AddRef();

				cellPackCount = mCell.AddPack(subPack);
				if(cellPackCount < dropCount)
					carrierPack.Add(subPack);

				subPack.ReleaseRef();
			}
			else
			{
				cellPackCount = mCell.AddPack(carrierPack);
			}

			// lets remove local reference
			if(cellPackCount == theEventData.ItemCount)
			{
				carrierPack.ReleaseRef();
				theEventData.Item = null;
			}

			// Reports back how many items the cell actually accepted.
			theEventData.PortionSize = cellPackCount;
			
			// Fires even when the cell accepted nothing.
			if(mDropEvent != null)
				mDropEvent(this, mCell.Item, cellPackCount);

			return true;
		}

		#region IMPLEMENTATION

		public event TransferHandler TakeEvent
		{
			// Removing before adding keeps a handler subscribed at most once, so repeated
			// subscription gives no duplicate calls.
			add { mTakeEvent -= value; mTakeEvent += value; }
			remove { mTakeEvent -= value; }
		}

		public event TransferHandler DropEvent
		{
			add { mDropEvent -= value; mDropEvent += value; }
			remove { mDropEvent -= value; }
		}

		public event PackHandler CancelEvent
		{
			add { mCancelEvent -= value; mCancelEvent += value; }
			remove { mCancelEvent -= value; }
		}

		/// <summary>
		/// Replaces any earlier handler; null turns the limit off.
		/// </summary>
		public void SetTakeLimitHandler(LimitHandler theHandler)
		{
			mTakeLimitHandler = theHandler;
		}

		public void SetDropLimitHandler(LimitHandler theHandler)
		{
			mDropLimitHandler = theHandler;
		}

		#endregion // IMPLEMENTATION
	}
}
