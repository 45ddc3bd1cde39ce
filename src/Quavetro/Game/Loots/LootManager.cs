/*
 * Keeps dropped loot for a game session, grouped by location, and saves it to and loads it from a
 * versioned loot file. Each LootGroup is keyed by its location cast to int, and every Loot lives
 * in one group. Drop requests become packs, then Loot entries, then scene objects under one shared
 * container; in multiplayer a Pack drop is handed to the multiplayer layer instead. A timer in
 * Update ages the loot every minute and removes dead entries. After a session loads, older loot
 * files are converted to pack-based loot. LootPack separately rolls a random set of items from
 * chance entries.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Engine.Common;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Items;
using Quavetro.Game.Packs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Random = UnityEngine.Random;

namespace Quavetro.Game.Loots
{
    using Item = Quavetro.Game.Settings.Item;

    /// <summary>
    /// Acts as the parent of its groups: Add sets each group's Parent to this manager and Remove or
    /// Clear resets it, so a group can belong to only one manager at a time.
    /// </summary>
    public class LootManager : SessionData, IEnumerable<LootGroup>
    {
        public const string FileName = "Loot.txt";
        public const uint FileVersion = 4;
        /// <summary>
        /// Seconds of accumulated frame time between two loot updates in Update.
        /// </summary>
        public const float UpdatePeriod = 60;

        /////////////////////////////////////////
        protected System.Collections.Generic.Dictionary<int, LootGroup> mGroups = new System.Collections.Generic.Dictionary<int, LootGroup>();
        protected GameObject container; 
        /// <summary>
        /// Reused scratch list for dead loot, so no list is allocated on each update.
        /// </summary>
        private List<Loot> mTempList = new List<Loot>();
        /// <summary>
        /// Number of groups to read back in Load; set by ReadData and reset by Expose.
        /// </summary>
        private int mGroupCount;
        private readonly GameBalance mGameBalance;
        protected float updateTime = 0;

        public LootManager(GameBalance theGameBalance)
        {
            mGameBalance = theGameBalance;
        }

        IEnumerator<LootGroup> IEnumerable<LootGroup>.GetEnumerator()
        {
            return mGroups.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mGroups.Values.GetEnumerator();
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
            if (container != null)
            {
                UnityEngine.Object.Destroy(container);
            }
            container = null;
        }

        public override void Expose()
        {
            base.Expose();
            // Clears the stored count so a later Load without a fresh header reads no groups.
            mGroupCount = 0;
        }

        public override IEnumerator AsyncGenerator()
        {
            yield return base.AsyncGenerator();
        }

        public override void ReadData(Engine.Storage.BlockReader reader)
        {
            mLoadedFileVersion = reader.ReadUInt();
            // Files of version 2 or lower store the group count before the safe flag, and newer
            // files store it after, so the read order depends on the version.
            if (mLoadedFileVersion <= 2)
            {
                mGroupCount = reader.ReadInt();
                ReadSafeFlag(reader);
            }
            else
            {
                ReadSafeFlag(reader);
                mGroupCount = reader.ReadInt();
            }
        }

        public override void WriteData(Engine.Storage.BlockWriter writer)
        {
            base.WriteData(writer);
            writer.Write(mGroups.Count);
        }


        public override void Load(StreamReader theReader)
        {
            // Groups are cleared first so loading replaces the current loot rather than merging
            // with it.
            mGroups.Clear();
            base.Load(theReader);

            // Any exception stops reading at the failing group and is only logged, so the groups
            // loaded before it stay in the manager.
            try
            {
                for (int i = 0; i < mGroupCount; i++)
                {
                    LootGroup group = new LootGroup();
                    // Each group is given the file version so it can parse its own older layouts.
                    group.FileVersion = mLoadedFileVersion;
                    group.Load(theReader);
                    Add(group);
                }
            }
            catch (Exception exception)
            {
                Debug.Log(exception.Message);
            }
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);

            try
            {
                foreach (LootGroup group in mGroups.Values)
                {
                    group.Save(theWriter);
                }
            }
            catch (Exception exception)
            {
                Debug.Log(exception.Message);
            }
        }

        public override void OnSessionLoaded(IGameSession theGameSession)
        {
            // Conversion must run before UpdateData so groups refresh their data from the
            // converted loot.
            Convert();
            UpdateData();
        }

        public void Update(float theDelta)
        {
            // Nothing ages without a session, and multiplayer sessions return here before the
            // timer is advanced.
            if (mGameSession == null)
            {
                return;
            }

            if (mGameSession.IsMultiplayer)
            {
                return;
            }

            // Frame deltas add up until they reach UpdatePeriod; each loot then receives the whole
            // accumulated time, for example 60.2 seconds after frames of 0.7 seconds, and the
            // timer returns to zero.
            updateTime += theDelta;
            if (updateTime >= UpdatePeriod)
            {
                if (mGameSession.IsMultiplayer)
                {
                    foreach (LootGroup group in mGroups.Values)
                    {
                        foreach (Loot loot in group)
                        {
                            loot.Update(updateTime);
                            if (!loot.IsLive)
                                mGameSession.Multiplayer.RemoveLoot(loot);
                        }
                    }
                }
                else
                {
                    foreach (LootGroup group in mGroups.Values)
                    {
                        mTempList.Clear();

                        // Dead loot is only collected during enumeration, because removing it from
                        // the group inside the foreach would modify the collection being
                        // enumerated.
                        foreach (Loot loot in group)
                        {
                            loot.Update(updateTime);
                            if (!loot.IsLive)
                                mTempList.Add(loot);
                        }

                        for (int i = mTempList.Count, j = 0; j < i; j++)
                        {
                            Loot loot = mTempList[j];
                            // Loot that was instantiated has its scene object destroyed before it
                            // leaves the group, so no orphaned object stays in the scene.
                            if (loot.Behaviour)
                            {
                                UnityEngine.Object.Destroy(loot.Behaviour.gameObject);
                            }
                            group.Remove(loot);
                        }
                    }

                    // Cleared again so the scratch list holds no loot references between updates.
                    mTempList.Clear();
                }                
                updateTime = 0;
            }
        }

        public bool Contains(Location theLocation)
        {
            return mGroups.ContainsKey((int)theLocation);
        }

        public bool Add(LootGroup theGroup)
        {
            // A group that already has a parent is rejected, which keeps it from being shared by
            // two managers.
            if (!ReferenceEquals(theGroup.Parent, null))
            {
                Debug.LogWarning("Group already added");
                return false;
            }

            // Only one group is allowed per location, since the dictionary key is the location.
            if (Contains(theGroup.Location))
            {
                Debug.LogWarning("Duplicate Stone Group id");
                return false;
            }

            ((IChild)theGroup).Parent = this;
            mGroups.Add((int)theGroup.Location, theGroup);
            return true;
        }

        public bool Remove(LootGroup theGroup)
        {
            // Only a group owned by this manager can be removed; the parent is cleared only after
            // the dictionary entry is gone.
            if (!ReferenceEquals(theGroup.Parent, this))
            {
                return false;
            }

            if (!mGroups.Remove((int)theGroup.Location))
            {
                return false;
            }

            ((IChild)theGroup).Parent = null;
            return true;
        }

        public void Clear()
        {
            Debug.Log("LootManager clear!");
            // Each group is disposed and detached before the dictionary is emptied.
            foreach (LootGroup group in mGroups.Values)
            {
                group.Dispose();
                ((IChild)group).Parent = null;
            }

            mGroups.Clear();
        }

        public LootGroup AddGroup(Location theLocation)
        {
            // Returns null for a location that already has a group instead of replacing it.
            if (Contains(theLocation))
            {
                return null;
            }

            LootGroup group = new LootGroup();
            ((IOwnerId<Location>)group).Id = theLocation;
            if (!Add(group))
            {
                return null;
            }

            return group;
        }

        public LootGroup GetGroup(Location theLocation)
        {
            LootGroup group = null;
            mGroups.TryGetValue((int)theLocation, out group);
            return group;
        }

        public Loot AddLoot(Location theLocation)
        {
            // Gets the location's group or creates it, so callers can add loot to any location
            // without preparing a group first.
            LootGroup group = GetGroup(theLocation);
            if (group == null)
            {
                group = AddGroup(theLocation);
                if (group == null)
                {
                    return null;
                }
            }

            return group.AddLoot();
        }

        /// <summary>
        /// Same get-or-create path, but the group adds the loot under the given id.
        /// </summary>
        public Loot AddLoot(Location theLocation, int theLootId)
        {
            LootGroup group = GetGroup(theLocation);
            if (group == null)
            {
                group = AddGroup(theLocation);
                if (group == null)
                {
                    return null;
                }
            }

            return group.Add(theLootId);
        }

        public bool RemoveLoot(Location theLocation, Loot theLoot)
        {
            LootGroup group = GetGroup(theLocation);
            if (group == null)
            {
                return false;
            }

            return group.Remove(theLoot);
        }

        public bool RemoveLoot(Location theLocation, int theLootId)
        {
            LootGroup group = GetGroup(theLocation);
            if (group == null)
            {
                return false;
            }

            return group.Remove(theLootId);
        }

        public bool TryGetLoot(Location theLocation, int theLootId, out Loot theLoot)
        {
            theLoot = null;

            LootGroup group = GetGroup(theLocation);
            if (group == null)
            {
                return false;
            }

            return group.TryGetLoot(theLootId, out theLoot);
        }

        /// <summary>
        /// Creates the shared parent object lazily on first use and reuses it until Dispose
        /// destroys it.
        /// </summary>
        public GameObject GetContainer()
        {
            if (container != null)
                return container;
            container = new GameObject("LootContainer");
            return container;
        }

        public GameObject Instatiate(Loot theLoot)
        {
            // Loot without a prefab name has nothing to show and gets no scene object.
            if ((theLoot == null) || string.IsNullOrEmpty(theLoot.PrefabName))
            {
                return null;
            }

            GameObject parent = GetContainer();
            GameObject gameObject = Utility.CreateInstance(theLoot.PrefabName, parent);
            if (gameObject == null)
            {
                Debug.LogWarningFormat("Can't instantiate prefab '{0}'", theLoot.PrefabName);
                return null;
            }

            gameObject.name = theLoot.PrefabName;
            // The behaviour component is optional; when present it is bound to this loot.
            LootBehaviour lootBehaviour = gameObject.GetComponent<LootBehaviour>();
            if (lootBehaviour != null)
            {
                lootBehaviour.Initialize(theLoot);
            }

            gameObject.layer = theLoot.Layer;
            gameObject.transform.position = theLoot.Position;
            return gameObject;
        }

        /// <summary>
        /// Returns false only when the location has no group; each loot in the group is
        /// instantiated, and failures of single loot are only logged.
        /// </summary>
        public bool Instatiate(Location theLocation)
        {
            LootGroup group = null;
            mGroups.TryGetValue((int)theLocation, out group);
            if (group == null)
            {
                return false;
            }

            foreach (Loot loot in group)
            {
                Instatiate(loot);
            }

            return true;
        }

        /// <summary>
        /// Adds a new loot entry at the location, fills it from the pack, and builds its scene
        /// object.
        /// </summary>
        public GameObject Create(Location theLocation, Pack thePack, Vector2 thePosition, int theViewSet, int theLayer)
        {
            Loot loot = AddLoot(theLocation);
            loot.Set(thePack, thePosition, theViewSet, theLayer);
            return Instatiate(loot);
        }

        public GameObject Drop(Location theLocation, Item theItem, int theItemCount, Vector3 thePosition, int theViewSet = 0, int theLayer = 9)
        {
            // The Vector3 position turns into a Vector2 when passed on, so its z value is dropped.
            if (theItem == null || mGameSession == null)
                return null;

            // Wraps the item and count in a new pack so it follows the same path as a pack drop.
            Pack pack = mGameSession.Packs.Create(theItem.Id, theItemCount, "NULL");
            return Drop(theLocation, pack, thePosition, theViewSet, theLayer);
        }

        public GameObject Drop(Location theLocation, Pack thePack, Vector2 thePosition, int theViewSet = 0, int theLayer = 9)
        {
            if (thePack == null)
            {
                return null;
            }

            // Only a single-player session creates loot here; in multiplayer the drop goes to the
            // multiplayer layer, and this method returns null because it creates no object.
            if (Kernel.GameSession.IsMultiplayer == false)
                return Create(theLocation, thePack, thePosition, theViewSet, theLayer);

            Kernel.Multiplayers.DropLoot(theLocation, thePosition, thePack, theLayer, theViewSet);
            return null;
        }

        public GameObject Drop(Location theLocation, string thePackId, Vector3 thePosition, int theViewSet = 0, int theLayer = 9)
        {
            IGameSession session = GameSession;
            if (session == null)
            {
                return null;
            }

            // An unknown pack id ends the drop with null.
            Pack pack = session.Packs[thePackId];
            if (pack == null)
            {
                return null;
            }

            return Drop(theLocation, pack, thePosition, theViewSet, theLayer);
        }

		public void Drop(Location theLocation, IEnumerable<ItemPack> thePacks, Vector2 thePos, int theViewSet = 0, int theLayer = 9)
		{
			Vector2 _pos = thePos;
			foreach (ItemPack pack in thePacks)
			{
				// Each item is scattered along x only: Random.Range(0, 10) yields 0 to 9, so the
				// offset is -0.5 to 0.4; for example x = 3 with a roll of 7 gives 3 + (7 - 5) / 10
				// = 3.2, while y stays the same.
				_pos.x = thePos.x + (Random.Range(0, 10) - 5)/10f;
				DropItem(theLocation, pack.ItemId, pack.ItemCount, _pos, theViewSet, theLayer);
			}
		}

		public void Drop(int level, Location theLocation, IEnumerable<ItemChanceLevel> drop, Vector2 thePos, int theViewSet = 0, int theLayer = 9)
		{
			var itemRareFilter = DropItemsFilters.CreateRareFilter(mGameBalance);
			var levelFilter = DropItemsFilters.CreateFilterByLevel();
			var itemTypeFilter = DropItemsFilters.CreateFilterByType(mGameBalance);

			// The item set is borrowed from a pool and returned after the drop, so it must not be
			// kept past this method.
			ItemSet _filterItems = ItemSetPool.Singleton.Allocate();
			// Only entries that pass the level filter for the given level are dropped.
			_filterItems.Fill(drop, item => levelFilter((ItemChanceLevel)item, level));

			Drop(theLocation, _filterItems, thePos, theViewSet, theLayer);

			ItemSetPool.Singleton.Free(_filterItems);
		}

        public GameObject DropItem(Location theLocation, string theItemId, int theItemCount, Vector2 thePosition, int theViewSet = 0, int theLayer = 9)
        {
            // Unknown item ids are ignored with null; the Vector2 position becomes a Vector3 with
            // z = 0 for the item overload.
            Item item = mGameBalance.Items.Get(theItemId);
            if (item == null)
            {
                return null;
            }

            return Drop(theLocation, item, theItemCount, thePosition, theViewSet, theLayer);
        }

        public void UpdateData()
        {
            foreach (LootGroup group in this)
            {
                group.UpdateData();
            }
        }

        /////////////////////////////////////////
        protected bool Convert()
        {
            // Returns false when the loaded file already has the current version, so no conversion
            // runs.
            if (!IsFileVersionDefferent)
            {
                return false;
            }

            // Loot from files of version 3 or lower held an item id and count; each entry is
            // rewritten to point to a newly created pack, with its view set reset to 0 and its
            // position and layer kept.
            if (LoadedFileVersion <= 3)
            {
                GameSession.Packs.SafeFlag = Engine.Storage.SafeDataBlock.SafeFlags.Correct;
                foreach (LootGroup group in this)
                {
                    foreach (Loot loot in group)
                    {
                        ILoot03 l = loot;
                        var pack = GameSession.Packs.Create(l.ItemId, l.ItemCount, "NULL");
                        // Loot whose item cannot be made into a pack keeps its old data.
                        if (pack == null)
                            continue;
                        loot.Set(pack.Id, loot.Position, 0, loot.Layer);
                    }
                }
            }

            return true;
        }
    }
    
    /// <summary>
    /// Holds item ids mapped to rolled counts, built at random from chance entries.
    /// </summary>
    public class LootPack : IEnumerable<KeyValuePair<string, int>>
    {
        private readonly System.Collections.Generic.Dictionary<string, int> mLoots = new System.Collections.Generic.Dictionary<string, int>();

        public LootPack() { }
        
        public LootPack(IEnumerable<ItemChance> theList)
        {
            FillPack(theList);
        }

        IEnumerator<KeyValuePair<string, int>> IEnumerable<KeyValuePair<string, int>>.GetEnumerator()
        {
            return mLoots.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mLoots.GetEnumerator();
        }

        public void FillPack(IEnumerable<ItemChance> theEnumerable)
        {
            // Works on a copy, so the caller's sequence is not reordered.
            var _list = theEnumerable.ToList();
            _list.Shuffle();

            mLoots.Clear();

            foreach (var item in _list)
            {
                // The integer Random.Range excludes its upper bound, so the roll is 1 to 99: a
                // chance of 100 always passes, a chance of 0 never does, and a chance of 30 passes
                // on rolls 1 to 30.
                var _chance = Random.Range(1, 100);
                // When an item id appears more than once, only the first entry that passes in the
                // shuffled order is kept, with its count rolled once.
                if ( ( _chance <= item.Chance) && !mLoots.ContainsKey(item.ItemId))
                    mLoots.Add( item.ItemId, item.ItemCount.GetValue() );
            }
        }
    }
}
