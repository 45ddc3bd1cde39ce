/*
 * Represents one inventory as a fixed list of storage ids, one per StorageType, plus the Armors
 * and Equipment children, and routes item operations to the Storage objects those ids resolve to
 * through the game session. The owning InventoryManager supplies the session and GameBalance;
 * without a parent, storage lookups return null and most operations return zero, false or null.
 * Bag placement sends each item type to one bag through GetBagStorageForItem, counting and removal
 * walk the slots from Equipment to ResourceBag, and UpdateShop refills the shop from GameBalance.
 * ReadData and WriteData add the inventory id, the id list and the weapon slot to the base block
 * data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Quavetro.Game.Items;
using Quavetro.Game.Packs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage;
using UnityEngine;

namespace Quavetro.Game.Inventories
{
	public class Inventory : DataBlock, IChild, IOwnerId<ushort>, IDisposable, IEnumerable<ushort>
	{
		/// <summary>
		/// Enum values double as indexes into mStorageIds, StorageSizes and StorageColumns, so the
		/// order here must match those tables; Count is the number of slots (10) and Undefined (-1)
		/// marks items that have no bag.
		/// </summary>
		public enum StorageType
		{
			Undefined = -1,
			Shop,
			Pawnshop,
			Temporary,
			Armors,
			Equipment,
			WeaponBag,
			ArmorBag,
			FoodBag,
			ConsumableBag,
			ResourceBag,
			Count,
		};

		public delegate void EventHandler(Inventory theInventory);

		/// <summary>
		/// Equals ushort.MaxValue; used both for an unassigned inventory id and for a slot that has
		/// no storage.
		/// </summary>
		public const ushort InvalidId = 65535;
		public const int ShopfrontRangeCount = 5;

		/// <summary>
		/// Slot capacities indexed by (int)StorageType and applied by
		/// InventoryManager.CreateInventory; the Armors size of 8 matches the eight cells that
		/// GetArmorSlotId can return.
		/// </summary>
		public static readonly int[] StorageSizes = new[]
		{
			64,   // StorageType_Shop
			21,   // StorageType_Pawnshop
			 1,   // StorageType_Temporary
			 8,   // StorageType_Armors
			 9,   // StorageType_Equipment
			40,   // StorageType_WeaponBag
			40,   // StorageType_ArmorBag
			40,   // StorageType_FoodBag
			40,   // StorageType_ConsumableBag
			40,   // StorageType_ResourceBag
		};

		/// <summary>
		/// Column counts per slot, indexed the same way as StorageSizes.
		/// </summary>
		public static readonly int[] StorageColumns = new[]
		{
			3,   // StorageType_Shop
			3,   // StorageType_Pawnshop
			1,   // StorageType_Temporary
			1,   // StorageType_Armors
			1,   // StorageType_Equipment
			8,   // StorageType_WeaponBag
			8,   // StorageType_ArmorBag
			8,   // StorageType_FoodBag
			8,   // StorageType_ConsumableBag
			8,   // StorageType_ResourceBag
		};

		private              InventoryManager          mInventoryManager;
		private              EventHandler              mBagsFullEvent;
		/// <summary>
		/// Stays InvalidId until it is set through IOwnerId before the inventory is added to a
		/// manager.
		/// </summary>
		private              ushort                    mId = InvalidId;
		private readonly     List<ushort>              mStorageIds = new List<ushort>();
		private readonly     Armors                    mArmors = new Armors();
		private readonly     Equipment                 mEquipment = new Equipment();
		/// <summary>
		/// Weapon slot read by ReadData; it is handed to mEquipment only when a manager becomes the
		/// parent, while WriteData writes the live value from mEquipment.
		/// </summary>
		private              ushort                    mWeaponSlotId = InvalidId;

		/// <summary>
		/// Fills the id list with one InvalidId per slot, so indexed access works before any
		/// storages are created.
		/// </summary>
		public Inventory()
		{
			Expose();
		}

		object IChild.Parent
		{
			get => mInventoryManager;
			// Attaching copies the stored weapon slot into Equipment; detaching (null or any
			// object that is not an InventoryManager) resets the id to InvalidId, so the inventory
			// can be given a new id.
			set
			{
				mInventoryManager = value as InventoryManager;

				if (mInventoryManager == null)
				{
					mId = InvalidId;
					return;
				}

				mEquipment.WeaponSlotId = mWeaponSlotId;
			}
		}

		ushort IOwnerId<ushort>.Id
		{
			get => mId;
			// Ignored while a manager is attached, so the id that keys the manager's dictionary
			// cannot change underneath it.
			set
			{
				if (mInventoryManager != null)
					return;

				mId = value;
			}
		}


		public InventoryManager InventoryManager => mInventoryManager;

		/// <summary>
		/// Out-of-range reads give InvalidId and out-of-range writes are ignored, as in
		/// GetStorageId and SetStorageId.
		/// </summary>
		public ushort this[int theIndex]
		{
			get => GetStorageId(theIndex);
			set => SetStorageId(theIndex, value);
		}

		public ushort Id => mId;
		public bool IsValid => mId != InvalidId;
		public int Count  => mStorageIds.Count;

		public Armors Armors => mArmors;
		public Equipment Equipment => mEquipment;

		public IGameSession GameSession => mInventoryManager?.GameSession;
		public GameBalance GameBalance => mInventoryManager?.GameBalance;
		public PackManager Packs => GameSession?.Packs;

		/// <summary>
		/// Removing before adding keeps a handler from being registered twice when it subscribes
		/// more than once.
		/// </summary>
		public event EventHandler BagsFullEvent
		{
			add
			{
				mBagsFullEvent -= value;
				mBagsFullEvent += value;
			}
			remove => mBagsFullEvent -= value;
		}

		public IEnumerator<ushort> GetEnumerator()
		{
			return mStorageIds.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mStorageIds.GetEnumerator();
		}

		/// <summary>
		/// Pads the list with InvalidId up to the saved count, so it holds at least that many
		/// entries before TryRead fills it from the reader; a list that is already longer is not
		/// shrunk.
		/// </summary>
		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);

			mId = reader.ReadUShort();

			var storageCount = reader.ReadInt();
			for (var i = mStorageIds.Count; i < storageCount; i++)
			{
				mStorageIds.Add(InvalidId);
			}

			reader.TryRead(mStorageIds);

			// Held here until the parent is set; see IChild.Parent.
			mWeaponSlotId = reader.ReadUShort();

		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			writer.Write(mId);

			var storageCount = mStorageIds.Count;
			writer.Write(storageCount);
			writer.WriteArray(mStorageIds);

			// Writes the live equipment slot rather than mWeaponSlotId, so changes made after
			// loading are saved.
			writer.Write(mEquipment.WeaponSlotId);
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);
		}

		public override void Load(StreamReader theReader)
		{
			// Reset disposes the children and rebuilds the default ten empty slots before the
			// saved data is read over them.
			Reset();
			base.Load(theReader);
		}

		/// <summary>
		/// Adds ten InvalidId entries, one per StorageType from Shop to ResourceBag, and attaches
		/// Armors and Equipment to this inventory. It appends rather than replaces, so a second
		/// call needs Dispose first, which clears the list.
		/// </summary>
		public void Expose()
		{
			for (var i = StorageType.Shop; i < StorageType.Count; i++)
			{
				mStorageIds.Add(InvalidId);
			}
			mArmors.Expose();
			((IChild)mArmors).Parent = this;
			mEquipment.Expose();
			((IChild)mEquipment).Parent = this;
			mWeaponSlotId = InvalidId;
		}

		/// <summary>
		/// Leaves mId and the manager link unchanged; only the slot list and the children are torn
		/// down.
		/// </summary>
		public void Dispose()
		{
			Clear();
			mArmors.Dispose();
			((IChild)mArmors).Parent = null;
			mEquipment.Dispose();
			((IChild)mEquipment).Parent = null;
		}

		public void Reset()
		{
			Dispose();
			Expose();
		}

		public void Clear()
		{
			mStorageIds.Clear();
		}

		public ushort GetStorageId(StorageType theType)
		{
			return GetStorageId((int)theType);
		}

		public ushort GetStorageId(int theIndex)
		{
			if (theIndex < 0 || theIndex >= mStorageIds.Count)
				return InvalidId;

			return mStorageIds[theIndex];
		}

		public bool SetStorageId(StorageType theType, ushort theId)
		{
			return SetStorageId((int)theType, theId);
		}

		public bool SetStorageId(int theIndex, ushort theId)
		{
			if (theIndex < 0 || theIndex >= mStorageIds.Count)
				return false;

			mStorageIds[theIndex] = theId;
			return true;
		}

		/// <summary>
		/// Returns null when there is no session; an unassigned slot passes InvalidId on to the
		/// session's storage lookup.
		/// </summary>
		public Storage GetStorage(StorageType theStorageType)
		{
			var gameSession = GameSession;
			if (gameSession == null)
				return null;

			var storageId = GetStorageId(theStorageType);
			return gameSession.Storages.GetStorage(storageId);
		}

		/// <summary>
		/// Maps each armor type to its cell in the Armors storage (0 to 7); any other type gives
		/// int.MaxValue.
		/// </summary>
		public int GetArmorSlotId(ArmorType theArmorType)
		{
			switch (theArmorType)
			{
				case ArmorType.Hemlet:
					return 0;
				case ArmorType.Scapular:
					return 1;
				case ArmorType.Breasplate:
					return 2;
				case ArmorType.Belt:
					return 3;
				case ArmorType.Bracers:
					return 4;
				case ArmorType.Cuisse:
					return 5;
				case ArmorType.Leggings:
					return 6;
				case ArmorType.Shield:
					return 7;
			}
			return int.MaxValue;
		}

		/// <summary>
		/// Several weapon types share one cell: Sword, Axe and Mace use cell 0, Bow and Gun use
		/// cell 1; any other type gives int.MaxValue.
		/// </summary>
		public int GetEquipmentSlotId(WeaponType theWeaponType)
		{
			switch (theWeaponType)
			{
				case WeaponType.Sword:
				case WeaponType.Axe:
				case WeaponType.Mace:
					return 0;

				case WeaponType.Bow:
				case WeaponType.Gun:
					return 1;

				case WeaponType.Cleaver:
					return 2;

				case WeaponType.Pick:
					return 3;
			}

			return int.MaxValue;
		}

		/// <summary>
		/// Puts each armor piece or weapon in the set into its slot cell when that cell is empty,
		/// one item per pack. Everything else, including items whose slot is taken, goes to the
		/// bags with the full pack count. Entries with no GameBalance item are skipped. Returns
		/// false only when GameBalance is missing.
		/// </summary>
		public bool EquipOrAddToBags(ItemSet theItemSet)
		{
			var gameBalance = GameBalance;
			if (gameBalance == null)
				return false;

			var armorStorage = GetStorage(StorageType.Armors);
			var equipmentStorage = GetStorage(StorageType.Equipment);

			for (var index = 0; index < theItemSet.Count; index++)
			{
				var itemPack = theItemSet.GetByIndex(index);

				var item = gameBalance.Items.Get(itemPack.ItemId);
				if (item == null)
					continue;

				switch (item.Type)
				{
					case ItemType.Armor:
					{
						var armor = gameBalance.Armors.Get(itemPack.ItemId);
						if (armor != null)
						{
							var slotId = GetArmorSlotId(armor.Type);
							var cell = armorStorage[slotId];
							if (cell != null && cell.IsEmpty)
							{
								cell.CreatePack(itemPack.ItemId, 1);
								// Once the item is equipped, this skips the bag fallback for the
								// entry.
								continue;
							}
						}
					}
						break;

					case ItemType.Weapon:
					{
						var weapon = gameBalance.Weapons.Get(itemPack.ItemId);
						if (weapon != null)
						{
							var slotId = GetEquipmentSlotId(weapon.Type);
							var cell = equipmentStorage[slotId];
							if (cell != null && cell.IsEmpty)
							{
								cell.CreatePack(itemPack.ItemId, 1);
								continue;
							}
						}
					}
						break;
				}

				// Reached for types that cannot be equipped and for armor or weapons whose slot is
				// taken; anything that does not fit raises BagsFullEvent.
				AddItemToBags(itemPack.ItemId, itemPack.ItemCount);
			}

			// Selects equipment cell 0 as the active weapon slot after every call.
			mEquipment.WeaponSlotId = 0;

			return true;
		}

		/// <summary>
		/// Sums counts over the slots from Equipment to ResourceBag; Shop, Pawnshop, Temporary and
		/// Armors are not counted.
		/// </summary>
		public int GetItemCount(string theItemId)
		{
			var itemCount = 0;
			for (var storageType = StorageType.Equipment; storageType < StorageType.Count; storageType++)
			{
				var storage = GetStorage(storageType);
				if (storage == null)
					continue;

				itemCount += storage.GetItemCount(theItemId);
			}
			return itemCount;

		}

		/// <summary>
		/// Removes from the same slots as GetItemCount, in enum order, until the request is met.
		/// For example, asking for 5 when Equipment gives up 2 and WeaponBag 3 stops after
		/// WeaponBag and returns 5. A shortfall shows as a return value below theCount.
		/// </summary>
		public int RemoveItem(string theItemId, int theCount)
		{
			var removed = 0;
			for (var storageType = StorageType.Equipment; storageType < StorageType.Count; storageType++)
			{
				var storage = GetStorage(storageType);
				if (storage == null)
					continue;

				var havetoRemove = storage.RemoveItem(theItemId, theCount);
				removed += havetoRemove;
				theCount -= havetoRemove;
				if (theCount <= 0)
					break;
			}

			return removed;
		}

		/// <summary>
		/// Checks only the one bag chosen for the item's type; returns 0 for an unknown item or a
		/// missing bag.
		/// </summary>
		public int CanAddItemToBags(string theItemId, int theItemCount = 1)
		{
			var gameBalance = GameBalance;
			var item = gameBalance != null ? gameBalance.Items.Get(theItemId) : null;
			if (item == null)
				return 0;

			var storage = GetStorage(GetBagStorageForItem(item.Type));
			return storage != null ? storage.CanAddItem(theItemId, theItemCount) : 0;
		}

		/// <summary>
		/// Wraps the id and count in a temporary pack; AddRef and ReleaseRef hold a reference to it
		/// while AddPackToBags runs.
		/// </summary>
		public int AddItemToBags(string theItemId, int theItemCount)
		{
			var gameSession = GameSession;
			if (gameSession == null)
				return 0;

			var pack = gameSession.Packs.Create(theItemId, theItemCount,"NULL");
			pack.AddRef();
			var result = AddPackToBags(pack);
			pack.ReleaseRef();
			return result;
		}

		/// <summary>
		/// Returns how many items went into the item's bag. AppendPack runs first, and PutPack runs
		/// only for what remains; if items are still left over, BagsFullEvent fires. For example, a
		/// pack of 10 with 4 appended and 3 put returns 7 and raises the event.
		/// </summary>
		public int AddPackToBags(Pack thePack)
		{
			if (thePack == null)
				return 0;

			var itemType = thePack.Type;
			var storageType = GetBagStorageForItem(itemType);
			if (storageType == StorageType.Undefined)
				return 0;

			var addedCount = 0;

			var itemCount = thePack.ItemCount;
			var storage = GetStorage(storageType);
			if (storage == null)
				return addedCount;

			var appendedCount = storage.AppendPack(thePack);
			addedCount += appendedCount;
			itemCount -= appendedCount;
			if (itemCount <= 0)
				return addedCount;

			var puttedCount = storage.PutPack(thePack);
			addedCount += puttedCount;
			itemCount -= puttedCount;

			if (mBagsFullEvent != null && itemCount > 0)
				mBagsFullEvent(this);

			return addedCount;
		}

		public int AddItem(StorageType theStorageType, Pack thePack)
		{
			var storage = GetStorage(theStorageType);
			if (storage == null)
				return 0;

			return storage.AddPack(thePack);
		}

		/// <summary>
		/// True only when the storage reports that the whole pack count fits.
		/// </summary>
		public bool CanAddItem(StorageType theStorageType, Pack thePack)
		{
			var storage = GetStorage(theStorageType);
			if (storage == null)
				return false;

			var putted = storage.CanAddItem(thePack.ItemId, thePack.ItemCount);
			return putted == thePack.ItemCount;
		}

		/// <summary>
		/// Removes every ingredient even after one falls short and does not restore earlier
		/// removals; the result is false if any ingredient was not fully removed.
		/// </summary>
		public bool RemoveItemByRecipe(ItemRecipe theRecipe)
		{
			if (theRecipe == null)
				return false;

			var result = true;
			foreach (var ingredient in theRecipe)
			{
				var removed = RemoveItem(ingredient.ItemId, ingredient.ItemCount);
				if (removed != ingredient.ItemCount)
					result = false;
			}

			return result;
		}

		/// <summary>
		/// Returns the first match found by scanning the bags in order from WeaponBag to
		/// ResourceBag, or null if none matches.
		/// </summary>
		public Cell Find<TItem>(Predicate<TItem> thePredicate)
			where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new()
		{
			var gameBalance = GameBalance;
			if (gameBalance == null)
				return null;

			for (var storageIndex = StorageType.WeaponBag; storageIndex <= StorageType.ResourceBag; storageIndex++)
			{
				var storage = GetStorage(storageIndex);
				if (storage == null)
					continue;
				var bagCell = storage.Find<TItem>(thePredicate);
				if (bagCell != null)
					return bagCell;
			}

			return null;
		}

		/// <summary>
		/// Picks the highest value across the five bags, taking each bag's own best cell and
		/// running theSelector on it again. The maxCell == null test accepts the first candidate
		/// whatever default(TResult) is, so values below the default can still win; on ties the
		/// earlier bag is kept.
		/// </summary>
		public Cell MaxCell<TItem, TResult>(Func<Item, TItem, bool> theFilter, Func<Item, TItem, TResult> theSelector)
			where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new()
			where TResult : IComparable
		{
			var gameBalance = GameBalance;
			if (gameBalance == null)
				return null;

			var maxValue = default(TResult);
			Cell maxCell = null;

			for (var storageIndex = StorageType.WeaponBag; storageIndex <= StorageType.ResourceBag; storageIndex++)
			{
				var storage = GetStorage(storageIndex);
				if (storage == null)
					continue;


				var bagCell = storage.MaxCell(theFilter, theSelector);
				if (bagCell == null || bagCell.IsEmpty)
					continue;

				var item = gameBalance.Get<string, TItem>(bagCell.ItemId);
				if (item == null)
					continue;

				var value = theSelector(bagCell.Item, item);
				if (value.CompareTo(maxValue) > 0 || maxCell == null)
				{
					maxValue = value;
					maxCell = bagCell;
				}
			}
			return maxCell;
		}

		/// <summary>
		/// Mirror of MaxCell that keeps the lowest value; the first non-empty candidate is always
		/// accepted.
		/// </summary>
		public Cell MinCell<TItem, TResult>(Func<Item, TItem, bool> theFilter, Func<Item, TItem, TResult> theSelector)
			where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new()
			where TResult : IComparable
		{
			var gameBalance = GameBalance;
			if (gameBalance == null)
				return null;

			var minValue = default(TResult);
			Cell minCell = null;

			for (var storageIndex = StorageType.WeaponBag; storageIndex <= StorageType.ResourceBag; storageIndex++)
			{
				var storage = GetStorage(storageIndex);
				if (storage == null)
					continue;
				var bagCell = storage.MinCell(theFilter, theSelector);
				if (bagCell == null || bagCell.IsEmpty)
					continue;
				var item = gameBalance.Get<string, TItem>(bagCell.ItemId);
				if (item == null)
					continue;
				var value = theSelector(bagCell.Item, item);
				if (value.CompareTo(minValue) < 0 || minCell == null)
				{
					minValue = value;
					minCell = bagCell;
				}
			}
			return minCell;
		}

		public bool CanSellItem(Item theItem)
		{
			return ShopFilter(theItem.Type);
		}

		public int AddShopPack(Pack thePack)
		{
			if (thePack == null || thePack.IsEmpty || thePack.Item == null)
				return 0;

			var shopStorage = GetStorage(StorageType.Shop);
			if (shopStorage == null)
				return 0;

			return shopStorage.AddPack(thePack);
		}

		/// <summary>
		/// Clears the shop, then, for each listed type, gathers the shop items of that type whose
		/// TraderLevel does not exceed the session's difficulty level. It trims them at random to
		/// the type's cap, fills shop cells in sequence, and finally sorts with CompareShopPack.
		/// The caps total 55 (10 plus nine types at 5), within the shop's 64 cells.
		/// </summary>
		public bool UpdateShop()
		{
			var shopStorage = GetStorage(StorageType.Shop);
			if (shopStorage == null)
			{
				UnityEngine.Debug.Log("Shop storage not found!");
				return false;
			}

			// Runs before the GameBalance check, so the shop is left empty if that check fails.
			shopStorage.RemoveAllItems();
			var cellIndex = 0;

			var gameBalance = GameBalance;
			if (gameBalance == null)
			{
				Debug.Log("GameBalance not found!");
				return false;
			}

			// Paired by index with maxTypeCount; both arrays must keep the same length and order.
			var itemTypes = new[]
			{
				ItemType.Resource,
				ItemType.Armor,
				ItemType.Ammunition,
				ItemType.Weapon,
				ItemType.Potion,
				ItemType.Trap,
				ItemType.Eat,
				ItemType.Food,
                ItemType.Lamp,
                ItemType.Scroll,
            };

			var maxTypeCount = new[]
			{
				10, // resource
				5, // armor
				5, // ammo
				5, // weapon
				5, // potion
                5, // trap
                5, // eat
                5, // food
                5, // lamp
                5, // scroll
            };

			var session = GameSession;
			var trader = session.GameTimer.DifficultyLevel;
			for (var typeIndex = 0; typeIndex < itemTypes.Length; typeIndex++)
			{
				var items = new List<Item>();
				foreach (var item in gameBalance.Items)
				{
					if (!item.IsShop)
						continue;
					if (item.Type != itemTypes[typeIndex])
						continue;
					if (item.TraderLevel > trader)
						continue;
					items.Add(item);
				}

				// Drops random entries: with 14 eligible resources and a cap of 10, four random
				// entries are removed.
				while (items.Count > maxTypeCount[typeIndex])
				{
					var index = UnityEngine.Random.Range(0, items.Count);
					items.RemoveAt(index);
				}

				for (var i = 0; i < items.Count; i++)
				{
					var item = items[i];
					if (item == null)
						continue;

					var cell = shopStorage[cellIndex];
					if (cell == null)
						continue;

					// Stocks a full stack, with at least one item even when StackSize is zero or
					// negative.
					cell.CreatePack(item.Id, Math.Max(1, item.StackSize));
					// Advances only when a cell was filled, so the items land in consecutive
					// cells.
					cellIndex++;
				}
				items.Clear();
			}

			shopStorage.Sort(CompareShopPack);

			return true;
		}
		
		public bool IsShopStorage(ushort theStorageId)
		{
			var shopStorageId = GetStorageId(StorageType.Shop);
			if (shopStorageId == theStorageId)
			{
				return true;
			}

			return false;
		}

		public bool IsBagStorage(ushort theStorageId)
		{
			for (var i = StorageType.WeaponBag; i <= StorageType.ResourceBag; i++)
			{
				var storageId = GetStorageId(i);
				if (storageId == theStorageId)
				{
					return true;
				}
			}

			return false;
		}
		
		public bool IsEquipmentStorage(ushort theStorageId)
		{
			var storageId = GetStorageId(StorageType.Equipment);
			return storageId == theStorageId;
		}

		public bool IsArmorStorage(ushort theStorageId)
		{
			var storageId = GetStorageId(StorageType.Armors);
			return storageId == theStorageId;
		}

		/// <summary>
		/// Merges partial stacks into earlier cells, removes later repeats of an item, then
		/// defragments the shop storage.
		/// </summary>
		public void ProcessShopAssortiment()
		{
			var storage = GetStorage(StorageType.Shop);
			ResortStorageStacks(storage);
			RemoveStorageDuplicate(storage);
			storage.Defragmentation();
		}

		/// <summary>
		/// For each non-empty cell, tries the earlier cells that hold the same item and are not at
		/// stack size, adding its pack to them; the cell is emptied only when a single earlier cell
		/// takes the whole pack.
		/// </summary>
		public void ResortStorageStacks(Storage theStorage)
		{
			for (var i = 0; i < theStorage.Count; i++)
			{
				var cell = theStorage[i];
				if (cell.IsEmpty)
					continue;

				var pack = cell.Pack;
				if (pack == null)
					continue;

				for (var j = i - 1; j >= 0; j--)
				{
					var prevCell = theStorage[j];
					if (cell.IsEmpty)
						continue;

					if (prevCell.ItemId != cell.ItemId)
						continue;

					if (prevCell.ItemCount == pack.StackSize)
						continue;

					var addedCount = prevCell.AddPack(pack);
					if (pack.ItemCount == addedCount)
					{
						cell.RemovePack();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Empties each cell whose item id also appears in an earlier cell, so the first occurrence
		/// of each item is kept.
		/// </summary>
		public void RemoveStorageDuplicate(Storage theStorage)
		{
			for (var i = 0; i < theStorage.Count; i++)
			{
				var cell = theStorage[i];
				if (cell.IsEmpty)
					continue;

				for (var j = i - 1; j >= 0; j--)
				{
					var prevCell = theStorage[j];

					if (cell.IsEmpty)
						continue;

					if (prevCell.ItemId != cell.ItemId)
						continue;

					cell.RemoveItems();
				}
			}
		}

		/// <summary>
		/// Types that CanSellItem accepts; this list differs from the types UpdateShop stocks (Pet
		/// is accepted but not stocked, Scroll is stocked but not accepted).
		/// </summary>
		public static bool ShopFilter(ItemType theType)
		{
			switch (theType)
			{
				case ItemType.Resource:
				case ItemType.Armor:
				case ItemType.Ammunition:
				case ItemType.Weapon:
				case ItemType.Potion:
                case ItemType.Trap:
                case ItemType.Eat:
                case ItemType.Food:
                case ItemType.Pet:
                case ItemType.Lamp:
                    return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Orders null packs first, then by GetShopItemOreder, so types without a rank
		/// (int.MaxValue) sort last.
		/// </summary>
		public static int CompareShopPack(Pack theFirst, Pack theSecond)
		{
			if (theFirst == null && theSecond == null)
				return 0;

			if (theFirst == null)
				return -1;

			if (theSecond == null)
				return 1;

			var typeFirst = GetShopItemOreder(theFirst.Type);
			var typeSecond = GetShopItemOreder(theSecond.Type);

			return typeFirst.CompareTo(typeSecond);
		}

		/// <summary>
		/// Ranks armor first (10) through lamp (90); Ammunition, Scroll and any other type get
		/// int.MaxValue.
		/// </summary>
		public static int GetShopItemOreder(ItemType theType)
		{
			switch (theType)
			{
				case ItemType.Armor:           return 10;
				case ItemType.Weapon:          return 20;
				case ItemType.Food:            return 30;
				case ItemType.Potion:          return 40;
                case ItemType.Resource:        return 50;
                case ItemType.Trap:            return 60;
                case ItemType.Eat:             return 70;
                case ItemType.Pet:             return 80;
                case ItemType.Lamp:            return 90;
            }
			return int.MaxValue;
		}

		/// <summary>
		/// Chooses the bag for an item type; unlisted types give Undefined, which AddPackToBags
		/// treats as nothing added.
		/// </summary>
		public static StorageType GetBagStorageForItem(ItemType type)
		{
			switch (type)
			{
				case ItemType.Ammunition:
				case ItemType.Weapon:
				case ItemType.CastleWeapon:
					return StorageType.WeaponBag;

				case ItemType.Armor:
					return StorageType.ArmorBag;

				case ItemType.Potion:
				case ItemType.Food:
					return StorageType.FoodBag;

                case ItemType.Resource:
				case ItemType.Eat:
                    return StorageType.ResourceBag;

                case ItemType.Sigil:
                case ItemType.Trap:
                case ItemType.Pet:
                case ItemType.Lamp:
                case ItemType.Scroll:
                case ItemType.Creature:
                case ItemType.Door:
                case ItemType.Seed:
					return StorageType.ConsumableBag;
            }

			return StorageType.Undefined;
		}

		/// <summary>
		/// Offset of the bag from WeaponBag: Armor gives ArmorBag (6) minus WeaponBag (5) = 1, and
		/// an unlisted type gives -1 - 5 = -6.
		/// </summary>
		public static int GetBagIndexForItem(ItemType type)
		{
			return (int) GetBagStorageForItem(type) - (int) StorageType.WeaponBag;
		}

	}
}
