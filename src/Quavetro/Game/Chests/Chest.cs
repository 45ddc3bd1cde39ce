/*
 * Represents a chest inside a Group that saves and loads its id, storage id, created and locked
 * flags and a three-digit code through the block reader and writer. It finds its item storage
 * lazily through the group's chest manager session. The Created and Closed setters raise their
 * events only when the value actually changes. The item operations (resize, fill, clear, rob)
 * first read the Storage property, which refreshes the cached storage, and do nothing when no
 * storage is found.
 */
using System.Collections.Generic;
using System.Linq;
using Quavetro.Game.Entities;
using Quavetro.Game.Items;
using Quavetro.Game.Storages;
using Engine.Common;
using Engine.Storage;
using UnityEngine;

namespace Quavetro.Game.Chests
{
	public class Chest : DataBlock, IChild, IOwnerId<ushort>, System.IDisposable
	{
		public delegate void EventHandler(Chest theChest);

		public const ushort InvalidId = 65535;

		/// <summary>
		/// Id of the safe among the workshop chests.
		/// </summary>
		public const ushort SafeChestId = (ushort)Group.WorkshopChest.Safe;

		private ushort mId = 65535;

		private Group mGroup;

		private ushort mStorageId = 65535;

		private Storage mStorage;

		private bool mCreated;

		private bool mLocked;

		private readonly byte[] mCode = new byte[3];

		private bool mClosed = true;

		private EventHandler mCloseEvent;

		private EventHandler mCreateEvent;
		/// <summary>
		/// The setter is ignored once a parent group is set, so the id can only change before the
		/// chest is attached.
		/// </summary>
		ushort IOwnerId<ushort>.Id
		{
			get
			{
				return mId;
			}
			set
			{
				if (mGroup == null)
				{
					mId = value;
				}
			}
		}

		object IChild.Parent
		{
			get
			{
				return mGroup;
			}
			set
			{
				mGroup = (value as Group);
			}
		}

		public ushort Id
		{
			get
			{
				return mId;
			}
		}

		public bool Created
		{
			get
			{
				return mCreated;
			}
			set
			{
				if (mCreated != value)
				{
					mCreated = value;
					if (mCreateEvent != null)
					{
						mCreateEvent(this);
					}
				}
			}
		}

		public bool Closed
		{
			get
			{
				return mClosed;
			}
			set
			{
				if (mClosed != value)
				{
					mClosed = value;
					if (mCloseEvent != null)
					{
						mCloseEvent(this);
					}
				}
			}
		}

		public bool Locked
		{
			get
			{
				return mLocked;
			}
			set
			{
				mLocked = value;
			}
		}

		public byte[] Code
		{
			get
			{
				return mCode;
			}
		}

		public ushort StorageId
		{
			get
			{
				return mStorageId;
			}
			set
			{
				mStorageId = value;
			}
		}

		public Storage Storage
		{
			get
			{
				// The cached storage is reused only while its id still matches mStorageId, so
				// assigning StorageId forces a new lookup on the next read. Without a group the
				// result is null.
				if (mStorage != null && mStorage.Id == mStorageId)
				{
					return mStorage;
				}
				mStorage = ((mGroup != null) ? mGroup.ChestManager.GameSession.Storages.GetStorage(mStorageId) : null);
				return mStorage;
			}
		}

		public bool IsValid
		{
			get
			{
				return mId != 65535;
			}
		}

		public Group Group
		{
			get
			{
				return mGroup;
			}
		}

		public event EventHandler CreateEvent
		{
			add
			{
				// Removing the handler before adding it keeps a handler from being registered
				// twice.
				mCreateEvent -= value;
				mCreateEvent += value;
			}
			remove
			{
				mCreateEvent -= value;
			}
		}

		public event EventHandler CloseEvent
		{
			add
			{
				mCloseEvent -= value;
				mCloseEvent += value;
			}
			remove
			{
				mCloseEvent -= value;
			}
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			// The fields are set directly, so loading raises no CreateEvent. The read order must
			// match WriteData.
			mId = reader.ReadUShort();
			mStorageId = reader.ReadUShort();
			mCreated = reader.ReadBool();
			mLocked = reader.ReadBool();
			// Fills the existing three-byte array in place rather than replacing it.
			reader.TryRead(mCode);
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(mId);
			writer.Write(mStorageId);
			writer.Write(mCreated);
			writer.Write(mLocked);
			writer.WriteArray(mCode);
		}

		public void Dispose()
		{
		}

		public void Expose()
		{
			// Restores the defaults: no storage, not created, unlocked, code 1-2-3. The id and the
			// Closed state are left unchanged.
			mStorageId = 65535;
			mCreated = false;
			mLocked = false;
			mCode[0] = 1;
			mCode[1] = 2;
			mCode[2] = 3;
		}

		public void Reset()
		{
			Dispose();
			Expose();
		}

		public bool ResizeStorage(int theCols, int theRows)
		{
			// Reading Storage refreshes mStorage, so the lines below can use the field directly.
			if (Storage == null)
			{
				return false;
			}
			// For example, 4 columns by 3 rows gives 12 cells with a column count of 4.
			mStorage.Resize(theCols * theRows);
			mStorage.ColumnCount = theCols;
			return true;
		}

		public void Fill(IEnumerable<ItemChance> theChances)
		{
			if (Storage == null)
			{
				return;
			}
			// The item set is borrowed from the pool and returned after its items are added.
			ItemSet itemSet = ItemSetPool.Singleton.Allocate();
			itemSet.Fill(theChances, null, null);
			mStorage.AddItems(itemSet);
			ItemSetPool.Singleton.Free(itemSet);
		}

		public void RemoveAllItems()
		{
			if (Storage != null)
			{
				mStorage.RemoveAllItems();
			}
		}

		public bool GenerateCode()
		{
			int codeLength = mCode.Length;
			if (codeLength > 9)
			{
				return false;
			}
			// Zero is marked used from the start, so codes use only distinct digits from 1 to 9.
			// This is why more than nine positions is refused.
			bool[] usedDigits = new[]
			{
				true,
				false,
				false,
				false,
				false,
				false,
				false,
				false,
				false,
				false
			};
			for (int i = 0; i < codeLength; i++)
			{
				int digit = Random.Range(1, 10);
				while (usedDigits[digit])
				{
					// Steps to the next free digit, wrapping 9 to 0 and then on to 1. For example,
					// with 5 and 6 used, a roll of 5 becomes 7.
					digit = (digit + 1) % 10;
				}
				mCode[i] = (byte)digit;
				usedDigits[digit] = true;
			}
			return true;
		}

		public void RobChest(float theFarction)
		{
			if (Storage == null)
			{
				return;
			}
			foreach (Cell cell in Storage)
			{
				if (!cell.IsEmpty)
				{
					Settings.Item item = cell.Item;
					if (item.Type == Settings.ItemType.Resource || item.Type == Settings.ItemType.Eat)
					{
						// Each Resource or Eat stack loses at least one item. For example, 7 items
						// at 0.5 loses 3, while 1 item at 0.1 rounds down to 0 and is raised to 1.
						int numItems = Mathf.Max((int)(cell.ItemCount * theFarction), 1);
						if (numItems > 0)
						{
							cell.RemoveItem(numItems);
						}
					}
				}
			}
		}
	}
}
