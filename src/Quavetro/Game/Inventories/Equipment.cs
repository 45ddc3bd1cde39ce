/*
 * Keeps the equipment side of an inventory: nine slots whose contents live in a storage obtained
 * lazily from the parent Inventory, with Weapon and Ammunition objects resolved from GameBalance
 * and cached per slot. Slot accessors check the cache against the cell's current ItemId and look
 * the item up again when it has changed. The class tracks the selected slot and the last attack
 * slot, and can pull matching weapons, tools or ammunition from the parent into empty slots by
 * swapping packs. Storage events keep a per-slot durability snapshot and forward add, remove and
 * durability changes for the selected slot to subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Engine.Common;

using Quavetro.Game.Utils;
using Quavetro.Game.Session;
using Quavetro.Game.Storages;
using Quavetro.Game.Settings;
using Quavetro.Game.Packs;

namespace Quavetro.Game.Inventories
{
	public class Equipment
		: IEnumerable<Weapon>
		, IDisposable
		, IChild
	{
		public delegate void SlotEventHandler(Equipment theEquipment, Cell theCell, Weapon theWeapon);
		public delegate void DurabilityEventHandler(Equipment theEquipment, Cell theCell, int thePrevDurability);

		private Inventory mParent = null;
		private Storage mStorage = null;
		/// <summary>
		/// Cache of the resolved Weapon or Ammunition for each slot index, parallel to the storage
		/// cells; an entry may be stale and is checked against the cell's ItemId before use.
		/// </summary>
		private readonly object[] mSlots = new object[9];
		/// <summary>
		/// Last durability seen for each slot, so that a cell change can report the previous value;
		/// 0 means no pack.
		/// </summary>
		private readonly int[] mDurabilities = new int[9];
		/// <summary>
		/// 0xFFFF means no slot is selected.
		/// </summary>
		private ushort mWeaponSlotId = 0xFFFF;
		/// <summary>
		/// Remembers the last selected slot at or below RangedWeapon, so switching to a tool does
		/// not lose the attack choice.
		/// </summary>
		private ushort mAttackWeaponSlotId = 0xFFFF;
		private event SlotEventHandler mAddWeaponEvent = null;
		private event SlotEventHandler mRemoveWeaponEvent = null;
		private event DurabilityEventHandler mDurabilityChangeEvent = null;

		object IChild.Parent
		{
			get { return mParent; }
			// Any parent that is not an Inventory is stored as null.
			set { mParent = value as Inventory; }
		}
		public Storage Storage
		{
			// Reading this may fetch the storage from the parent and subscribe to it.
			get { return UpdateStorage(); }
			set { mStorage = value; }
		}
		public GameBalance GameBalance
		{
			get { return mParent != null ? mParent.GameBalance : null; }
		}
		public IGameSession GameSession
		{
			get { return mParent != null ? mParent.GameSession : null; }
		}
		public int Count
		{
			// Slot capacity (9), not the number of equipped weapons.
			get { return mSlots.Length; }
		}
		public ushort AttackWeaponSlotId
		{
			get { return mAttackWeaponSlotId; }
		}
		public ushort WeaponSlotId
		{
			get { return mWeaponSlotId; }
			set
			{
				// Slots at or past Ammunition are ignored, and so is 0xFFFF, so once a slot is set
				// only Expose puts the selection back to none.
				if (value >= (ushort)EquipmentSlot.Ammunition) { return; }

				if (mWeaponSlotId != value)
				{
					ushort lPrevWeaponSlotId = mWeaponSlotId;
					// The selection is cleared before the remove event, so handlers reading
					// WeaponSlotId during removal see no selection.
					mWeaponSlotId = 0xFFFF;

					Weapon lPrevWeapon = GetWeapon(lPrevWeaponSlotId);
					// Reading Storage can load mStorage lazily, which is why the null check goes
					// through the property before mStorage is used.
					if (mRemoveWeaponEvent != null && Storage != null) { mRemoveWeaponEvent(this, mStorage.GetCell(lPrevWeaponSlotId), lPrevWeapon); }

					mWeaponSlotId = value;
					Weapon lWeapon = GetWeapon(mWeaponSlotId);

					// Only weapon slots update the attack slot; selecting Cleaver or Pick leaves
					// it as it was.
					if (mWeaponSlotId <= (ushort)EquipmentSlot.RangedWeapon)
					{
						mAttackWeaponSlotId = mWeaponSlotId;
					}

					if (mAddWeaponEvent != null && Storage != null) { mAddWeaponEvent(this, mStorage.GetCell(mWeaponSlotId), lWeapon); }
				}
			}
		}
		public Weapon AttackWeapon
		{
			get { return GetWeapon(mAttackWeaponSlotId); }
		}
		public Weapon Weapon
		{
			get { return GetWeapon(mWeaponSlotId); }
		}
		public Pack WeaponPack
		{
			get { return GetPack(mWeaponSlotId); }
		}
		public Ammunition Ammunition
		{
			get { return GetAmmunition(EquipmentSlot.Ammunition); }
		}
		public bool IsTorchActive
		{
			get
			{
				Weapon lWeapon = GetWeapon(EquipmentSlot.MeleeWeapon);
				// True only when the melee slot holds the item with this specific id, that item
				// attacks in melee, and the melee slot is the selected one.
				return lWeapon != null && lWeapon.Id == "ID_600" && lWeapon.AttackType == AttackType.Melee && mWeaponSlotId == (ushort)EquipmentSlot.MeleeWeapon;
			}
		}
		public bool CanWeaponUseAmmunition
		{
			get
			{
				Weapon lWeapon = Weapon;
				if (lWeapon == null) { return false; }

				Ammunition lAmmunition = GetAmmunition(EquipmentSlot.Ammunition);
				if (lAmmunition == null) { return false; }

				// Valid pairs are arrows with a bow and cores with a gun; anything else, including
				// no weapon or no ammunition, is false.
				return lAmmunition.Type == AmmunitionType.Arrow && lWeapon.Type == WeaponType.Bow || lAmmunition.Type == AmmunitionType.Core && lWeapon.Type == WeaponType.Gun;
			}
		}

		public event SlotEventHandler AddWeaponEvent
		{
			add
			{
				// Removing before adding means the same handler subscribed twice is still called
				// once.
				mAddWeaponEvent -= value;
				mAddWeaponEvent += value;
			}
			remove
			{
				mAddWeaponEvent -= value;
			}
		}
		public event SlotEventHandler RemoveWeaponEvent
		{
			add
			{
				mRemoveWeaponEvent -= value;
				mRemoveWeaponEvent += value;
			}
			remove
			{
				mRemoveWeaponEvent -= value;
			}
		}
		public event DurabilityEventHandler DurabilityChangeEvent
		{
			add
			{
				mDurabilityChangeEvent -= value;
				mDurabilityChangeEvent += value;
			}
			remove
			{
				mDurabilityChangeEvent -= value;
			}
		}

		IEnumerator<Weapon> IEnumerable<Weapon>.GetEnumerator()
		{
			// Yields only the Weapon entries, skipping empty slots and cached Ammunition.
			return System.Linq.Enumerable.OfType<Weapon>(mSlots).GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			// Unlike the generic enumerator, this yields every raw slot, nulls and Ammunition
			// included.
			return mSlots.GetEnumerator();
		}

		public void Dispose()
		{
			// Unsubscribes from the storage so it no longer calls back into this object; the
			// durability snapshot is left as it is.
			if (mStorage != null)
			{
				mStorage.AddPackEvent -= OnStoragePackAdded;
				mStorage.RemovePackEvent -= OnStoragePackRemoved;
				mStorage.CellChangeEvent -= OnStorageCellChanged;
				mStorage = null;
			}

			for (int i = 0; i < mSlots.Length; ++i)
			{
				mSlots[i] = null;
			}

			mAddWeaponEvent = null;
			mRemoveWeaponEvent = null;
			mDurabilityChangeEvent = null;
		}
		/// <summary>
		/// Resets both selections to none without firing any remove or add event.
		/// </summary>
		public void Expose()
		{
			mWeaponSlotId = 0xFFFF;
			mAttackWeaponSlotId = 0xFFFF;
		}
		public void Initialize()
		{
			if (Storage != null)
			{
				// Limits each cell from MeleeWeapon to Pick to a single item.
				for (ushort i = (ushort)EquipmentSlot.MeleeWeapon; i <= (ushort)EquipmentSlot.Pick; ++i)
				{
					Cell lCell = mStorage[i];
					lCell.Capacity = 1;
				}
			}
		}

		public Weapon GetWeapon(ushort theSlotId)
		{
			// The cache is refreshed only on a mismatch: if slot 1 caches a weapon with id A but
			// the cell now holds B, B is looked up and stored; an unknown id or a missing
			// GameBalance caches null.
			if (theSlotId >= mSlots.Length) { return null; }
			if (Storage == null) { return null; }

			Cell lCell = mStorage.GetCell(theSlotId);
			if (lCell == null) { return null; }

			Weapon lWeapon = mSlots[theSlotId] as Weapon;
			if (lWeapon != null && lCell.ItemId == lWeapon.Id) { return lWeapon; }

			lWeapon = GameBalance != null ? GameBalance.Weapons.Get(lCell.ItemId) : null;
			mSlots[theSlotId] = lWeapon;

			return lWeapon;
		}
		public Weapon GetWeapon(EquipmentSlot theSlotId)
		{
			return GetWeapon((ushort)theSlotId);
		}
		public Ammunition GetAmmunition(ushort theSlotId)
		{
			if (theSlotId >= mSlots.Length) { return null; }
			if (Storage == null) { return null; }

			Cell lCell = mStorage.GetCell(theSlotId);
			if (lCell == null) { return null; }

			Ammunition lAmmunition = mSlots[theSlotId] as Ammunition;
			if (lAmmunition != null && lCell.ItemId == lAmmunition.Id) { return lAmmunition; }

			lAmmunition = GameBalance != null ? GameBalance.Ammunitions.Get(lCell.ItemId) : null;
			mSlots[theSlotId] = lAmmunition;

			return lAmmunition;
		}
		public Ammunition GetAmmunition(EquipmentSlot theSlotId)
		{
			return GetAmmunition((ushort)theSlotId);
		}
		/// <summary>
		/// Reads the cell directly, so it works for any slot whether or not GameBalance knows the
		/// item.
		/// </summary>
		public string GetSlotItemId(ushort theSlotId)
		{
			if (theSlotId >= mSlots.Length) { return null; }
			if (Storage == null) { return null; }

			Cell lCell = mStorage.GetCell(theSlotId);
			if (lCell == null) { return null; }

			return lCell.ItemId;
		}
		public string GetSlotItemId(EquipmentSlot theSlotId)
		{
			return GetSlotItemId((ushort)theSlotId);
		}

		public Storage UpdateStorage()
		{
			// Only the first fetch from the parent snapshots durabilities and subscribes, so
			// events are never attached twice; a storage given through the setter is returned as
			// it is, without either step.
			if (mStorage != null) { return mStorage; }

			// Needs the parent to be set at this point.
			mStorage = mParent.GetStorage(Inventory.StorageType.Equipment);
			if (mStorage != null)
			{
				for (int i = 0; i < mDurabilities.Length; ++i)
				{
					Cell lCell = mStorage.GetCell(i);
					mDurabilities[i] = lCell != null ? lCell.PackDurability : 0;
				}

				mStorage.AddPackEvent += OnStoragePackAdded;
				mStorage.RemovePackEvent += OnStoragePackRemoved;
				mStorage.CellChangeEvent += OnStorageCellChanged;
			}

			return mStorage;
		}
		public Pack GetPack(ushort theSlotId)
		{
			if (theSlotId >= mSlots.Length) { return null; }

			if (Storage == null) { return null; }
			Cell lCell = mStorage.GetCell(theSlotId);
			if (lCell == null) { return null; }

			return lCell.Pack;
		}

		public bool SelectWeapon()
		{
			// Picks the lowest-index slot that resolves to a weapon.
			for (ushort i = 0; i < mSlots.Length; ++i)
			{
				Weapon lWeapon = GetWeapon(i);
				if (lWeapon == null) { continue; }

				WeaponSlotId = i;
				return true;
			}

			return false;
		}
		public bool SelectAttackWeapon()
		{
			// Fills the remembered attack slot first, if it is empty and a matching weapon exists.
			ProvideWeapon();

			ushort lAttackWeaponSlotId = mAttackWeaponSlotId;
			if (mAttackWeaponSlotId == 0xFFFF)
			{
				int lWeaponSlotEndIndex = (int)EquipmentSlot.RangedWeapon + 1;
				// Keeps the last match rather than the first, so with both weapon slots filled the
				// later slot in the loop wins; if none match, the setter below rejects 0xFFFF.
				for (ushort i = (ushort)EquipmentSlot.MeleeWeapon; i < lWeaponSlotEndIndex; ++i)
				{
					Weapon lWeapon = GetWeapon(i);
					if (lWeapon == null) { continue; }

					lAttackWeaponSlotId = i;
				}
			}

			WeaponSlotId = lAttackWeaponSlotId;
			// The result is true in every case, including when nothing was selected.
			return true;
		}
		public bool SelectCleaverTool()
		{
			ProvideCleaverTool();

			Weapon lWeapon = GetWeapon(EquipmentSlot.Cleaver);
			if (lWeapon != null)
			{
				WeaponSlotId = (ushort)EquipmentSlot.Cleaver;
				return true;
			}

			return false;
		}
		public bool SelectPickTool()
		{
			ProvidePickTool();

			Weapon lWeapon = GetWeapon(EquipmentSlot.Pick);
			if (lWeapon != null)
			{
				WeaponSlotId = (ushort)EquipmentSlot.Pick;
				return true;
			}

			return false;
		}

		public bool CheckAmmunition()
		{
			// Uses Storage and the cell without null checks, so it needs a storage with an
			// ammunition cell.
			Cell lAmmunitionCell = Storage.GetCell((int)EquipmentSlot.Ammunition);
			return !lAmmunitionCell.IsEmpty && CanWeaponUseAmmunition;
		}
		public bool ProvideAmmunition()
		{
			if (CheckAmmunition()) { return true; }

			Cell lAmmunitionCell = Storage.GetCell((int)EquipmentSlot.Ammunition);
			if (lAmmunitionCell == null) { return false; }

			Weapon lWeapon = Weapon;
			// Takes from the parent the cell picked by MinCell among matching items, keyed on each
			// item's Index, and swaps it with the ammunition slot; the slot's former contents go
			// to that cell.
			if (Weapon != null)
			{
				if (Weapon.Type == WeaponType.Gun)
				{
					Cell lMinCell = mParent.MinCell<Ammunition, int>(
						(theItem, theAmmunition) => { return theAmmunition.Type == AmmunitionType.Core; }
						, (theItem, theAmmunition) => { return theItem.Index; });
					if (lMinCell == null) { return false; }

					lAmmunitionCell.SwapPacks(lMinCell);
					return true;
				}
				else if (lWeapon.Type == WeaponType.Bow)
				{
					Cell lMinCell = mParent.MinCell<Ammunition, int>(
						(theItem, theAmmunition) => { return theAmmunition.Type == AmmunitionType.Arrow; }
						, (theItem, theAmmunition) => { return theItem.Index; });
					if (lMinCell != null)
					{
						lAmmunitionCell.SwapPacks(lMinCell);
						return true;
					}
				}
			}

			return false;
		}
		public bool UseAmmunition()
		{
			if (ProvideAmmunition())
			{
				// ProvideAmmunition returning true means the slot now holds usable ammunition, so
				// the pack is taken as present.
				Pack lPack = GetPack((ushort)EquipmentSlot.Ammunition);
				lPack.Remove(1);
				return true;
			}

			return false;
		}
		public bool ProvideWeapon()
		{
			Storage lStorage = Storage;
			if (lStorage == null || mParent == null) { return false; }

			// Works on the remembered attack slot, not on the current selection.
			Cell lEquipmentCell = lStorage.GetCell(mAttackWeaponSlotId);
			if (lEquipmentCell == null) { return false; }
			if (!lEquipmentCell.IsEmpty) { return true; }

			if (mAttackWeaponSlotId == (ushort)EquipmentSlot.MeleeWeapon)
			{
				Cell lMinCell = mParent.MinCell<Weapon, int>(
					(theItem, theWeapon) => { return theWeapon.AttackType == AttackType.Melee && theWeapon.Type != WeaponType.Cleaver && theWeapon.Type != WeaponType.Pick; }
					, (theItem, theWeapon) => { return theItem.Index; });
				if (lMinCell != null)
				{
					lEquipmentCell.SwapPacks(lMinCell);
					return true;
				}
			}
			else if (mAttackWeaponSlotId == (ushort)EquipmentSlot.RangedWeapon)
			{
				Cell lMinCell = mParent.MinCell<Weapon, int>(
					(theItem, theWeapon) => { return theWeapon.AttackType == AttackType.Ranged; }
					, (theItem, theWeapon) => { return theItem.Index; });
				if (lMinCell != null)
				{
					lEquipmentCell.SwapPacks(lMinCell);
					return true;
				}
			}

			return false;
		}

		public bool ProvideCleaverTool()
		{
			Storage lStorage = Storage;
			if (lStorage == null || mParent == null) { return false; }

			Cell lEquipmentCell = lStorage.GetCell((int)EquipmentSlot.Cleaver);
			if (lEquipmentCell == null) { return false; }
			// An occupied slot counts as provided, whatever it holds.
			if (!lEquipmentCell.IsEmpty) { return true; }

			Cell lMinCell = mParent.MinCell<Weapon, int>(
				(theItem, theWeapon) => { return theWeapon.AttackType == AttackType.Melee && theWeapon.Type == WeaponType.Cleaver; }
				, (theItem, theWeapon) => { return theItem.Index; });
			if (lMinCell != null)
			{
				lEquipmentCell.SwapPacks(lMinCell);
				return true;
			}

			return false;
		}
		public bool ProvidePickTool()
		{
			Storage lStorage = Storage;
			if (lStorage == null || mParent == null) { return false; }

			Cell lEquipmentCell = lStorage.GetCell((int)EquipmentSlot.Pick);
			if (lEquipmentCell == null) { return false; }
			if (!lEquipmentCell.IsEmpty) { return true; }

			Cell lMinCell = mParent.MinCell<Weapon, int>(
				(theItem, theWeapon) => { return theWeapon.AttackType == AttackType.Melee && theWeapon.Type == WeaponType.Pick; }
				, (theItem, theWeapon) => { return theItem.Index; });
			if (lMinCell != null)
			{
				lEquipmentCell.SwapPacks(lMinCell);
				return true;
			}

			return false;
		}

		private void OnStoragePackAdded(Storage theStorage, Cell theCell, Pack thePack)
		{
			// Uses the cell Id as an index into the nine-entry array.
			mDurabilities[theCell.Id] = theCell.PackDurability;

			if (mAddWeaponEvent != null && mWeaponSlotId == theCell.Id) { mAddWeaponEvent(this, theCell, GetWeapon(theCell.Id)); }
		}
		private void OnStoragePackRemoved(Storage theStorage, Cell theCell, Pack thePack)
		{
			mDurabilities[theCell.Id] = 0;

			// Reports the cached weapon, because the cell no longer holds it and GetWeapon would
			// look up the new ItemId.
			if (mRemoveWeaponEvent != null && mWeaponSlotId == theCell.Id) { mRemoveWeaponEvent(this, theCell, mSlots[theCell.Id] as Weapon); }
		}
		private void OnStorageCellChanged(Storage theStorage, Cell theCell)
		{
			// Ammunition and later slots do not report durability changes.
			if (theCell == null || theCell.Id >= (int)EquipmentSlot.Ammunition) { return; }

			Pack lPack = theCell.Pack;
			int lPrevDurability = mDurabilities[theCell.Id];
			if (lPack != null)
			{
				if (lPack.Durability != lPrevDurability)
				{
					// The event fires before the snapshot update, so handlers get the old value
					// and can read the new one from the cell: a previous 40 and a pack now at 35
					// send 40, then store 35.
					if (mDurabilityChangeEvent != null) { mDurabilityChangeEvent(this, theCell, lPrevDurability); }
					mDurabilities[theCell.Id] = lPack.Durability;
				}
			}
			else
			{
				// An emptied cell resets the snapshot without firing an event.
				mDurabilities[theCell.Id] = 0;
			}
		}

		public bool CheckRestoreDurabilityWeapons(int percent)
		{
			Pack lWeaponPack = GetPack((ushort)EquipmentSlot.MeleeWeapon);
			if (lWeaponPack != null)
			{
				lWeaponPack.CheckRestoreDurability(percent);
			}
			Pack lRangedWeaponPack = GetPack((ushort)EquipmentSlot.RangedWeapon);
			if (lRangedWeaponPack != null)
			{
				lRangedWeaponPack.CheckRestoreDurability(percent);
			}

			// True when either weapon slot has a pack, whether or not CheckRestoreDurability
			// changed anything.
			return lWeaponPack != null || lRangedWeaponPack != null;
		}
		public bool CheckRestoreDurabilityTools(int percent)
		{
			Pack lCleaverToolPack = GetPack((ushort)EquipmentSlot.Cleaver);
			if (lCleaverToolPack != null)
			{
				lCleaverToolPack.CheckRestoreDurability(percent);
			}
			Pack lPickToolPack = GetPack((ushort)EquipmentSlot.Pick);
			if (lPickToolPack != null)
			{
				lPickToolPack.CheckRestoreDurability(percent);
			}

			// Same rule for the tool slots: true when the cleaver or pick slot has a pack.
			return lCleaverToolPack != null || lPickToolPack != null;
		}
	}
}
