/*
 * Tracks the eight armor slots of the parent inventory's Armors storage. It caches the Armor found
 * for each cell's item id and the last durability seen in each cell. The storage is fetched from
 * the parent on first access to Storage, which also records current durabilities and subscribes to
 * the storage's add, remove and cell-change events. Those handlers keep the durability cache
 * current, raise this class's armor and durability events, and re-check which armor set is
 * complete. Characteristics of worn pieces and of a complete set are added into a caller's map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quavetro.Game.Utils;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Storages;
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Engine.Common;
using UnityEngine;

namespace Quavetro.Game.Inventories
{
	public class Armors : IChild, IEnumerable<Armor>, IDisposable
	{
	    public delegate void ArmorEventHandler(Armors theArmors, Cell theCell, Armor theArmor);
        public delegate void ArmorSetEventHandler(Armors theArmors, ArmorSet theArmorSet);
        public delegate void DurabilityEventHandler(Armors theArmors, Cell theCell, int thePrevDurability);
		
		/// <summary>
		/// Slots are indexed 0 to 7, and the shield is the last one. Armor-set parts are counted
		/// only over slots 0 to 6.
		/// </summary>
		private const int ArmorSlotsCount = 8;
		private const int ArmorShieldSlot = 7;

		private Inventory mParent;
		private Storage mStorage;
		/// <summary>
		/// Per-slot cache kept parallel to the storage cells. An entry can be stale, so GetArmor
		/// compares it with the cell's item id before trusting it.
		/// </summary>
		private readonly Armor[] mArmors = new Armor[ArmorSlotsCount];
		/// <summary>
		/// Last durability seen per slot, where 0 means the slot is empty. It supplies the previous
		/// value passed to DurabilityChangeEvent.
		/// </summary>
		private readonly int[] mDurabilities = new int[ArmorSlotsCount];
		private ArmorSet mArmorSet;
		private ArmorEventHandler mAddArmorEvent;
		private ArmorEventHandler mRemoveArmorEvent;
		private ArmorSetEventHandler mAddArmorSetEvent;
		private ArmorSetEventHandler mRemoveArmorSetEvent;
		private DurabilityEventHandler mDurabilityChangeEvent;
		
		public Armors()
		{
		    Expose();
		}
		
		object IChild.Parent{
		    get { return mParent; }
            set { mParent = value as Inventory; }
        }
		
		public Storage Storage { 
		    get { return UpdateStorage(); } 
            set { mStorage = value; } 
        }
		
		public GameBalance GameBalance { 
		    get { return mParent != null ? mParent.GameBalance : null; } 
        }
		
		public Quavetro.Game.Session.IGameSession GameSession 
		{ 
		    get { return mParent != null ? mParent.GameSession : null; } 
        }
		
		public int Count {
			get { return mArmors.Length; }
		}
		
		public ArmorSet ArmorSet { 
		    get { return mArmorSet; } 
        }
		
		/// <summary>
		/// Evaluates to 7, the number of non-shield slots, so a set counts as active only when
		/// every one of slots 0 to 6 holds a part of it.
		/// </summary>
		public int ArmorSetPartMax { 
		    get { return mArmors.Length - 1; } 
        }
		
		public bool IsShield {
		    get { return GetArmor(ArmorSlot.Shield) != null; }
		}
		
		public event ArmorEventHandler AddArmorEvent { 
		    // Removing the handler before adding it means subscribing the same handler twice still
		    // leaves one copy, so it is called once per event.
		    add{ mAddArmorEvent -= value; mAddArmorEvent += value; } 
            remove{ mAddArmorEvent -= value; } 
        }
		
		public event ArmorEventHandler RemoveArmorEvent { 
		    add{ mRemoveArmorEvent -= value; mRemoveArmorEvent += value; } 
		    remove{ mRemoveArmorEvent -= value; } 
		}
		
		public event ArmorSetEventHandler AddArmorSetEvent { 
		    add{ mAddArmorSetEvent -= value; mAddArmorSetEvent += value; } 
            remove{ mAddArmorSetEvent -= value; } 
        }
		
		public event ArmorSetEventHandler RemoveArmorSetEvent { 
		    add{ mRemoveArmorSetEvent -= value; mRemoveArmorSetEvent += value; } 
            remove{ mRemoveArmorSetEvent -= value; } 
        }
		
		public event DurabilityEventHandler DurabilityChangeEvent { 
		    add{ mDurabilityChangeEvent -= value; mDurabilityChangeEvent += value; } 
            remove{ mDurabilityChangeEvent -= value; } 
        }
		
		/// <summary>
		/// Yields the raw cache, which may hold null or outdated entries for slots GetArmor has not
		/// refreshed.
		/// </summary>
		IEnumerator<Armor> IEnumerable<Armor>.GetEnumerator()
		{
			return ((IEnumerable<Armor>)mArmors).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mArmors.GetEnumerator();
		}
		
		/// <summary>
		/// After Dispose, reading Storage again would fetch the storage from the parent and
		/// subscribe its handlers again.
		/// </summary>
		public void Dispose()
		{
			int aLen = mArmors.Length;
			for(int i = 0; i < aLen; ++i)
				mArmors[i] = null;
			
			if(mStorage != null)
			{
			    mStorage.AddPackEvent -= OnStoragePackAdded;
                mStorage.RemovePackEvent -= OnStoragePackRemoved;
                mStorage.CellChangeEvent -= OnStorageCellChanged;
				mStorage = null;
			}
			
			mArmorSet = null;
			mAddArmorEvent = null; 
            mRemoveArmorEvent = null;
            mAddArmorSetEvent = null;
            mRemoveArmorSetEvent = null;
		    mDurabilityChangeEvent = null;
		}
		
		public void Expose()
		{
		}

		public void Initialize()
		{
		    // Reading Storage here triggers the lazy fetch. The loop then limits all eight cells,
		    // shield included, to one item each.
		    if(Storage != null)
            {
                for(int i = 0;
                    i <= ArmorShieldSlot; ++i)
                        mStorage[i].Capacity = 1;
            }
		}
		
		/// <summary>
		/// Ids at or above 8 return null. Otherwise it reuses the cached armor if the cell still
		/// holds that item id. If not, it looks the id up in the GameBalance armor table and
		/// overwrites the cache entry, storing null when there is no balance.
		/// </summary>
		public Armor GetArmor(int theSlotId)
		{
			if(theSlotId >= mArmors.Length)
				return null;
			
			if(Storage == null)
				return null;
			
			Cell aCell = mStorage.GetCell(theSlotId);
			if(aCell == null)
				return null;
			
			Armor anArmor = mArmors[theSlotId];
			if(anArmor != null && aCell.ItemId == anArmor.Id)
			    return anArmor;
			
			GameBalance aBalance = GameBalance;
			anArmor = aBalance != null ? aBalance.Armors.Get(aCell.ItemId) : null;
			mArmors[theSlotId] = anArmor;
			
			return anArmor;
		}
		
		public Armor GetArmor(ArmorSlot theSlotId)
		{
			return GetArmor((int)theSlotId);
		}
		
		public Pack GetPack(ArmorSlot theSlotId)
		{
			return GetPack((int)theSlotId);
		}
		
		public Pack GetPack(int theSlotId)
		{
			if(Storage == null)
				return null;
			
			Cell aCell = mStorage[theSlotId];
			return aCell != null ? aCell.Pack : null;
		}
		
		/// <summary>
		/// Returns at once once a storage is set, so the event handlers below are subscribed only
		/// one time. Before that, a parent must be present because it is dereferenced without a
		/// check.
		/// </summary>
		public Storage UpdateStorage()
		{
		    if(mStorage != null)
                return mStorage;

            mStorage = mParent.GetStorage(Inventory.StorageType.Armors);
            if(mStorage != null)
            {
                int aLen = mDurabilities.Length;
                for(int i = 0; i < aLen; ++i)
                {
                    Cell aCell = mStorage.GetCell(i);
                    mDurabilities[i] = aCell != null ? aCell.PackDurability : 0;
                }

	            mStorage.AddPackEvent += OnStoragePackAdded;
                mStorage.RemovePackEvent += OnStoragePackRemoved;
	            mStorage.CellChangeEvent += OnStorageCellChanged;
            }
            
            return mStorage;
		}

		public int GetArmorSetPartCount(ArmorSet theArmorSet)
		{
		    if(theArmorSet == null)
		        return 0;
		    
			int aPartCount = 0;
			// Starts at index 6, which skips the shield slot. A part counts only if its ArmorSet
			// is the very same instance. GetArmor refreshes each cache entry it visits.
			for(int i = mArmors.Length - 2; i >= 0; --i)
			{
			    Armor anArmor = GetArmor(i);
			    if(anArmor == null || anArmor.ArmorSet == null)
			        continue;
			    
			    if(object.ReferenceEquals(theArmorSet, anArmor.ArmorSet) == false)
			        continue;
			    
			    aPartCount += 1;
			}
			
			return aPartCount;
		}
		
		public ArmorSet UpdateArmorSet()
		{
		    // The candidate set comes from slot 0's cached entry, not from a fresh lookup. For
		    // example, if slots 0 to 6 all reference set S, the count is 7 and S becomes active;
		    // with only 6 of them, no set is active.
		    Armor anArmor = mArmors[0];
		    ArmorSet anArmorSet = anArmor != null ? anArmor.ArmorSet : null;
			int aPartCount = GetArmorSetPartCount(anArmorSet);
			if(aPartCount < ArmorSetPartMax)
				anArmorSet = null;

			// On a change, listeners first get a remove event for the old set and then an add
			// event for the new one. Either event is skipped when its set is null.
			if(mArmorSet != anArmorSet)
			{
				if(mArmorSet != null && mRemoveArmorSetEvent != null)
			        mRemoveArmorSetEvent.Invoke(this, mArmorSet);
				
				mArmorSet = anArmorSet;
				if(mArmorSet != null && mAddArmorSetEvent != null)
		            mAddArmorSetEvent.Invoke(this, mArmorSet);
			}
			
			return mArmorSet;
		}

		/// <summary>
		/// Applies the restore to every occupied slot except the shield. Returns true if at least
		/// one such slot held a pack.
		/// </summary>
		public bool CheckRestoreDurability(int percent)
		{
		    bool hasArmor = false;
            for(int aSlot = 0; aSlot < ArmorSlotsCount; ++aSlot)
            {
                if(aSlot == ArmorShieldSlot)
                    continue;
                
                Pack pack = GetPack(aSlot);
                if(pack != null)
                {
                    hasArmor = true;
                    pack.CheckRestoreDurability(percent);
                }
            }
		    
            return hasArmor;
		}
		
		public bool CheckRestoreShieldDurability(int percent)
		{
		    Pack pack = GetPack(ArmorShieldSlot);
		    if(pack != null)
            {
                pack.CheckRestoreDurability(percent);
                return true;
            }
            
            return false;
		}
		
		/// <summary>
		/// Adds the characteristics of all eight slots, shield included. It then re-evaluates the
		/// set, which can raise set events as a side effect.
		/// </summary>
		public void AddCharacteristicTo(CharacteristicMap theCharacteristics)
		{
			int aArmorLen = Count;
			for(int i = 0; i < aArmorLen; ++i)
			{
				Armor anArmor = GetArmor(i);
				if(anArmor == null) 
					continue;
				
				theCharacteristics.Add(anArmor.Charactersitics);
			}
			
			ArmorSet anArmorSet = UpdateArmorSet();
			if(anArmorSet != null)
				theCharacteristics.Add(anArmorSet.Charactersitics);
		}
		
		/// <summary>
		/// An occupied shield cell counts as success with no change. Otherwise the parent is
		/// searched for a Shield-type armor item with the lowest index, and its pack is swapped
		/// into the shield cell.
		/// </summary>
		public bool ProvideShield()
		{
			Cell aShieldCell = this.Storage.GetCell(ArmorShieldSlot);
			if(aShieldCell == null)
				return false;
			
		    if(aShieldCell.IsEmpty == false)
                return true;

            Cell aCell = mParent.MinCell<Armor, int>((theItem, theArmor) =>
                theArmor.Type == ArmorType.Shield,
                (theItem, theArmor) => theItem.Index);
		    
		    if(aCell != null)
            {
                aShieldCell.SwapPacks(aCell);
                return true;
            }
		    
			return false;
		}
		
        private void OnStoragePackAdded(Storage theStorage, Cell theCell, Pack thePack)
        {
            // The durability is recorded before listeners run. GetArmor then refreshes the cache
            // for the newly added item.
            mDurabilities[theCell.Id] = theCell.PackDurability;
            
            if(mAddArmorEvent != null)
                mAddArmorEvent.Invoke(this, theCell, GetArmor(theCell.Id));
            
            UpdateArmorSet();
        }
		
        private void OnStoragePackRemoved(Storage theStorage, Cell theCell, Pack thePack)
        {
            mDurabilities[theCell.Id] = 0;
            
            // Passes the cached entry instead of calling GetArmor, so listeners receive the armor
            // last cached for the cell rather than a fresh lookup of the emptied cell.
            if(mRemoveArmorEvent != null)
                mRemoveArmorEvent.Invoke(this, theCell, mArmors[theCell.Id]);
            
            UpdateArmorSet();
        }

        private void OnStorageCellChanged(Storage theStorage, Cell theCell)
        {
            if(theCell == null)
                return;
            
            Pack aPack = theCell.Pack;
            // The event fires before the cache is updated, so a handler sees the old value in its
            // argument and the new value on the pack. Emptying a cell resets the cache to 0
            // without raising an event.
            int aPrevDurability = mDurabilities[theCell.Id];
            if(aPack != null)
            {
                if(aPack.Durability != aPrevDurability)
                {
                    if(mDurabilityChangeEvent != null)
                        mDurabilityChangeEvent.Invoke(this, theCell, aPrevDurability);
                    
                    mDurabilities[theCell.Id] = aPack.Durability;
                }
            }
            else mDurabilities[theCell.Id] = 0;
        }
	}
}
