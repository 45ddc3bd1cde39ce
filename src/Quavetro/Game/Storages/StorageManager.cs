/*
 * Keeps the game's storages in a dictionary keyed by ushort id, hands out free ids, and saves and
 * loads them as session data. Load clears the current set, lets the base read the header (ReadData
 * stores the storage count), then reads and adds that many storages; Save writes each storage in
 * dictionary order after the base data. Once the session has loaded, OnSessionLoaded migrates old
 * cells to packs, drops dangling pack references and rebuilds missing packs. Storages report cell
 * changes through the internal notify methods, which raise the manager's events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Engine.Common;
using Engine.Storage;

using Quavetro.Game.Items;
using Quavetro.Game.Packs;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;

using Debug = UnityEngine.Debug;

namespace Quavetro.Game.Storages
{
	// Single-Threaded
	
	// All Versions
	// [int] Storage Count
	public class StorageManager : SessionData, IEnumerable<Storage>
	{
		public delegate void CellEventHandler(StorageManager theManager, Storage theStorage, Cell theCell);

		/// <summary>
		/// Count read from the file header; only Load uses it, and Clear and Expose reset it to 0.
		/// </summary>
		private int				mStorageCount = 0;
		private CellEventHandler	mCellChangeEvent = null;
		private CellEventHandler	mPackReplacmentEvent = null;

		private readonly System.Collections.Generic.Dictionary<ushort, Storage> mStorages = new System.Collections.Generic.Dictionary<ushort, Storage>();

		public const string	FileName		= "Storages.txt";
		public const uint	FileVersion		= 1;
		
		public StorageManager(GameBalance theGameBalance) : base()
		{
			GameBalance		= theGameBalance;
		}

		public GameBalance GameBalance { get; private set; }

		public event CellEventHandler CellChangeEvent
		{
			add
			{
				// Removing before adding keeps each handler subscribed at most once, so a repeated
				// add does not make it fire twice.
				mCellChangeEvent -= value;
				mCellChangeEvent += value;
			}
			remove
			{
				mCellChangeEvent -= value;
			}
		}

		public event CellEventHandler PackReplacmentEvent
		{
			add
			{
				mPackReplacmentEvent -= value;
				mPackReplacmentEvent += value;
			}
			remove
			{
				mPackReplacmentEvent -= value;
			}
		}

		public IEnumerator<Storage> GetEnumerator()
		{
			return mStorages.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mStorages.Values.GetEnumerator();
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
			mCellChangeEvent = null;
			mPackReplacmentEvent = null;
		}

		public override void Expose()
		{
			base.Expose();
			mStorageCount = 0;
		}

		public override IEnumerator AsyncGenerator()
		{
			yield return base.AsyncGenerator();
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);

			mStorageCount = reader.ReadInt();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			// Writes the live dictionary count, not mStorageCount, which is set only when reading.
			writer.Write(mStorages.Count);
		}

		public override void Load(StreamReader theReader)
		{
			// Old storages are disposed and detached first; otherwise their ids would make Add
			// reject the storages being loaded.
			Clear();

			base.Load(theReader);

			for (int i = 0; i < mStorageCount; ++i)
			{
				var aStorage = new Storage();
				aStorage.Load(theReader);
				// A loaded storage with an invalid or duplicate id is dropped with only a warning.
				Add(aStorage);
			}
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);

			foreach (var aStorage in mStorages.Values)
				aStorage.Save(theWriter);
		}

		public override void OnSessionLoaded(IGameSession theGameSession)
		{
			// Convert runs first so version 0 cells already hold packs when the pack checks look
			// at them.
			Convert();
			CheckPackState();

			FixMissingPacks();
		}

		internal void CellChangeNotify(Storage theStorage, Cell theCell)
		{
			// Notifications from a storage or cell not attached to this manager are ignored.
			if (!ReferenceEquals(theStorage.StorageManager, this) || !ReferenceEquals(theCell.Storage, theStorage))
				return;

			if (mCellChangeEvent != null)
				mCellChangeEvent(this, theStorage, theCell);
		}

		internal void PackReplacementNotify(Storage theStorage, Cell theCell)
		{
			if (!ReferenceEquals(theStorage.StorageManager, this) || !ReferenceEquals(theCell.Storage, theStorage))
				return;

			if (mPackReplacmentEvent != null)
				mPackReplacmentEvent(this, theStorage, theCell);
		}

		public bool Add(Storage theStorage)
		{
			if (!theStorage.IsValid)
			{
				Debug.LogWarning("Invalid storage id!");
				return false;
			}

			// Only a warning: the storage is still re-parented here if its id is free.
			if (!ReferenceEquals(theStorage.StorageManager, null))
			{
				Debug.LogWarning("Storage already added");
			}

			if (Contains(theStorage.Id))
			{
				Debug.LogWarningFormat("Duplicate storage id='{0}'", theStorage.Id);
				return false;
			}

			mStorages.Add(theStorage.Id, theStorage);

			((IChild)theStorage).Parent = this;

			return true;
		}

		public bool Remove(Storage theStorage)
		{
			if (!ReferenceEquals(theStorage.StorageManager, this) || !mStorages.Remove(theStorage.Id))
				return false;

			((IChild)theStorage).Parent = null;
			return true;
		}

		public bool Contains(ushort theStorageId)
		{
			return mStorages.ContainsKey(theStorageId);
		}

		public void Clear()
		{
			foreach (var aStorage in mStorages.Values)
			{
				aStorage.Dispose();
				((IChild)aStorage).Parent = null;
			}

			mStorages.Clear();
			mStorageCount = 0;
		}

		/// <summary>
		/// Probes upward from the current count and wraps below 65535, so 65535 can mean "none".
		/// With ids 0,1,3 (count 3), 3 is taken and 4 is returned.
		/// </summary>
		protected ushort GetFreeId()
		{
			for (int i = 0; i < 65535; ++i)
			{
				int aCurrentId = mStorages.Count + i;
				while (aCurrentId >= 65535)
					aCurrentId -= 65535;

				if (!mStorages.ContainsKey((ushort)aCurrentId))
					return (ushort)aCurrentId;
			}

			// No free id.
			return 65535;
		}

		public Storage CreateStorage()
		{
			var aId = GetFreeId();
			if (aId == 65535)
				return null;

			var aCreatedStorage = new Storage();
			((IOwnerId<ushort>)aCreatedStorage).Id = aId;
			Add(aCreatedStorage);
			return aCreatedStorage;
		}

		public bool DestroyStorage(UInt16 theId)
		{
			Storage aDestroyStorage = GetStorage(theId);
			if (aDestroyStorage == null)
				return false;
			if (!Remove(aDestroyStorage))
				return false;
			// Removed first so the storage is detached from this manager before it is disposed.
			aDestroyStorage.Dispose();

			return true;
		}

		public Storage GetStorage(UInt16 theId)
		{
			Storage aStorage;
			mStorages.TryGetValue(theId, out aStorage);
			return aStorage;
		}

		public bool FillStorage(Storage theStorage, IList<ItemPack> theIngredients, int theCount = 0)
		{
			// A count of 0 means one cell per ingredient. With 2 ingredients, count 5 and a 4-cell
			// storage, aMinCount is 4 and cells 0–3 get ingredients 0,1,0,1.
			theCount = theCount == 0 ? theIngredients.Count : theCount;

			int aMinCount = Math.Min(theCount, theStorage.Count);

			for (int i = 0; i < aMinCount; i++)
			{
				var aItemRef = theIngredients[i % theIngredients.Count];
				Cell aTargetCell = theStorage[i];

				aTargetCell.CreatePack(aItemRef.ItemId, aItemRef.ItemCount);
			}

			return true;
		}

		protected bool CheckPackState()
		{
			// Files older than version 1 are handled by Convert instead.
			if (LoadedFileVersion < 1)
				return false;

			foreach (var aStorage in this)
			{
				foreach (var aCell in aStorage)
				{
					if (!aCell.IsValidPack)
						continue;

					Pack aPack = aCell.Pack;

					// The cell names a pack that cannot be resolved, so the stale reference is
					// cleared.
					if (aPack == null)
					{
						aCell.RemovePack();
						continue;
					}
				}
			}

			return true;
		}

		protected bool Convert()
		{
			// Session or file data is ok, return
			if (!IsFileVersionDefferent)
				return false;

			if (LoadedFileVersion == 0)
			{
				// Pack flag is set to Correct before version 0 cells are rebuilt into packs.
				GameSession.Packs.SafeFlag = SafeDataBlock.SafeFlags.Correct;

				foreach (var aStorage in this)
				{
					foreach (var aCell in aStorage)
					{
						// Reads the cell through its old interface, whose ItemId and ItemCount are
						// used to create the pack.
						ICell00 aOldCell = aCell;
						if (aOldCell == null)
							continue;

						var aOldPack = GameSession.Packs.Create(aOldCell.ItemId, aOldCell.ItemCount, "NULL");
						if (aOldPack == null)
						{
							aCell.RemovePack();
							continue;
						}

						aCell.SetPack(aOldPack);
					}
				}
			}

			return true;
		}

		private void FixMissingPacks()
		{
			foreach (var aStorage in this)
			{
				foreach (var aCell in aStorage)
				{
					if (!aCell.IsValidPack)
						continue;

					Pack aPack = aCell.Pack;
					if (aPack == null)
					{
						// The item id comes from a pack id segment: "P_123" in single player gives
						// "ID_123"; multiplayer uses the third segment, as in "A_B_123".
						string[] strVersions = aCell.PackId.Split('_');
						string itemid = "NULL";

						if (GameSession.IsMultiplayer)
						{
							if (strVersions.Length >= 3)
								itemid = "ID_" + strVersions[2];
						}
						else
						{
							if (strVersions.Length >= 2)
								itemid = "ID_" + strVersions[1];
						}

						if (itemid != "NULL")
						{
							var iItem = GameBalance.Items.Get(itemid);
							if (iItem != null)
							{
								// Stack size is at least 1 and is capped by a positive capacity:
								// StackSize 0 gives 1, StackSize 50 with capacity 20 gives 20.
								var aStackSize = Math.Max(1, iItem.StackSize);
								if (aCell.Capacity > 0 && aStackSize > aCell.Capacity)
									aStackSize = aCell.Capacity;

								Debug.LogFormat("Cell pack not found {0} itemId {1} count {2}", aCell.PackId, itemid, aStackSize);

								// The dangling reference is removed before a fresh pack is created
								// in the same cell.
								aCell.RemovePack();
								aCell.CreatePack(itemid, aStackSize);
							}
						}
					}
				}
			}
		}
	}
}
