/*
 * Represents a stack of one item kind, holding an item id, a count limited by the item's stack
 * size and a durability value, and serializes those four fields in a fixed order. Item data is
 * looked up lazily from the parent PackManager's game balance and cached while the id matches.
 * Add, Remove and the Durability setter report changes to the parent through PackChangeNotify and
 * then raise ChangeEvent. AddRef and ReleaseRef keep a reference count, and the parent destroys
 * the pack when the last reference is released outside a multiplayer session.
 */
using System;
using Autofac;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using UnityEngine;

namespace Quavetro.Game.Packs
{
	public class Pack : DataBlock, IChild, IOwnerId<string>, IResettable, IDisposable
	{
		/// <summary>
		/// Expose writes this marker into both the pack id and the item id.
		/// </summary>
		public const string InvalidId = "NULL";

		public delegate void EventHandler(Pack thePack);

		private PackManager mParent = null;

		private string mId = InvalidId;

		private string mItemId = string.Empty;

		private int mItemCount = 0;

		private int mDurability = 1;

		private Item mItem = null;

		private int mRefCount = 0;

		private EventHandler mChangeEvent = null;

		private EventHandler mAddRefEvent = null;

		private EventHandler mReleaseRefEvent = null;

		private EventHandler mDestroyEvent = null;

		/// <summary>
		/// The as cast turns a parent of any other type into null, which stops parent notifications
		/// and item lookup.
		/// </summary>
		object IChild.Parent	{ get { return mParent; } set { mParent = value as PackManager; } }

		public string Id	{ get { return mId; } }

		string IOwnerId<string>.Id	{ get { return mId; } set { mId = value; } }

		public int ItemCount	{ get { return mItemCount; } }

		public int Durability
		{
			get	{ return mDurability; }
			set
			{
				// Negative values clamp to zero, and an unchanged value returns early without
				// notifying anyone, e.g. setting -5 when durability is already 0.
				var durability = Mathf.Max(value, 0);
				if (mDurability == durability)
					return;

				mDurability = durability;
				if (mParent != null)
					mParent.PackChangeNotify(this);

				if (mChangeEvent != null)	mChangeEvent(this);
			}
		}

		public DurabilityType DurabilityType
		{
			get	{ return (Item != null) ? mItem.DurabilityType : DurabilityType.Permananet; }
		}

		public int DurabilityPercent
		{
			// Integer division truncates: durability 7 of a maximum 9 gives 700 / 9 = 77.
			get	{ return mDurability * 100 / DurabilityMax; }
		}

		public float DurabilityRatio
		{
			get	{ return (float)mDurability / DurabilityMax; }
		}

		public int DurabilityMax
		{
			get
			{
				// Without an item the current durability acts as its own maximum; the floor of 1
				// keeps DurabilityPercent and DurabilityRatio from dividing by zero.
				var durability = (Item != null) ? mItem.Durability : mDurability;
				durability = Mathf.Max(durability, 1);
				return durability;
			}
		}

		public string ItemId	{ get { return mItemId; } }

		public bool IsFullStack	{ get { return mItemCount == StackSize; } }

		public bool IsEmpty		{ get { return mItemCount == 0; } }

		public Item Item
		{
			get
			{
				// The cached item is reused only while its id still equals mItemId; otherwise it
				// is fetched again from the parent's balance items when a parent is set.
				if ((mItem != null) && (mItem.Id == mItemId))
					return mItem;

				if (mParent != null)
					mItem = mParent.GameBalance.Items.Get(mItemId);

				return mItem;
			}
		}

		public int Index            { get { var item = Item; return (item != null) ? item.Index : -1; } }
		public ItemType Type        { get { var item = Item; return (item != null) ? item.Type : ItemType.Unknown; } }
		/// <summary>
		/// With no item the stack size is int.MaxValue, so Add applies no practical cap.
		/// </summary>
		public int StackSize        { get { var item = Item; return (item != null) ? item.StackSize : int.MaxValue; } }
		public string LootName      { get { var item = Item; return (item != null) ? item.LootName : string.Empty; } }
		public int Cost             { get { var item = Item; return (item != null) ? item.Cost : 0; } }
		public bool IsShop          { get { var item = Item; return (item != null) && item.IsShop; } }
		public int TraderLevel      { get { var item = Item; return (item != null) ? item.TraderLevel : 0; } }

        public int RefCount			{ get { return mRefCount; } }

		public PackManager Parent	{ get { return mParent; } }

		public IGameSession GameSession
		{
			get	{ return (mParent != null) ? mParent.GameSession : null; }
		}

		public event EventHandler ChangeEvent
		{
			add
			{
				// Removing before adding keeps each handler subscribed at most once, however often
				// it is added; the other three events follow the same pattern.
				mChangeEvent -= value;
				mChangeEvent += value;
			}
			remove
			{
				mChangeEvent -= value;
			}
		}

		public event EventHandler AddRefEvent
		{
			add
			{
				mAddRefEvent -= value;
				mAddRefEvent += value;
			}
			remove
			{
				mAddRefEvent -= value;
			}
		}

		public event EventHandler ReleaseRefEvent
		{
			add
			{
				mReleaseRefEvent -= value;
				mReleaseRefEvent += value;
			}
			remove
			{
				mReleaseRefEvent -= value;
			}
		}

		public event EventHandler DestroyEvent
		{
			add
			{
				mDestroyEvent -= value;
				mDestroyEvent += value;
			}
			remove
			{
				mDestroyEvent -= value;
			}
		}

		/// <summary>
		/// Fields must be read in the order WriteData writes them: id, item id, count, durability;
		/// the reference count and parent are not stored.
		/// </summary>
		public override void ReadData(BlockReader reader)
		{
			mId = reader.ReadString();
			mItemId = reader.ReadString();
			mItemCount = reader.ReadInt();
			mDurability = reader.ReadInt();
		}

		public override void WriteData(BlockWriter writer)
		{
			writer.Write(mId);
			writer.Write(mItemId);
			writer.Write(mItemCount);
			writer.Write(mDurability);
		}

		public void Init(string theId, string theItemId, int theItemCount, int theDurability)
		{
			mId = theId;
			mItemId = theItemId;
			mItemCount = theItemCount;
			mDurability = theDurability;
		}

		/// <summary>
		/// Only raises DestroyEvent; the handlers stay attached until Dispose clears them.
		/// </summary>
		public void Finit()
		{
			if (mDestroyEvent != null)
				mDestroyEvent(this);
		}

		public void Expose()
		{
			mId = InvalidId;
			mItemId = InvalidId;
			mItemCount = 0;
			mDurability = 0;
			mRefCount = 0;
		}

		public void Dispose()
		{
			mItem = null;

			mChangeEvent = null;
			mAddRefEvent = null;
			mReleaseRefEvent = null;
			mDestroyEvent = null;
		}

		public void Reset()
		{
			// Handlers and the cached item are dropped before Expose restores the invalid id and
			// zeroes the count, durability and reference count.
			Dispose();
			Expose();
		}

		public Pack Copy(Pack thePack)
		{
			// Only durability is transferred; Sub relies on this after the parent has already set
			// the item and count on the new pack.
			mDurability = thePack.mDurability;

			return this;
		}

		public void AddRef()
		{
			mRefCount++;

			if (mAddRefEvent != null)
				mAddRefEvent(this);

			if (mParent != null)
				mParent.AddRefNotify(this);
		}

		public void ReleaseRef()
		{
			// Releasing at zero logs a warning and returns without changing the counter or raising
			// events.
			if (mRefCount <= 0)
			{
				Debug.LogWarningFormat("Reference counter warning! Item id='{0}'", mId);
				return;
			}

			--mRefCount;

			if (mReleaseRefEvent != null)
				mReleaseRefEvent(this);

			if (mParent != null)
				mParent.ReleaseRefNotify(this);

			// At zero references the parent destroys the pack, including when there is no session;
			// in a multiplayer session it is kept.
			if (mRefCount <= 0 && mParent != null)
			{
				if (mParent.GameSession == null || mParent.GameSession.IsMultiplayer == false)
					mParent.Destroy(this);
			}
		}

		public string GetItemName()
		{
			if (Item == null)
				return string.Empty;

			return Item.GetItemName();
		}

		public string GetItemDescription()
		{
			if (Item == null)
				return string.Empty;

			// The builder is borrowed from a pool and returned after ToString. Sections are
			// appended as header, characteristics, effect, armor set, durability, and when a
			// player exists, characteristics and armor set are formatted through the player.
			var builder = StringBuilderPool.Singleton.Allocate();

			mItem.FormatHeader(builder);

			var player = (GameSession != null) ? GameSession.Actors.Player : null;
			if (player != null)
				player.FormatCharacteristics(builder, mItem);
			else
				mItem.FormatCharacteristics(builder);

			mItem.FormatEffect(builder);

			if (player != null)
			{
				var armor = mItem.Get<Armor>();
				var armorSet = (armor != null) ? armor.ArmorSet : null;
				player.FormatArmorSet(builder, armorSet);
			}
			else
			{
				mItem.FormatArmorSet(builder);
			}

			mItem.FormatDurability(builder);

			var result = builder.ToString();

			StringBuilderPool.Singleton.Free(builder);

			return result;
		}

		public int Add(int theCount)
		{
			var itemCount = mItemCount + theCount;
			// Example: count 8, stack size 10, adding 5 gives min(13, 10) - 8 = 2 actually added
			// and returned.
			var finalCount = Math.Min(itemCount, StackSize) - mItemCount;
			mItemCount += finalCount;

			if (mParent != null)
				mParent.PackChangeNotify(this);

			if (mChangeEvent != null)
				mChangeEvent(this);

			return finalCount;
		}

		public int Remove(int theCount)
		{
			// Returns the amount actually removed, capped at the current count; notifications fire
			// even when nothing changes.
			var finalCount = Math.Min(theCount, mItemCount);

			mItemCount -= finalCount;

			if (mParent != null)
				mParent.PackChangeNotify(this);

			if (mChangeEvent != null)
				mChangeEvent(this);

			return finalCount;
		}

		public void Clear()
		{
			Remove(mItemCount);
		}

		public int Add(Pack thePack)
		{
			// Merging needs a non-empty source with the same item id and room left in this pack.
			if (thePack == null || thePack.IsEmpty || thePack.mItemId != mItemId || IsFullStack)
				return 0;

			// Values are captured before Add changes the count. Example: 4 at durability 10 taking
			// 2 at durability 4 gives (40 + 8) / 6 = 8.
			var thisItemCount = ItemCount;
			var thisDurability = Durability;
			var packItemCount = thePack.ItemCount;
			var packDurability = thePack.Durability;

			var itemCount = Add(packItemCount);
			Durability = CalcMixValue(thisItemCount, thisDurability, itemCount, packDurability);
			// Only the merged amount leaves the source; any leftover keeps its own durability.
			thePack.Remove(itemCount);

			return itemCount;
		}

		public Pack Sub(int theItemCount)
		{
			// Returns null when nothing can be split or there is no parent; the new pack takes
			// this pack's durability before the count is taken from here.
			int finalCount = Math.Min(theItemCount, mItemCount);
			if (finalCount <= 0 || mParent == null)
				return null;

			var pack = mParent.Create(Item, finalCount);
			if (pack == null)
				return null;

			pack.Copy(this);
			Remove(finalCount);

			return pack;
		}

		public Pack Clone()
		{
			if (mParent == null)
				return null;

			// Cloning is delegated entirely to the parent.
			return mParent.Clone(this);
		}

		public void Update(float theDelta)
		{
		}

		public TData Get<TData>() where TData : DataBlock
		{
			// Data blocks come from the item definition; without an item the result is null.
			return (Item != null) ? Item.Get<TData>() : null;
		}

		/// <summary>
		/// The item's own tags win; the pack itself answers only Item.Count.
		/// </summary>
		public bool TagHandler(string theTag, out string theText)
		{
			// first check the item tag handling
			if (Item != null && mItem.TagHandler(theTag, out theText))
				return true;

			// then check pack tags 
			switch (theTag)
			{
			case "Item.Count":	theText = mItemCount.ToString(); return true;
			default:
				theText = string.Empty;
				return false;
			}
		}

		/// <summary>
		/// Проверяет состояние предмета, и если износ выше указанного порога, то производится
		/// починка. На сколько же из-за дефолтных расчетов, которые уже не исправить,
		/// починка производится до указанного максимума
		/// </summary>
		public void CheckRestoreDurability(int percent)
		{
			if (Durability >= DurabilityMax)
				return;

			// Restores a percentage of the maximum, rounded, and caps at the maximum: with a
			// maximum of 150 and 10 percent, 15 points are added.
			var durabilityPart = Mathf.RoundToInt(DurabilityMax / 100f * percent);
			var currentDurability = Durability + durabilityPart;
			Durability = Mathf.Min(currentDurability, DurabilityMax);
		}

		/// <summary>
		/// Count-weighted integer average that truncates; when one side has zero count the other
		/// side's value is returned unchanged.
		/// </summary>
		private static int CalcMixValue(int theLeftCount, int theLeftValue, int theRightCount, int theRightValue)
		{
			if (theLeftCount == 0)
				return theRightValue;

			if (theRightCount == 0)
				return theLeftValue;

			var value = (theLeftValue * theLeftCount + theRightValue * theRightCount) / (theLeftCount + theRightCount);
			return value;
		}


		/// <summary>
		/// Null packs sort after real ones; otherwise packs order by item index, with -1 for packs
		/// whose item is not found.
		/// </summary>
		public static int CompareIndex(Pack theFirst, Pack theSecond)
		{
			if (theFirst == null && theSecond == null)
				return 0;

			if (theFirst == null)
				return 1;

			if (theSecond == null)
				return -1;

			return theFirst.Index.CompareTo(theSecond.Index);
		}
	}
}
