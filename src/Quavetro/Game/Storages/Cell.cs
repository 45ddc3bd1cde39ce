/*
 * Represents one storage slot holding at most one reference-counted pack. The pack id string is
 * the persisted value, and the Pack object is resolved from the game session's registry only when
 * needed. SetPack is the one path that changes the contents: it unhooks and releases the old pack,
 * raises remove notifications, then takes a reference on the new pack, hooks it, and raises add,
 * change and storage notifications. The cell listens to its pack and clears itself when the pack
 * becomes empty, worn out or destroyed.
 */
using System;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Items;
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Storages
{
	public class Cell : DataBlock, IChild, IOwnerId<ushort>, IDisposable, ICell00
	{
        #region Attributes

        public delegate	void		EventHandler(Cell theCell);
		public delegate void        PackEventHandler(Cell theCell, Pack thePack);

		/// <summary>
		/// Marks a cell that no storage owns; IsValid compares against it.
		/// </summary>
		public const ushort			InvalidId = ushort.MaxValue;
		/// <summary>
		/// Sentinel meaning "no pack"; IsValidPack treats it, null and an empty string alike.
		/// </summary>
		public const string			InvalidPackId = "NULL";

		private Storage						mStorage;
		private	ushort						mId = InvalidId;
		/// <summary>
		/// The pack id decides what the cell holds; mPack is only a cache that UpdatePack
		/// re-fetches whenever its id differs from this one.
		/// </summary>
		private string                      mPackId = InvalidPackId;
		private int							mCapacity;
		private int							mOldItemCount;
		
		private Pack		mPack;
        private PackEventHandler			mAddPackEvent;
		private	PackEventHandler			mRemovePackEvent;

		private EventHandler                mChangeEvent;
        
		#endregion

		#region Properties

		object IChild.Parent
		{ 
			get { return mStorage; }
		    set
		    {
		        // Any parent that is not a Storage, including null, detaches the cell and
		        // invalidates its id.
		        mStorage = value as Storage;
		        if (mStorage == null)
		        {
		            mId = InvalidId;
		        }
		    }
		}

        ushort IOwnerId<ushort>.Id
        {
            get { return mId; }
            set
            {
                // The id can be assigned only while detached; Storage.CreateStlot sets it before
                // attaching the cell.
                if (mStorage == null) {
                    mId = value;
                }
            }
        }

        public ushort				Id						{ get { return mId; } }
		public string				PackId					{ get { return mPackId; } }
		public string				ItemId					{ get { var pack = Pack;  return pack != null ? pack.ItemId : InvalidPackId; } }
		public Item					Item					{ get { var pack = Pack;  return pack != null ? pack.Item : null; } }
		public int					ItemCount				{ get { return Pack != null ? Pack.ItemCount : 0; } }
		/// <summary>
		/// Negative values are clamped to 0, and IsFull treats a capacity of 0 as unlimited.
		/// </summary>
		public int					Capacity				{ get { return mCapacity; } set { mCapacity = Math.Max(value, 0); } }
		public int					StackSize				{ get { return Pack != null ? mPack.StackSize : Int32.MaxValue; } }
		/// <summary>
		/// Not a plain getter: resolving may release one pack, take a reference on another and move
		/// event subscriptions.
		/// </summary>
		public Pack					Pack					{ get { return UpdatePack(); } }

		public bool					IsEmpty					{ get { return !IsValidPack || ItemCount == 0; } }
        public bool					IsValidPack				{ get { return mPackId != InvalidPackId && !String.IsNullOrEmpty(mPackId);  } }
        /// <summary>
        /// With capacity 10, a cell holding 10 items is full; with capacity 0 it is never full.
        /// </summary>
        public bool                 IsFull                  { get { return mPackId != InvalidPackId && mCapacity > 0 && ItemCount >= mCapacity;  } }
        public bool					IsFullStack				{ get { return mPackId != InvalidPackId && StackSize == ItemCount;  } }
        public int					FreeSpace				{ get { return StackSize - ItemCount; } }
		
		public bool					IsValid					{ get { return mId != InvalidId; } }

		/// <summary>
		/// These read the cached mPack without resolving it, so they return the defaults until
		/// something has read Pack.
		/// </summary>
		public DurabilityType       PackDurabilityType      { get { return mPack != null ? mPack.DurabilityType : DurabilityType.Permananet; } }
		public int                  PackDurability          { get { return mPack != null ? mPack.Durability : 0; } }
		public int                  PackDurabilityMax       { get { return mPack != null ? mPack.DurabilityMax : 1; } }
		public int                  PackDurabilityPercent   { get { return mPack != null ? mPack.DurabilityPercent : 0; } }
		public float                PackDurabilityRatio     { get { return mPack != null ? mPack.DurabilityRatio : 0f; } }


		public Storage				Storage 				{ get { return mStorage; }}
		public IGameSession			GameSession				{ get { return mStorage != null ? mStorage.GameSession : null; } }

        /// <summary>
        /// The ICell00 members read and write the raw id and stored count without resolving or
        /// notifying.
        /// </summary>
        string ICell00.             ItemId                  { get { return mPackId; } set {  mPackId = value; } }
        int ICell00.                ItemCount               { get { return mOldItemCount; } set { mOldItemCount = value; } }

		/// <summary>
		/// Removing before adding makes subscription idempotent: adding the same handler twice
		/// still calls it once.
		/// </summary>
		public event PackEventHandler	AddPackEvent			{ add { mAddPackEvent -= value; mAddPackEvent += value; } remove { mAddPackEvent -= value; } }
		public event PackEventHandler	RemovePackEvent			{ add { mRemovePackEvent -= value; mRemovePackEvent += value; } remove { mRemovePackEvent -= value; } }
		public event EventHandler		ChangeEvent				{ add { mChangeEvent -= value; mChangeEvent += value; } remove { mChangeEvent -= value; } }

		#endregion

		#region DataBlock

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			// Fields are read in the order WriteData writes them; the stored id is discarded
			// because the owning storage assigns ids.
			reader.ReadUShort();
		    mPackId = reader.ReadString();
			mOldItemCount       = reader.ReadInt();
            mCapacity           = reader.ReadInt();	
		}
		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
            writer.Write(mId);
            writer.Write(mPackId);
            writer.Write(0);
            writer.Write(mCapacity);			
		}

		#endregion

		#region Method

		/// <summary>
		/// Resets only the persisted fields; Reset runs Dispose first, so the pack is released
		/// before its id is cleared.
		/// </summary>
		public void Expose()
		{
		    mPackId = InvalidPackId;
			mOldItemCount   = 0;
			mCapacity	    = 0;
		}

		public	void Dispose()
		{
			if (mPack != null) {
				mPack.ChangeEvent -= OnPackChanged;
				mPack.DestroyEvent -= OnPackDestroy;
				mPack.ReleaseRef();
				mPack = null;
			}
			mAddPackEvent = null;
			mRemovePackEvent = null;
			mChangeEvent = null;
		}

		public void Reset()
		{
			Dispose();
			Expose();
		}

		public void SetPack(Pack thePack)
		{
			// Comparing against the resolved Pack means a pack known only by id is loaded first;
			// assigning the current pack again returns with no events.
			Pack		pack = Pack;
			if (Object.ReferenceEquals(pack, thePack)) {
				return;
			}
			
			if (mPack != null) {
				mPack.ChangeEvent -= OnPackChanged;
				mPack.DestroyEvent -= OnPackDestroy;
				// The cache and id are cleared before the remove handlers run, so handlers see an
				// empty cell, and the reference is released only after them.
				mPack = null;
			    mPackId = InvalidPackId;
				if (mRemovePackEvent != null) {
					mRemovePackEvent(this, pack);
				}
				if (mStorage != null) {
					mStorage.NotifyRemovePack(this, pack);
				}
				pack.ReleaseRef();
			}
			mPackId = (thePack != null) ? thePack.Id : InvalidPackId;
			mPack = thePack;
			if (mPack != null) {
				// The cell holds exactly one reference for as long as mPack points at the pack;
				// every path that drops mPack releases it.
				mPack.AddRef();
				mPack.ChangeEvent += OnPackChanged;
				mPack.DestroyEvent += OnPackDestroy;
				if (mAddPackEvent != null) {
					mAddPackEvent(this, mPack);
				}
				if (mStorage != null) {
					mStorage.NotifyAddPack(this, mPack);
				}
			}
			// Runs on removal as well, so RemovePack also raises change and replacement
			// notifications.
			if (mChangeEvent != null) {
				mChangeEvent(this);
			}
			if (mStorage != null) {
				mStorage.NotifyCellChange(this);
				mStorage.NofifyReplacePack(this);
			}
		}

        public	void SetPack(string thePackId)
        {
            IGameSession theGame = GameSession;
            if (theGame == null) {
                return;
            }
            var thePack = theGame.Packs[thePackId];
            SetPack(thePack);
        }

		public void RemovePack()
		{
			SetPack((Pack)null);
		}

		public Cell SwapPacks(Cell theCell)
		{
			// The extra reference keeps this pack alive between SetPack releasing it here and
			// theCell.SetPack taking it.
			Pack tempPack   = Pack;
			if (tempPack != null) {
				tempPack.AddRef();
			}
			SetPack(theCell.Pack);
			theCell.SetPack(tempPack);
			if (tempPack != null) {
				tempPack.ReleaseRef();
			}
			return this;
		}
		
		private Pack UpdatePack()
		{
            // Fast path: the cached pack still matches the id. Otherwise the old pack is released
            // and the id is looked up again; without a session mPack becomes null but the id
            // stays, so a later read retries.
            if (mPack != null && mPack.Id.Equals(mPackId))
            {
                return mPack;
            }
            if (!IsValidPack)
            {
                return null;
            }
            IGameSession    gameSession = GameSession;

			if (mPack != null) {
				mPack.ChangeEvent -= OnPackChanged;
				mPack.DestroyEvent -= OnPackDestroy;
				mPack.ReleaseRef();
			}
			mPack = (gameSession != null) ? gameSession.Packs[mPackId] : null;
			if (mPack != null) {
				mPack.AddRef();
				mPack.ChangeEvent += OnPackChanged;
				mPack.DestroyEvent += OnPackDestroy;
			}
			return mPack;
		}

		public bool CreatePack(string theItemId, int theItemCount = 1)
		{
            IGameSession theGame = GameSession;
			if (theGame == null) {
				return false;
			}
			
            // Replaces whatever the cell held; returns false only when the cell has no session.
            Pack        _pack = theGame.Packs.Create(theItemId, theItemCount, InvalidPackId);
			SetPack(_pack);
			return true;
		}
		
		public int AddPack(Pack thePack)
		{
			if (thePack == null || thePack.IsEmpty) {
				return 0;
			}
			var pack = Pack;
			// A cell holding a different, non-empty item refuses the pack and accepts 0.
			if (pack != null && pack.ItemId != thePack.ItemId && !pack.IsEmpty) {
				return 0;
			}

			int itemCount = 0;
			if (pack == null || pack.ItemId != thePack.ItemId) {
				// For an empty cell, the whole pack moves in if it fits one stack; otherwise Sub
				// splits off a stack-sized piece. For example, 30 items with a stack size of 20
				// places Sub(20) and returns 20.
				itemCount = Math.Min(thePack.ItemCount, thePack.StackSize);
				if (itemCount == thePack.ItemCount) {
					SetPack(thePack);
				} else {
					SetPack(thePack.Sub(itemCount));
				}
			} else {
				// Same item: the count merged comes from the cell's Pack.Add.
				itemCount = pack.Add(thePack);
			}

			return itemCount;
		}

        public Pack SubPack(int theItemCount)
        {
            return Pack != null ? Pack.Sub(theItemCount) : null;
        }

		public int AddItem(int theCount)
		{
            if (!IsValidPack) {
                return 0;
            }
            var pack = Pack;
            if (pack == null) {
                return 0;
            }
            return pack.Add(theCount);
		}

		public int RemoveItem(int theCount)
		{
			if (IsEmpty) {
				return 0;
			}
            Pack    pack = Pack;
			if (pack == null) {
				return 0;
			}
			return pack.Remove(theCount);
		}

        public int RemoveItems()
        {
            // The count is captured before SetPack clears the cell.
            var itemCount = (Pack != null) ? mPack.ItemCount : 0;
            SetPack((Pack)null);
            return itemCount;
        }

		private void OnPackChanged(Pack thePack)
		{
			if (mChangeEvent != null) {
				mChangeEvent(this);
			}
			if (mStorage != null) {
				mStorage.NotifyCellChange(this);
			}
            if (thePack != null) {
			    // After forwarding the change, the cell empties itself when the pack has no items,
			    // or when its durability reaches 0 and its type is not Permananet.
			    if (thePack.IsEmpty || (thePack.Durability == 0 && thePack.DurabilityType != DurabilityType.Permananet)) {
			        RemovePack();
			    }
            }
		}

        private void OnPackDestroy(Pack thePack)
        {
			// Ignores destroy events from packs the cell no longer resolves to.
			if (Object.ReferenceEquals(thePack, Pack)) {
				RemovePack();
			}
		}

		#endregion
	}
}
