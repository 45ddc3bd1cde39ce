/*
 * Keeps the game's inventories in a dictionary keyed by their ushort id, assigns free ids, and
 * builds new inventories with one storage per slot taken from the session's storage collection.
 * Saving writes a header holding the inventory count, followed by each inventory's own block.
 * Loading uses that count to rebuild the same number of inventories from the stream. After a
 * session loads, Convert resizes the shop and pawnshop storages when the file is version 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Quavetro.Game.Session;
using Quavetro.Game.Storages;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage;
using UnityEngine;

namespace Quavetro.Game.Inventories
{
	public class InventoryManager : SessionData, IEnumerable<Inventory>
	{
		public const string              FileName = "Inventories2.txt";
		public const uint                FileVersion = 2;
		/// <summary>
		/// Count read from the header during loading; it tells Load how many inventory blocks
		/// follow.
		/// </summary>
		private      int                 inventoryCount;
		private readonly System.Collections.Generic.Dictionary<ushort, Inventory> inventories = new System.Collections.Generic.Dictionary<ushort, Inventory>();

		public InventoryManager(GameBalance gameBalance)
		{
			GameBalance = gameBalance;
		}

		public GameBalance GameBalance { get; }

		public int Count => inventories.Count;

		IEnumerator IEnumerable.GetEnumerator()
		{
			return inventories.Values.GetEnumerator();
		}

		IEnumerator<Inventory> IEnumerable<Inventory>.GetEnumerator()
		{
			return inventories.Values.GetEnumerator();
		}

		public override uint GetFileVersion()
		{
			return FileVersion;
		}

		public override string GetFileName()
		{
			return FileName;
		}

		public override void Dispose()
		{
			Clear();
		}

		public override void Expose()
		{
			base.Expose();
			inventoryCount = 0;
		}

		public override IEnumerator AsyncGenerator()
		{
			yield return base.AsyncGenerator();
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);

			inventoryCount = reader.ReadInt();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			// Writes the live dictionary size, not the field, so the header matches the blocks
			// that Save writes next.
			var inventoryCount = inventories.Count;
			writer.Write(inventoryCount);
		}

		public override void Load(StreamReader theReader)
		{
			Clear();
			base.Load(theReader);

			// Each inventory reads its own block and is re-added under its saved id; Add rejects
			// invalid or duplicate ids.
			for (var i = 0; i < inventoryCount; i++)
			{
				var inventory = new Inventory();
				inventory.Load(theReader);
				Add(inventory);
			}
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);

			foreach (var inventory in inventories.Values)
			{
				inventory.Save(theWriter);
			}
		}

		public override void OnSessionLoaded(IGameSession theGameSession)
		{
			Convert();
		}

		public bool Contains(ushort theInventoryId)
		{
			return inventories.ContainsKey(theInventoryId);
		}

		/// <summary>
		/// Adds first and only then sets the parent, after which the inventory's id setter is
		/// locked.
		/// </summary>
		public bool Add(Inventory theInventory)
		{
			if (!theInventory.IsValid)
			{
				Debug.LogWarning("Invalid inventory id");
				return false;
			}
			if (Contains(theInventory.Id))
			{
				Debug.LogWarning("Inventory id is duplicated");
				return false;
			}

			inventories.Add(theInventory.Id, theInventory);

			((IChild)theInventory).Parent = this;
			return true;
		}

		/// <summary>
		/// Fails for inventories owned by another manager; detaching resets the inventory's id to
		/// InvalidId.
		/// </summary>
		public bool Remove(Inventory theInventory)
		{
			if (!ReferenceEquals(theInventory.InventoryManager, this) || !inventories.Remove(theInventory.Id))
				return false;

			((IChild)theInventory).Parent = null;
			return true;
		}


		public void Clear()
		{
			foreach (var inventory in inventories.Values)
			{
				inventory.Dispose();
				((IChild)inventory).Parent = null;
			}

			inventories.Clear();
			inventoryCount = 0;
		}

		/// <summary>
		/// Probes ids starting at the current count and wraps by 65535, so InvalidId is never
		/// handed out. With 3 inventories it tries 3, then 4 and so on; with 65534 inventories it
		/// tries 65534, then 0.
		/// </summary>
		protected ushort GetFreeId()
		{
			for (var i = 0; i < ushort.MaxValue; i++)
			{
				var nextId = inventories.Count + i;
				for (; nextId >= ushort.MaxValue;)
					nextId -= 65535;

				if (!inventories.ContainsKey((ushort) nextId))
					return (ushort) nextId;
			}

			return Inventory.InvalidId;
		}

		public Inventory GetInventory(ushort theActorId)
		{
			inventories.TryGetValue(theActorId, out var inventory);
			return inventory;
		}

		/// <summary>
		/// The id must be set before Add, because Add attaches the parent and the setter then
		/// ignores writes. If no id is free, Add rejects the inventory and the returned inventory
		/// is not registered.
		/// </summary>
		public Inventory AddInventory()
		{
			var inventory = new Inventory();
			((IOwnerId<ushort>)inventory).Id = GetFreeId();
			Add(inventory);

			return inventory;
		}

		public bool RemoveInventory(ushort theInventoryId)
		{
			var inventory = GetInventory(theInventoryId);
			if (inventory == null)
				return false;

			return Remove(inventory);
		}

		public Storage GetInventoryStorage(ushort theInventoryId, Inventory.StorageType theType)
		{
			if (mGameSession == null)
				return null;

			var inventory = GetInventory(theInventoryId);
			if (inventory == null)
				return null;

			var storageId = inventory.GetStorageId(theType);
			return mGameSession.Storages.GetStorage(storageId);
		}

		/// <summary>
		/// Creates one storage per slot, sized and given columns from the Inventory tables, then
		/// initializes Armors and Equipment.
		/// </summary>
		public Inventory CreateInventory()
		{
			if (mGameSession == null)
				return null;

			var inventory = AddInventory();

			for (var i = 0; i < inventory.Count; i++)
			{
				var storage = mGameSession.Storages.CreateStorage();
				inventory.SetStorageId(i, storage.Id);
				storage.Resize(Inventory.StorageSizes[i]);
				storage.ColumnCount = Inventory.StorageColumns[i];
			}
			inventory.Armors.Initialize();
			inventory.Equipment.Initialize();
			return inventory;
		}

		/// <summary>
		/// Acts only on version 1 data, resizing the Shop and Pawnshop storages to the current
		/// StorageSizes.
		/// </summary>
		public void Convert()
		{
			if (mLoadedFileVersion == 1)
			{
				for (var storageType = Inventory.StorageType.Shop; storageType <= Inventory.StorageType.Pawnshop; storageType++)
				{
					foreach (var inventory in this)
					{
						var storage = inventory.GetStorage(storageType);
						if (storage == null)
							continue;
						storage.Resize(Inventory.StorageSizes[(int) storageType]);
					}
				}
			}
		}
	}
}
