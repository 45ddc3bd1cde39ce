/*
 * Holds the chests of one location in a dictionary keyed by ushort id, and runs item queries and
 * chest creation across them. Loading takes two steps: ReadData reads the location and a chest
 * count, then Load reads that many chests and adds them. Saving mirrors it: WriteData writes the
 * current dictionary count and Save writes each chest. Add sets a chest's parent to this group,
 * and Remove and Clear reset it to null. The creation helpers only work once a ChestManager parent
 * is attached through IChild, because they get storages from its game session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;


using Engine;
using Engine.Common;
using Engine.Storage;

using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Items;
using Quavetro.Game.Session;
using Quavetro.Game.Storages;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Chests
{
  public class Group : DataBlock,
    IChild, IOwnerId<Location>, IDisposable,
    IEnumerable<Chest>
  {
    #region chests
    /// <summary>
    /// Count is a sentinel that sizes the per-chest tables below, which are indexed by the enum
    /// value.
    /// </summary>
    public enum GraveChest
    {
      Chest1,
      Count
    }

    public static readonly int[] GraveChestSizes =
      new int[(int)GraveChest.Count] {
         40
       };

    public static readonly int[] GraveChestColumns =
      new int[(int)GraveChest.Count] {
         8
      };

    public enum WorkshopChest
    {
      Big,
      Chest1,
      Chest2,
      Chest3,
      Chest4,
      Chest5,
      Chest6,
      Chest7,
      Safe,
      Count
    }

    /// <summary>
    /// Holds nine entries, one per WorkshopChest value before Count, in enum order, so adding a
    /// value to the enum means adding an entry here and in the column table.
    /// </summary>
    public static readonly int[] WorkshopChestSizes =  
      new int[(int)WorkshopChest.Count] { 
        40, 40, 40, 40, 40, 40, 40, 40, 40 
      };

    public static readonly int[] WorkshopChestColumns =
      new int[(int)WorkshopChest.Count] { 
        8, 8, 8, 8, 8, 8, 8, 8, 8
      };
    #endregion

    #region variables
    private ChestManager mChestManager = null;

    /// <summary>
    /// Only carries the count read by ReadData into Load; Add and Remove don't update it, and Clear
    /// resets it to zero.
    /// </summary>
    private int mChestCount = 0;
    private Location mLocation = Location.Unknown;

    private readonly System.Collections.Generic.Dictionary<ushort, Chest> mChests =
      new System.Collections.Generic.Dictionary<ushort, Chest>();
    #endregion

    #region IOwnerId<Location>

    Location IOwnerId<Location>.Id
    {
      get => mLocation;
      set
      {
        // The location can only be changed while no ChestManager parent is attached.
        if (mChestManager == null) mLocation = value;
      }
    }
    #endregion

    #region IChild

    object IChild.Parent
    {
      get => mChestManager;
      // The as cast means a parent of any other type leaves the manager null, which makes
      // GameSession and GameBalance null too.
      set => mChestManager = value as ChestManager;
    }
    #endregion

    #region IEnumerable<Chest>
    /// <summary>
    /// Enumerates in dictionary order; changing the dictionary during a foreach throws
    /// InvalidOperationException.
    /// </summary>
    IEnumerator<Chest> IEnumerable<Chest>.GetEnumerator() => mChests.Values.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => mChests.Values.GetEnumerator();
    #endregion

    #region DataBlock
    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);

      mLocation = reader.ReadEnum<Location>();
      // ReadData must run before Load, which consumes this count.
      mChestCount = reader.ReadInt();
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);

      writer.Write(mLocation);
      // Writes the live count, so Save must write exactly these chests for Load to read them back.
      writer.Write(mChests.Count);
    }

    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);

      for (int i = 0; i < mChestCount; i++)
      {
        Chest chest = new Chest();
        chest.Load(theReader);
        // Chests that Add rejects as duplicates or invalid are dropped, so Count can end up below
        // the stored count.
        Add(chest);
      }
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);

      foreach (Chest chest in mChests.Values)
        chest.Save(theWriter);
    }
    #endregion

    #region IDispose
    public void Dispose()
    {
    }
    #endregion

    #region properties
    public ChestManager ChestManager => mChestManager;

    public Location Location => mLocation;

    public int Count => mChests.Count;

    public Chest this[ushort theChestId] => GetChest(theChestId);

    public IGameSession GameSession => mChestManager != null ?
      mChestManager.GameSession : null;

    public GameBalance GameBalance => mChestManager != null ?
      mChestManager.GameBalance : null;
    #endregion

    #region functions

    #region add / remove
    public bool Add(Chest theChest)
    {
      // A chest is rejected when its id is already present or it isn't valid; its parent is set
      // before it goes into the dictionary.
      if (Contains(theChest.Id) || !theChest.IsValid)
        return false;

      ((IChild)theChest).Parent = this;
      mChests.Add(theChest.Id, theChest);

      return true;
    }

    public bool Remove(Chest theChest)
    {
      // Removes a chest only if its Group is this exact instance and its id is present.
      if (!ReferenceEquals(theChest.Group, this) ||
        !mChests.Remove(theChest.Id)) return false;

      ((IChild)theChest).Parent = null;

      return true;
    }

    public bool Contains(ushort theId)
    {
      return mChests.ContainsKey(theId);
    }

    /// <summary>
    /// Detaches and disposes every chest before emptying the dictionary.
    /// </summary>
    public void Clear()
    {
      foreach (Chest chest in mChests.Values)
      {
        ((IChild)chest).Parent = null;
        chest.Dispose();
      }
      mChests.Clear();
      mChestCount = 0;
    }
    #endregion

    #region Chest

    public Chest GetChest(ushort theChestId)
    {
      Chest chest = null;
      mChests.TryGetValue(theChestId, out chest);

      return chest;
    }

    /// <summary>
    /// Returns null if Add rejects the new chest.
    /// </summary>
    public Chest AddChest()
    {
      Chest chest = new Chest();
      ((IOwnerId<ushort>)chest).Id = (ushort)GetFreeId();

      if (!Add(chest)) return null;

      return chest;
    }
    #endregion

    #region work with items
    /// <summary>
    /// Probing starts at Count and wraps below ushort.MaxValue. With ids 0, 2 and 3, Count is 3: id
    /// 3 is taken and 4 is free, so it returns 4 and the gap at 1 stays. It returns ushort.MaxValue
    /// only after 0 to 65534 are all taken.
    /// </summary>
    protected ushort GetFreeId()
    {
      for (int id = 0; id < ushort.MaxValue; id++)
      {
        int nid = Count + id;

        while (nid >= ushort.MaxValue)
        {
          nid -= ushort.MaxValue;
        }

        if (!Contains((ushort)nid)) return (ushort)nid;
      }

      return ushort.MaxValue;
    }

    /// <summary>
    /// Returns 0 when there is no session, even if chests exist.
    /// </summary>
    public int GetItemCount(string theItemId)
    {
      int totalCount = 0;
      var session = GameSession;
      if (session == null) return totalCount;

      foreach (Chest chest in this)
      {
        var storage = chest.Storage;
        if (storage == null) continue;
        totalCount += storage.GetItemCount(theItemId);
      }

      return totalCount;
    }

    /// <summary>
    /// The remaining amount shrinks chest by chest. For a request of 10, chest A removes 6 and
    /// chest B removes 4, so it returns 10 and stops. It returns less than requested when the
    /// chests run out.
    /// </summary>
    public int RemoveItem(string theItemId, int theItemCount)
    {
      int removeCount = 0;
      var session = GameSession;
      if (session == null) return removeCount;

      foreach (Chest chest in this)
      {
        var storage = chest.Storage;
        if (storage == null) continue;

        int removed = storage.RemoveItem(theItemId, theItemCount);
        removeCount += removed;
        theItemCount -= removed;

        if (theItemCount <= 0) return removeCount;
      }

      return removeCount;
    }

    /// <summary>
    /// Returns the first matching cell in enumeration order, or null when there is no GameBalance
    /// or nothing matches.
    /// </summary>
    public Cell Find<TItem>(Predicate<TItem> thePredicate)
      where TItem : DataBlock, IComparable<TItem>, IOwnerId<string>, new()
    {
      GameBalance balance = GameBalance;
      if (balance == null) return null;

      foreach (Chest chest in this)
      {
        var storage = chest.Storage;
        if (storage == null) continue;

        Cell cell = storage.Find(thePredicate);
        if (cell != null) return cell;
      }

      return null;
    }
    #endregion

    #region create chests 
    /// <summary>
    /// Creates the storage first, then links it to a new chest through StorageId; it returns null
    /// without a session or a storage.
    /// </summary>
    public Chest CreateChest()
    {
      var session = GameSession;
      if (session == null) return null;

      var storage = session.Storages.CreateStorage();
      if (storage == null) return null;

      Chest c = AddChest();
      c.StorageId = storage.Id;

      return c;
    }

    /// <summary>
    /// Creates one chest per WorkshopChest value in enum order and sizes its storage from the
    /// tables. Only Big, Chest6 and Safe are marked created here.
    /// </summary>
    public bool CreateWorkshopChests()
    {
      var session = GameSession;
      if (session == null) return false;

      for (WorkshopChest chest = WorkshopChest.Big;
        chest < WorkshopChest.Count; chest++)
      {
        var c = CreateChest();
        var storage = session.Storages.GetStorage(c.StorageId);

        // resize
        storage.Resize(WorkshopChestSizes[(int)chest]);
        storage.ColumnCount = WorkshopChestColumns[(int)chest];

        if (chest == WorkshopChest.Big || chest == WorkshopChest.Chest6)
        {
          c.Created = true;
        }

        if (chest == WorkshopChest.Safe)
        {
          GameBalance balance = GameBalance;
          if (balance != null)
          {
            ItemSet items = balance.Chests.SafeItemSet;
            items.Shuffle();
            // Fills at most as many items as the storage has slots: 55 items into 40 slots gives
            // 40.
            session.Storages.FillStorage(storage, items, Math.Min(items.Count, storage.Count));
          }
          c.Created = true;
          c.Locked = true;
          // The safe is filled, then locked, and then given a generated code.
          c.GenerateCode();
        }
      }

      return true;
    }

    /// <summary>
    /// Creates one locked chest per GraveChest value and sizes it from the grave tables.
    /// </summary>
    public bool CreateGraveChests()
    {
      var session = GameSession;
      if (session == null) return false;

      for (GraveChest chest = GraveChest.Chest1;
        chest < GraveChest.Count; chest++)
      {
        var c = CreateChest();
        var storage = session.Storages.GetStorage(c.StorageId);

        // resize
        storage.Resize(GraveChestSizes[(int)chest]);
        storage.ColumnCount = GraveChestColumns[(int)chest];

        // fill chest items
        var balance = GameBalance;
        if (balance != null)
        {
          var items = balance.Chests.GraveItemChanceSet;
          // One ItemPack is reused for every entry; its values are read right after each
          // successful TryGetItem.
          var itemPack = new ItemPack();
          items.Shuffle();

          // Each shuffled chance entry is tried once, and only entries whose TryGetItem succeeds
          // add items.
          foreach (var item in items)
          {
            if (item.TryGetItem(itemPack))
            {
              storage.AddItem(itemPack.ItemId, itemPack.ItemCount);
            }
          }
        }

        c.Created = true;
        c.Locked = true;
      }

      return true;
    }

    /// <summary>
    /// Only grows the safe storage's size and column count up to the workshop table values and
    /// never shrinks them. It returns false when there is no safe chest or storage.
    /// </summary>
    public bool ConvertSafeStorage()
    {
      var safeChest = GetChest(Chest.SafeChestId);
      if (safeChest != null)
      {
        var safeStorage = safeChest.Storage;
        if (safeStorage != null)
        {
          if (safeStorage.Count < WorkshopChestSizes[Chest.SafeChestId])
          {
            safeStorage.Resize(WorkshopChestSizes[Chest.SafeChestId]);
          }

          if (safeStorage.ColumnCount < WorkshopChestColumns[Chest.SafeChestId])
          {
            safeStorage.ColumnCount = WorkshopChestColumns[Chest.SafeChestId];
          }

          return true;
        }
      }

      return false;
    }

    #endregion
    #endregion
  }
}
