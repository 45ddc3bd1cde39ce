/*
 * Keeps the session's item packs in a dictionary keyed by pack id, creating, cloning and
 * destroying them and raising events for create, destroy, change and reference changes. Create
 * takes a pack from a recycling stack or makes a new one, gives it a unique id, adds it to the
 * dictionary and raises the create event. Destroy removes the pack, raises the destroy event,
 * finalizes it and pushes it back onto the stack. Only the pack count goes through the block data;
 * the packs themselves are written and read one by one in Save and Load. Update ticks every pack
 * about once per UpdatePeriod of accumulated time.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

using UnityEngine;

namespace Quavetro.Game.Packs
{
	/// <summary> Управляет пачками предметов. </summary>
	public class PackManager : SessionData, IEnumerable<Pack>
	{
		public const string FileName = "Packs.txt";

		public const uint FileVersion = 1;

		public const float UpdatePeriod = 1.0f;

		public delegate void PackEventHandler(PackManager theManager, Pack thePack);

		protected readonly GameBalance mGameBalance = null;

		/// <summary>
		/// A pack is in this dictionary exactly when its Parent is this manager; Add and Remove
		/// keep the two in step.
		/// </summary>
		protected readonly System.Collections.Generic.Dictionary<string, Pack> mPacks = new System.Collections.Generic.Dictionary<string, Pack>();

		/// <summary>
		/// Disposed packs waiting to be reused by AllocatePack.
		/// </summary>
		protected Stack<Pack> mPool = new Stack<Pack>();
	
		/// <summary>
		/// Number of packs that Load reads; ReadData sets it from the stored count and Expose and
		/// Dispose reset it to zero.
		/// </summary>
		protected int mPackCount = 0;

		protected PackEventHandler mPackCreateEvent = null;

		protected PackEventHandler mPackDestroyEvent = null;

		protected PackEventHandler mPackChangeEvent = null;

		protected PackEventHandler mPackAddRefEvent = null;

		protected PackEventHandler mPackReleaseRefEvent = null;

		protected float mUpdateTime = 0;

		public Pack this [string thePackId]	{ get { return Get(thePackId); } }

		public GameBalance GameBalance	{ get { return mGameBalance; } }

		public event PackEventHandler PackCreateEvent
		{
			// Removing before adding means a handler subscribed twice is still called only once
			// per event.
			add
			{
				mPackCreateEvent -= value;
				mPackCreateEvent += value;
			}
			remove
			{
				mPackCreateEvent -= value;
			}
		}

		public event PackEventHandler PackDestroyEvent
		{
			add
			{
				mPackDestroyEvent -= value;
				mPackDestroyEvent += value;
			}
			remove
			{
				mPackDestroyEvent -= value;
			}
		}

		public event PackEventHandler PackChangeEvent
		{
			add
			{
				mPackChangeEvent -= value;
				mPackChangeEvent += value;
			}
			remove
			{
				mPackChangeEvent -= value;
			}
		}

		public event PackEventHandler PackAddRefEvent
		{
			add
			{
				mPackAddRefEvent -= value;
				mPackAddRefEvent += value;
			}
			remove
			{
				mPackAddRefEvent -= value;
			}
		}

		public event PackEventHandler PackReleaseRefEvent
		{
			add
			{
				mPackReleaseRefEvent -= value;
				mPackReleaseRefEvent += value;
			}
			remove
			{
				mPackReleaseRefEvent -= value;
			}
		}

		public PackManager(GameBalance theGameBalance)
		{
			mGameBalance = theGameBalance;
		}

		IEnumerator<Pack> IEnumerable<Pack>.GetEnumerator ()
		{
			return mPacks.Values.GetEnumerator ();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return mPacks.Values.GetEnumerator ();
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
			mPackCreateEvent = null;
			mPackDestroyEvent = null;
			mPackChangeEvent = null;
			mPackAddRefEvent = null;
			mPackReleaseRefEvent = null;
			
			// Packs are disposed but not pooled, and their Parent is left as it is.
			foreach (var item in mPacks.Values)
				item.Dispose();
			
			mPacks.Clear();
			mPackCount = 0;
		}

		public override void Expose()
		{
			base.Expose();
			mPackCount = 0;
		}

		public override System.Collections.IEnumerator AsyncGenerator()
		{
			yield return base.AsyncGenerator();
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);

			mPackCount = reader.ReadInt();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			writer.Write(mPacks.Count);
		}

		public override void Save(System.IO.StreamWriter theWriter)
		{
			base.Save(theWriter);

            try
            {
    			// Packs are written in the dictionary's enumeration order, after the base data.
    			foreach (var item in mPacks.Values)
    				item.Save(theWriter);
		    }
		    catch (Exception theExc)
		    {
		        Debug.Log(theExc.Message);
		        throw;
		    }
		}

		public override void Load(System.IO.StreamReader theReader)
		{
			Reset();
			base.Load(theReader);

			// Loaded packs go through Add, not Create, so they are not taken from the pool and no
			// create event is raised.
			for (var i = 0; i < mPackCount; ++i)
			{
				var pack = new Pack();
				pack.Load(theReader);
				Add(pack);
			}
		}

		protected Pack AllocatePack()
		{
			// A null entry popped from the pool is dropped and a new pack is made instead.
			if (mPool.Count > 0)
			{
				var pack = mPool.Pop();
				if (pack != null)
				{
					pack.Expose();
					return pack;
				}
			}

			return new Pack();
		}

		protected bool FreePack(Pack thePack)
		{
			// A pack still owned by a manager is neither disposed nor pooled.
			if (thePack.Parent != null)
				return false;

			thePack.Dispose();
			mPool.Push(thePack);
			return true;
		}

		/// <summary>
		/// Проверяет существование пачки предметов по его уникальному идентификатору.
		/// </summary>
		public bool Contains(string thePackId)
		{
			return mPacks.ContainsKey(thePackId);
		}

		/// <summary>
		/// Добавляет пачку предметов.
		/// </summary>
		public bool Add(Pack thePack)
		{
			// The Parent check comes first, so a pack already owned here is reported as added
			// rather than as a duplicate id.
			if (!ReferenceEquals(thePack.Parent, null))
			{
				Debug.LogWarning("Pack already added");
				return false;
			}

			if (Contains(thePack.Id))
			{
				Debug.LogWarning("Duplicate Pack id");
				return false;
			}

			((IChild)thePack).Parent = this;
			mPacks.Add(thePack.Id, thePack);
			return true;
		}

		/// <summary>
		/// Удаляет пачку предметов.
		/// </summary>
		public bool Remove(Pack thePack)
		{
			// Both conditions must hold: the pack is owned by this manager and its id is in the
			// dictionary.
			if (!ReferenceEquals(thePack.Parent, this) || !mPacks.Remove(thePack.Id))
				return false;

			((IChild)thePack).Parent = null;
			return true;
		}

		/// <summary>
		/// Очищает менеджер пачек.
		/// </summary>
		public void Clear()
		{
			// Unlike Destroy, this raises no destroy events and does not pool the packs.
			foreach (var pack in mPacks.Values)
			{
				pack.Dispose();
				((IChild)pack).Parent = null;
			}

			mPacks.Clear();
		}

		/// <summary>
		/// Возвращает пачку по его идентификатору.
		/// </summary>
		public Pack Get(string thePackId)
		{
			Pack pack;
			// A missing id leaves the out value as null, so callers get null instead of an
			// exception.
			mPacks.TryGetValue(thePackId, out pack);
			return pack;
		}

		/// <summary>
		/// Клонирует пачку с новой идентификацией.
		/// </summary>
		public Pack Clone(Pack thePack)
		{
			if (thePack == null)
				return null;

			// Create raises the create event before Copy runs, so handlers see the new id with the
			// item and count but not yet the copied state.
			var pack = Create(thePack.ItemId, thePack.ItemCount);
			if (pack == null)
				return null;

			pack.Copy(thePack);
			return pack;
		}

		/// <summary>
		/// Создает пачку указанного предмета.
		/// </summary>
		public Pack Create(string theItemId, int theItemCount = 1, string thePackId = Pack.InvalidId)
		{
			// If the item lookup returns null, the Item overload returns null.
			if (mGameBalance == null || string.IsNullOrEmpty(theItemId) || theItemId == Pack.InvalidId)
				return null;

			var item = mGameBalance.Items.Get(theItemId);
			return Create(item, theItemCount, thePackId);
		}

		public Pack Create(Item theItem, int theItemCount = 1, string thePackId = Pack.InvalidId)
		{
			// Zero or negative counts create nothing.
			if (theItem == null || theItemCount <= 0)
				return null;

			var pack = AllocatePack();
			// With no id given, the id is built from the item id, for example "sword_00000000".
			if (thePackId == Pack.InvalidId)
				thePackId = GetUniqueId(theItem.Id);

			pack.Init(thePackId, theItem.Id, theItemCount, theItem.Durability);
			if (!Add(pack))
			{
				// The pack has no parent yet, so FreePack returns it to the pool.
				FreePack(pack);
				return null;
			}

			if (mPackCreateEvent != null)
				mPackCreateEvent(this, pack);

			return pack;
		}

		/// <summary>
		/// Уничтожает пачку по его идентификатору.
		/// </summary>
		public bool Destroy(string thePackId)
		{
			if (string.IsNullOrEmpty(thePackId) || thePackId == Pack.InvalidId)
				return false;

			return Destroy(this[thePackId]);
		}

		/// <summary>
		/// Уничтожает пачку.
		/// </summary>
		public bool Destroy(Pack thePack)
		{
			if (thePack == null)
				return false;

			// The pack is removed before the event fires, so handlers see it with a null Parent.
			if (!Remove(thePack))
				return false;

			if (mPackDestroyEvent != null)
				mPackDestroyEvent(this, thePack);

			thePack.Finit();
			FreePack(thePack);

			return true;
		}

		/// <summary>
		/// Возвращает новый уникальный ID для пачки. 
		/// Если ID не переопределяется, используется порядковый номер в ID методом перебо значения.
		/// </summary>
		public string GetUniqueId(string thePackId)
		{
			var uniqueId = string.Empty;
			var index = 0U;

			// The index is written as eight uppercase hex digits, so index 10 gives "ID_0000000A".
			var format = "{0}_{1:X8}";
			if (GameSession != null && GameSession.IsMultiplayer && GameSession.Profiles.IsMultiplayerMode)
			{
				// In multiplayer mode the network id is put in front of the format, so ids made on
				// different network ids do not collide.
				format = GameSession.Multiplayer.GetNetworkID() + "_" + format;
			}

			do
			{
				index = 0;
				// The first unused index wins: if "wood_00000000" and "wood_00000001" exist,
				// "wood_00000002" is returned.
				for (; index < uint.MaxValue; ++index)
				{
					uniqueId = string.Format(format, thePackId, index);
					if (!Contains(uniqueId))
						break;
				}
			}
			while (index == uint.MaxValue);

			return uniqueId;
		}

		/// <summary>
		/// Обновляет состояние пачки. Должен вызываться для пачки, при каждом кадре рендеринга.
		/// </summary>
		public void Update(float theDelta)
		{
			// The time is gathered across frames; with deltas of 0.4, 0.4 and 0.4, the third call
			// reaches 1.2, keeps 0.2 and ticks the packs.
			mUpdateTime += theDelta;
			if (mUpdateTime < UpdatePeriod)
				return;

			// Only one tick runs per call even if more than two periods have built up, and the
			// packs get this frame's delta, not the gathered time.
			mUpdateTime -= UpdatePeriod;

			foreach (var pack in this)
				pack.Update(theDelta);
		}

		public void PackChangeNotify(Pack thePack)
		{
			// Notifications from packs that this manager does not own are ignored.
			if (!ReferenceEquals(thePack.Parent, this))
				return;

			if (mPackChangeEvent != null)
				mPackChangeEvent(this, thePack);
		}

		public void AddRefNotify(Pack thePack)
		{
			if (!ReferenceEquals(thePack.Parent, this))
				return;

			if (mPackAddRefEvent != null)
				mPackAddRefEvent(this, thePack);
		}

		public void ReleaseRefNotify(Pack thePack)
		{
			if (!ReferenceEquals(thePack.Parent, this))
				return;

			if (mPackReleaseRefEvent != null)
				mPackReleaseRefEvent(this, thePack);
		}

		public void DestroyUnreferenced()
		{
			Debug.Log("DestroyUnreferenced");

			// The packs are collected first because Destroy removes them from the dictionary,
			// which cannot change while it is being enumerated.
			var unreferenced = new List<Pack>();
			foreach (var pack in this)
			{
				if (pack.RefCount == 0)
					unreferenced.Add(pack);
			}

			foreach (var item in unreferenced)
				Destroy(item);
		}
	}
}
