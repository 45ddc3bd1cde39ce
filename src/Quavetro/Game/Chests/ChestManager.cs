/*
 * Session data that keeps one chest Group per Location, keyed by the location cast to int. A new
 * session builds, for each of the four lands, a workshop group and a grave group. Saving writes
 * the group count through WriteData and each group through Save. Loading reads that count in
 * ReadData and then reads that many groups in Load, so ReadData must run before Load. After
 * loading, version 1 data is converted and every grave gets its chests. The remaining methods look
 * up chests, rob them, and spread item drops over them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;


using Engine;
using Engine.Common;
using Engine.Storage;

using Quavetro.Game.Base;
using Quavetro.Game.Items;
using Quavetro.Game.Session;
using Quavetro.Game.Storages;
using Quavetro.Game.Utils;
using System.Linq;

namespace Quavetro.Game.Chests
{
  #region class ChestManager

  public class ChestManager : SessionData,
    IEnumerable<Group>
  {
    #region variables

    private readonly System.Collections.Generic.Dictionary<int, Group> mGroups = new System.Collections.Generic.Dictionary<int, Group>();
    /// <summary>
    /// Holds the count read by ReadData for Load to use. Expose and Clear reset it, but Add and
    /// Remove do not change it.
    /// </summary>
    private int mGroupCount = 0;

    private readonly GameBalance mGameBalance;

    /// <summary>
    /// Lands are fetched by index 0 to 3 through Base.Lands.Get.
    /// </summary>
    private const int LandCount = 4;
    #endregion

    #region constructor
    public ChestManager(GameBalance theGameBalance)
    {
      mGameBalance = theGameBalance;
    }
    #endregion

    #region file values

    public const string FileName = @"Chests.txt";
    /// <summary>
    /// Data loaded with version 1 has ConvertSafeStorage applied to each group in OnSessionLoaded.
    /// </summary>
    public const uint FileVersion = 2;
    #endregion

    #region properties
    public GameBalance GameBalance => mGameBalance;
    /// <summary>
    /// Yields null for a location that has no group.
    /// </summary>
    public Group this[Location theLocation] => GetGroup(theLocation);
    public int Count => mGroups.Count;
    #endregion

    #region IEnumerable<Group>
    IEnumerator<Group> IEnumerable<Group>.GetEnumerator() => mGroups.Values.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => mGroups.Values.GetEnumerator();
    #endregion

    #region SessionData

    #region file values
    public override uint GetFileVersion()
    {
      return FileVersion;
    }

    public override string GetFileName()
    {
      return FileName;
    }
    #endregion

    public override void Dispose()
    {
      Clear();
    }

    /// <summary>
    /// With the count at zero, Load adds no groups unless ReadData sets the count afterwards.
    /// </summary>
    public override void Expose()
    {
      base.Expose();

      mGroupCount = 0;
    }

    /// <summary>
    /// Every workshop and grave location must be new here. AddGroup returns null for a location
    /// that is already present.
    /// </summary>
    public override IEnumerator AsyncGenerator()
    {
      yield return base.AsyncGenerator();

      for (int i = 0; i < LandCount; i++)
      {
        Land land = Base.Lands.Get(i);
        Location location = Base.Lands.GetWorkshop(land);
        Group group =  AddGroup(location);
        group.CreateWorkshopChests();



        location = Base.Lands.GetGrave(land);
        group = AddGroup(location);
        group.CreateGraveChests();
      }

      yield return null;
    }

    public override void ReadData(BlockReader reader)
    {
      base.ReadData(reader);

      mGroupCount = reader.ReadInt();
    }

    public override void WriteData(BlockWriter writer)
    {
      base.WriteData(writer);

      // The live group count is written, so it matches the number of groups Save writes.
      writer.Write(mGroups.Count);
    }

    public override void Load(StreamReader theReader)
    {
      base.Load(theReader);

      // A loaded group whose location is already present is dropped, because Add returns false for
      // it.
      for (int i = 0; i < mGroupCount; i++)
      {
        Group group = new Group();
        group.Load(theReader);
        Add(group);
      }
    }

    public override void Save(StreamWriter theWriter)
    {
      base.Save(theWriter);

      foreach (Group group in mGroups.Values)
        group.Save(theWriter);
    }

    public override void OnSessionLoaded(IGameSession theGameSession)
    {
      base.OnSessionLoaded(theGameSession);

      if (LoadedFileVersion == 1)
      {
        foreach (var group in mGroups.Values)
        {
          group.ConvertSafeStorage();
        }
      }

      // make sure we always have chests for the graves
      for (int i = 0; i < LandCount; i++)
      {
        var land = Base.Lands.Get(i);
        // add chests for the grave site
        var location = Base.Lands.GetGrave(land);
        var group = GetGroup(location);
        if (group == null) group = AddGroup(location);

        // A grave group that has no chest with id 0 gets its grave chests created. A group that
        // already has chest 0 is left as it is.
        if (group.GetChest(0) == null)
        { 
          group.CreateGraveChests();
        }
      }
    }

    #endregion

    #region functions

    #region add / remove

    public bool Contains(Location theLocation)
    {
      return mGroups.ContainsKey((int)theLocation);
    }

    /// <summary>
    /// Rejects a location that is already present and a group that already has a manager. Otherwise
    /// it stores the group and makes this manager its parent.
    /// </summary>
    public bool Add(Group theGroup)
    {
      if (Contains(theGroup.Location) || 
        (theGroup.ChestManager != null)) return false;

      mGroups.Add((int)theGroup.Location, theGroup);
      ((IChild)theGroup).Parent = this;

      return true;
    }

    /// <summary>
    /// Works only for a group owned by this manager and still in the map. Otherwise it returns
    /// false and leaves the group as it is.
    /// </summary>
    public bool Remove(Group theGroup)
    {
      if (!ReferenceEquals(theGroup.ChestManager, this) || 
        !mGroups.Remove((int)theGroup.Location)) return false;

      ((IChild)theGroup).Parent = null;

      return true;
    }

    /// <summary>
    /// Each group is disposed and detached before the map is emptied. Dispose relies on this
    /// method.
    /// </summary>
    public void Clear()
    {
      foreach (Group group in mGroups.Values)
      {
        group.Dispose();
        ((IChild)group).Parent = null;
      }
      mGroups.Clear();
      mGroupCount = 0;
    }
    #endregion

    #region groups

    /// <summary>
    /// Returns null for an existing location. The id is set before Add because Add keys the group
    /// by its Location.
    /// </summary>
    public Group AddGroup(Location theLocation)
    {
      if (Contains(theLocation)) return null;

      var group = new Group();
      ((IOwnerId<Location>)group).Id = theLocation;

      Add(group);

      return group;
    }

    public Group GetGroup(Location theLocation)
    {
      Group group = null;
      mGroups.TryGetValue((int)theLocation, out group);

      return group;
    }
    #endregion

    #region chests
    /// <summary>
    /// Needs an existing group, unlike CreateChest, which builds a missing group.
    /// </summary>
    public Chest AddChest(Location theLocation)
    {
      var group = GetGroup(theLocation);
      if (group == null) return null;

      return group.AddChest();
    }

    /// <summary>
    /// Gives null when there is no session or storage manager.
    /// </summary>
    public Chest CreateChest(Location theLocation)
    {
      if ((mGameSession == null) || (mGameSession.Storages == null)) return null;

      var group = GetGroup(theLocation);
      if (group == null)
      {
        group = AddGroup(theLocation);
        if (group == null) return null;
      }

      var chest = group.CreateChest();

      return chest;
    }

    /// <summary>
    /// Gives null when there is no session, no group, or no chest with that id.
    /// </summary>
    public Chest GetChest(Location theLocation, ushort theChestId)
    {
      if (mGameSession == null) return null;

      var group = GetGroup(theLocation);
      if (group == null) return null;

      return group.GetChest(theChestId);
    }

    /// <summary>
    /// Every chest except the safe chest is robbed by the given fraction, which defaults to 1.
    /// </summary>
    public void RobChests(Location theLocation, float theFraction = 1f)
    {
      Group chestGroup = GetGroup(theLocation);
      if (chestGroup == null)
        return;

      foreach (var chest in chestGroup)
      {
        if (chest.Id == Chest.SafeChestId) continue;
        chest.RobChest(theFraction);
      }
    }

    /// <summary>
    /// For each chance that yields a pack, created non-safe chests are filled first, walking from
    /// the last index down to 1. AddItem returns how many items it took. Example: for a pack of 10,
    /// chest 3 takes 4 and chest 2 takes 6, so chest 1 gets nothing. Only items still left over go
    /// into chests that are not created yet.
    /// </summary>
    public void AddItems(Location theLocation, List<ItemChance> theList)
    {
      var group = GetGroup(theLocation);
      if (group == null) return;

      var itemPack = new ItemPack();
      foreach (ItemChance c in theList)
      {
        if (c.TryGetItem(itemPack))
        {
          for (ushort i = (ushort)(group.Count - 1); i > 0; i--)
          {
            Chest theChest = group[i];
            // Once the pack is used up, the remaining iterations do nothing.
            if (theChest == null || itemPack.ItemCount <= 0) continue;

            if (theChest.Id != Chest.SafeChestId && theChest.Created)
            {
              int theFilled = theChest.Storage.AddItem(itemPack.ItemId, itemPack.ItemCount);
              itemPack.ItemCount -= theFilled;
            }
            
          }

          if (itemPack.ItemCount > 0)
          {
            // create new chest or add items to unallocated chest
            for (ushort i = (ushort)(group.Count - 1); i > 0; i--)
            {
              Chest theChest = group[i];
              if (theChest == null || itemPack.ItemCount <= 0) continue;

              if (theChest.Id != Chest.SafeChestId && theChest.Created == false)
              {
                // The chest becomes created before the fill, whatever amount AddItem then takes.
                theChest.Created = true;
                int theFilled = theChest.Storage.AddItem(itemPack.ItemId, itemPack.ItemCount);
                itemPack.ItemCount -= theFilled;
              }
            }
          }
        }
      }
    }
    #endregion
    #endregion
  }
  #endregion
}
