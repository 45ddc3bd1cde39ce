/*
 * Keeps the game's wild creatures organised as one group per map location, with lookup tables for
 * creatures and troops by id, and saves this to a data file through the location container base.
 * Groups come from two sources. A fresh session builds them in AsyncGenerator, one per fauna grid,
 * and a loaded one reads them back from the file; if the file or fauna balance version changed,
 * the loaded troops are regenerated. While a session runs, a scene updater object exists, Update
 * ticks groups on a fixed one-second step and HourUpdate hands game hours to groups in a
 * coroutine. Other methods spawn temporary troops, force pending troops to be born, start hordes
 * and launch the dragon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage;
using UnityEngine;


namespace Quavetro.Game.Fauna
{
    public class FaunaManager : LocationContainer<Group>, IFaunaManager
    {
        /// <summary>
        /// Persisted creature level; changes go through the CreaturesLevel setter so every group is
        /// updated.
        /// </summary>
        int mCreaturesLevel = 0;
        /// <summary>
        /// Next candidate ids for GetUniqueCreatureId and GetUniqueTroopId; reset to 0 by Clear and
        /// Expose.
        /// </summary>
        int mNewCreatureId = 0;
        int mNewTroopId = 0;

        /// <summary>
        /// True while AsyncHourUpdate is running; HourUpdate then adds to mHourDelta instead of
        /// starting a second coroutine.
        /// </summary>
        bool mHourCorutineRun = false;
        /// <summary>
        /// Holds one more than the hours deferred while a coroutine ran, so a value of 1 means
        /// nothing is pending.
        /// </summary>
        int mHourDelta = 1;

        /// <summary>
        /// Fauna balance version the current troops were generated with; saved with the file and
        /// compared on load.
        /// </summary>
        uint mSettingsVersion = 0;

        readonly GameSystem mGameSystem = null;
        readonly CoroutineManager mCoroutines = null;
        readonly System.Collections.Generic.Dictionary<int, Creature> mCreatureMap = new System.Collections.Generic.Dictionary<int, Creature>();
        readonly System.Collections.Generic.Dictionary<int, Troop> mTroopMap = new System.Collections.Generic.Dictionary<int, Troop>();

        public FaunaGridContainer Grids { get; } = new FaunaGridContainer();
        public FaunaUpdater Updater { get; private set; }

        public HavenContainer HolesContainer { get; set; }

        public FaunaManager(GameBalance theGameBalance, GameSystem theGameSystem, CoroutineManager theCoroutines)
            : base(FileName)
        {
            GameBalance = theGameBalance;
            mGameSystem = theGameSystem;
            mCoroutines = theCoroutines;
        }

        public int CreaturesLevel
        {
            get { return mCreaturesLevel; }
            
            set {
                // The level is pushed to the groups only on a real change, so setting the same
                // value again does nothing.
                if (mCreaturesLevel != value) {
                    mCreaturesLevel = value;
                    UpdateCraturesLevel();
                }
            }
        }

        public GameBalance GameBalance { get; }

        public bool IsVersionDifferent {
            // True when the file was saved with a format other than FileVersion; OnSessionLoaded
            // then regenerates troops.
            get { return !(mLoadedFileVersion == FileVersion); }
        }
        public bool IsSettingsVersionDifferent {
            get { return !(mSettingsVersion == GameBalance.Fauna.FileVersion); }
        }

        public const string FileName = "Enemy.txt";
        public const uint FileVersion = 6;

        public override uint GetFileVersion()
        {
            return FileVersion;
        }

        public override string GetFileName()
        {
            return FileName;
        }

        /// <summary>
        /// Tears down the lookup tables, the grids and the scene updater after the base container
        /// is disposed.
        /// </summary>
        public override void Dispose() {
            base.Dispose();

            mCreatureMap.Clear();
            mTroopMap.Clear();
            if (Grids != null) Grids.Dispose();

            DestroyUpdater();
        }

        public override void Expose()
        {
            base.Expose();
            Grids.Expose();
            mNewCreatureId = 0;
            mNewTroopId = 0;

            mHourCorutineRun = false;
            mHourDelta = 1;
        }

        /// <summary>
        /// Empties both id tables and restarts id allocation from 0, in addition to the base reset.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            mCreatureMap.Clear();
            mTroopMap.Clear();
            mNewCreatureId = 0;
            mNewTroopId = 0;
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            // A string slot is read and discarded. Fields must stay in the same order WriteData
            // writes them: string, creature level, settings version.
            reader.ReadString();
            reader.TryRead(out mCreaturesLevel);
            reader.TryRead(out mSettingsVersion);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            // Writes an empty string into the slot that ReadData skips, keeping the two layouts
            // aligned.
            writer.Write(string.Empty);
            writer.Write(mCreaturesLevel);
            writer.Write(mSettingsVersion);
        }

        public override void Load(StreamReader theReader)
        {
            // Clearing first ensures no creature or troop from a previous load stays registered or
            // blocks an id.
            Clear();
            base.Load(theReader);
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);
        }

        public override bool Load()
        {
            // Fauna grids are loaded before the groups themselves are read.
            Grids.Load();

            return base.Load();
        }

        protected override void BeforeLoadItem(Group theGroup)
        {
            // Gives each group this manager as its troop registrator, plus the file version the
            // data was saved with.
            theGroup.TroopRegistrator = this;
            theGroup.FileVersion = mLoadedFileVersion;
        }

        public override void OnSessionLoaded(IGameSession theGameSession)
        {
            base.OnSessionLoaded(theGameSession);
            // Troops are rebuilt from the current balance when either the save format or the fauna
            // settings version changed; the group data state is refreshed in both cases.
            if (IsVersionDifferent == true || IsSettingsVersionDifferent == true) {
                RegenerateTroops();
            }
            UpdateDataState();
        }

        public override void OnStartSession(IGameSession theGameSession)
        {
            CreateUpdater();
        }

        public override void OnStopSession(IGameSession theGameSession)
        {
            DestroyUpdater();
        }

        public override IEnumerator AsyncGenerator()
        {
            // Runs the base generation, then creates one group per fauna grid and fills it with
            // troops, yielding a frame per grid so generation is spread over frames.
            yield return base.AsyncGenerator();
            Grids.Load();

            // Records the balance version used, so a later load with the same settings skips
            // regeneration.
            mSettingsVersion = GameBalance.Fauna.FileVersion;
            yield return null;

            int anIndex = 0; 
            while (anIndex < Grids.Count) {
                FaunaGrid aGrid = Grids[anIndex];
                Location aLocation = aGrid.Location;

                Group aGroup = AddGroup(aLocation);
                if (aGroup != null) {
                    aGroup.GenerateTroops();
                }

                yield return null;
                anIndex++;
            }
        }

        public void CreateUpdater()
        {
            // Only one updater exists at a time; it is created on session start and parented under
            // the game system object when one is available.
            if (Updater == null) {
                var aUpdater = new GameObject("FaunaUpdater");

                aUpdater.AddComponent<FaunaUpdater>();

                Updater = aUpdater.GetComponent<FaunaUpdater>();

                if (mGameSystem != null) {
                    aUpdater.transform.parent = mGameSystem.SystemObject.transform;
                }
            }
        }

        public void DestroyUpdater()
        {
            if (Updater != null) {
                // Destroys the updater's GameObject and clears the reference, so CreateUpdater can
                // build a new one.
                UnityEngine.Object.Destroy(Updater.gameObject);
                Updater = null;
            }
        }

        public void UpdateDataState()
        {
            for (int i = 0; i < Count; ++i) {
                Group aGroup = GetByIndex(i);
                if (aGroup == null) continue;

                aGroup.UpdateDataState();
            }
        }

        private void RegenerateTroops()
        {
            // Stamps the current balance version first, then lets every group rebuild its troops.
            mSettingsVersion = GameBalance.Fauna.FileVersion;
            foreach (Group aGroup in this) {
                aGroup.GenerateTroops();
            }
        }

        public void Update(float theDelta) {
            
            UpdateData(theDelta);
        }

        public void HourUpdate(int theHours) {
            // Hours that arrive while an hour coroutine runs are queued. Example: during a run
            // HourUpdate(2) makes mHourDelta 3; the next call HourUpdate(1) starts a coroutine for
            // 3 - 1 + 1 = 3 hours and resets mHourDelta to 1.
            if (mHourCorutineRun == true) {
                mHourDelta += theHours;
                return;
            }
            mCoroutines.Start(AsyncHourUpdate(mHourDelta - 1 + theHours));
            mHourDelta = 1;
        }

        private IEnumerator AsyncHourUpdate(int theHours)
        {
            
            // Walks groups from the highest index down and waits for each group's hour update
            // before the next, then clears the running flag.
            mHourCorutineRun = true;
            for (int i = Count; i >= 0; --i) {
                Group aGroup = GetByIndex(i);
                if (aGroup == null) continue;

                yield return aGroup.HourUpdate(theHours);
            }

            mHourCorutineRun = false;
        }

        private const float sUpdateDataPeriod = 1f;
        /// <summary>
        /// Starting at the full period makes the first UpdateData call tick the groups at once.
        /// </summary>
        private float mTroopDataTime = sUpdateDataPeriod;

        /// <summary>
        /// Groups are always ticked with exactly one second, never the frame delta. A frame that
        /// ticks subtracts the period and adds no delta. Example with 0.4 s frames: tick (1 to 0),
        /// then 0.4, 0.8, 1.2, then tick leaving 0.2.
        /// </summary>
        private void UpdateData(float theDelta)
        {
            if (mTroopDataTime >= sUpdateDataPeriod) {
                mTroopDataTime -= sUpdateDataPeriod;

                for (int i = Count - 1; i >= 0; --i) {
                    Group aGroup = GetByIndex(i);

                    aGroup.Update(sUpdateDataPeriod);
                }
            }
            else {
                mTroopDataTime += theDelta;
            }
        }

        public Group GetGroup(Location theLocation)
        {
            return Get(theLocation);
        }

        public Group AddGroup(Location theLocation)
        {
            return CreateLocation(theLocation);
        }

        public bool RemoveGroup(Group theGroup)
        {
            return this.Remove(theGroup);
        }

        /// <summary>
        /// Returns null when the id is not registered.
        /// </summary>
        public Troop GetTroop(int theTroopId)
        {
            Troop aTroop;
            mTroopMap.TryGetValue(theTroopId, out aTroop);
            return aTroop;
        }

        public Creature GetCreature(int theCreatureId)
        {
            Creature aCreature;
            mCreatureMap.TryGetValue(theCreatureId, out aCreature);
            return aCreature;
        }

        /// <summary>
        /// Skips ids already in use, returns the first free one and moves the counter past it.
        /// Example: ids 0, 1 and 3 taken with counter 0 gives 2, then the next call skips 3 and
        /// gives 4.
        /// </summary>
        public int GetUniqueCreatureId()
        {
            while (mCreatureMap.ContainsKey(mNewCreatureId)) {
                ++mNewCreatureId;
            }
            return mNewCreatureId++;
        }

        /// <summary>
        /// A duplicate id is rejected with false and the existing entry is kept.
        /// </summary>
        public bool RegisterCreature(Creature theCreature)
        {
            if (mCreatureMap.ContainsKey(theCreature.Id)) {
                return false;
            }
            mCreatureMap.Add(theCreature.Id, theCreature);
            return true;
        }

        public bool UnregisterCreature(Creature theCreature)
        {
            return mCreatureMap.Remove(theCreature.Id);
        }

        /// <summary>
        /// Same scan as GetUniqueCreatureId, over the troop table.
        /// </summary>
        public int GetUniqueTroopId()
        {
            while (mTroopMap.ContainsKey(mNewTroopId)) {
                ++mNewTroopId;
            }
            return mNewTroopId++;
        }

        /// <summary>
        /// Returns false without replacing anything when a troop with this id is already
        /// registered.
        /// </summary>
        public bool RegisterTroop(Troop theTroop)
        {
            if (mTroopMap.ContainsKey(theTroop.Id)) {
                return false;
            }
            mTroopMap.Add(theTroop.Id, theTroop);
            return true;
        }

        public bool UnregisterTroop(Troop theTroop)
        {
            return mTroopMap.Remove(theTroop.Id);
        }

        public const string TempTroopID = "ID_TEMP_TROOP";

        public Troop CreateTemporaryTroop(Location theLocation, Vector2 thePosition, string theCreatureId, int theCreatureCount, string theTroopId = TempTroopID)
        {
            // An unknown creature id yields null before any group is created.
            Quavetro.Game.Settings.Creature aCreature = GameBalance.Creatures.Get(theCreatureId);
            if (aCreature == null) {
                return null;
            }

            // выбор провинции/карты/сражения - в которой появится стая/отряд
            Group aGroup = GetGroup(theLocation);
            if (aGroup == null) {
                aGroup = AddGroup(theLocation);
            }
            // точка спавна
            Troop aTroop = aGroup.CreateTroop(thePosition, theCreatureId, theCreatureCount);

            // The troop is marked temporary and born right away; invalidating the updater lets it
            // take the new troop into account.
            aTroop.Temporary = true;

            aTroop.BeBorn(); //= появляется

            if (Updater != null) {
                Updater.InvalidateState();
            }

            return aTroop;
        }

        /// <summary>
        /// Spawns a troop defined by a troop id at a given position, getting or creating the group
        /// for the location.
        /// </summary>
        public Troop CreateTemporaryTroop(Location theLocation, Vector2 thePosition, string theTroopId)
        {
            Group aGroup = GetGroup(theLocation);
            if (aGroup == null) {
                aGroup = AddGroup(theLocation);
            }
            Troop aTroop = aGroup.CreateTroop(thePosition, theTroopId);
            aTroop.Temporary = true;
            aTroop.BeBorn();


            if (Updater != null) {
                Updater.InvalidateState();
            }
        
            return aTroop;
        }

        /// <summary>
        /// Spawns a single troop at a randomly chosen grid point of the given level. If no point
        /// matches, nothing is spawned, but the updater is still invalidated.
        /// </summary>
        public void CreateTemporaryTroop(Location theLocation, int thePointLevel, string theTroopId)
        {
            Group aGroup = GetGroup(theLocation);
            if (aGroup == null) {
                aGroup = AddGroup(theLocation);
            }
            if (aGroup == null) {
                Debug.LogWarningFormat("Fauna group not found fo location {0}", theLocation);
                return;
            }
            FaunaGrid aGrid = aGroup.FaunaGrid;
            if (aGrid == null) {
                Debug.LogWarningFormat("Fauna grid not found fo location {0}", theLocation);
                return;
            }
            List<FaunaGridPoint> mFaunaGridPointFiltered = aGrid.Where(thePoint => (thePoint.Level == thePointLevel)).ToList();
            if (mFaunaGridPointFiltered.Count > 0) {
                // Range with integer bounds excludes the maximum, so the index is always within
                // the filtered list.
                FaunaGridPoint aPoint = mFaunaGridPointFiltered[UnityEngine.Random.Range(0, mFaunaGridPointFiltered.Count)];
                // In multiplayer the spawn is handed to the session's multiplayer layer instead of
                // creating the troop locally.
                if (mGameSession.IsMultiplayer == false) {
                    Troop aTroop = aGroup.CreateTroop(aPoint.Position, theTroopId);
                    aTroop.Temporary = true;
                    aTroop.BeBorn();
                }
                else {
                    mGameSession.Multiplayer.CreateTemporaryTroop(theLocation, aPoint.Position, theTroopId);
                }
            }

            if (Updater != null) {
                Updater.InvalidateState();
            }
        }

        /// <summary>
        /// Spawns one troop at every grid point of the given level, skipping null points, with the
        /// same single-player and multiplayer split as the single-point version.
        /// </summary>
        public void CreateTemporaryTroops(Location theLocation, int thePointLevel, string theTroopId)
        {
            Group aGroup = GetGroup(theLocation);
            if (aGroup == null) {
                aGroup = AddGroup(theLocation);
            }
            if (aGroup == null) {
                Debug.LogWarningFormat("Fauna group not found fo location {0}", theLocation);
                return;
            }
            FaunaGrid aGrid = aGroup.FaunaGrid;
            if (aGrid == null) {
                Debug.LogWarningFormat("Fauna grid not found fo location {0}", theLocation);
                return;
            }
            foreach (FaunaGridPoint aPoint in aGrid) {
                if (aPoint == null || aPoint.Level != thePointLevel) continue;
                if (mGameSession.IsMultiplayer == false) {
                    Troop aTroop = aGroup.CreateTroop(aPoint.Position, theTroopId);
                    aTroop.Temporary = true;
                    aTroop.BeBorn();
                }
                else {
                    mGameSession.Multiplayer.CreateTemporaryTroop(theLocation, aPoint.Position, theTroopId);
                }
            }

            if (Updater != null) {
                Updater.InvalidateState();
            }
        }

        /// <summary>
        /// Builds a troop from serialized data under id -1. Unlike the other overloads, it neither
        /// sets Temporary nor calls BeBorn.
        /// </summary>
        public Troop CreateTemporaryTroop(Location theLocation, string theTroopData)
        {
            Group aGroup = GetGroup(theLocation);
            if (aGroup == null) {
                aGroup = AddGroup(theLocation);
            }
            Troop aTroop = aGroup.CreateTroop(-1);
            aTroop.SetData(theTroopData);

            if (Updater != null) {
                Updater.InvalidateState();
            }
            return aTroop;
        }

        public void StartDestroyers(Location theLocation)
        {
            Group aGroup = GetGroup(theLocation);
            if (aGroup == null) {
                return;
            }
            foreach (Troop aTroop in aGroup) {
                // Only troops that target a castle, still have creatures and are not yet born are
                // started; the Borned check keeps a troop from being born twice.
                if (aTroop.IsTargetCastle() == true && aTroop.IsEmpty == false && aTroop.Borned == false) {
                    aTroop.BeBorn();
                }
            }
        }

        /// <summary>
        /// Births every non-empty, unborn troop in the location whose point level matches.
        /// </summary>
        public void ForceBirth(Location theLocation, int thePointLevel)
        {
            Group aGroup = GetGroup(theLocation);
            if (aGroup == null) {
                return;
            }
            foreach (Troop aTroop in aGroup) {
                if (aTroop.PointLevel == thePointLevel && aTroop.IsEmpty == false && aTroop.Borned == false) {
                    aTroop.BeBorn();
                }
            }
        }

        /// <summary>
        /// Same as the level-filtered overload, but for all non-empty, unborn troops in the
        /// location.
        /// </summary>
        public void ForceBirth(Location theLocation)
        {
            Group aGroup = GetGroup(theLocation);
            if (aGroup == null) {
                return;
            }
            foreach (Troop aTroop in aGroup) {
                if (aTroop.IsEmpty == false && aTroop.Borned == false) {
                    aTroop.BeBorn();
                }
            }
        }

        public void UpdateCraturesLevel()
        {
            // Passes the current creature level on to each group, called from the CreaturesLevel
            // setter.
            for (int i = Count - 1; i >= 0; --i) {
                Group aGroup = GetByIndex(i);
                aGroup.UpdateCreaturesLevel();
            }
        }

        public void StartHorde(Location location, int waveNumber)
        {
            Debug.Log("Horde start");
            // The wave is capped at 9, so the troop id keeps a single final digit. Example: wave 3
            // gives ID_4003, wave 12 gives ID_4009. One troop spawns on each level 12 grid point.
            var aWave = Math.Min(waveNumber, 9);

            CreateTemporaryTroops(location, 12, $"ID_400{aWave}");
        }

        public void LaunchDragon(string data = null, Player owner = null)
        {
            // Without an owner, the local session player owns the dragon.
            if (owner == null) owner = Kernel.GameSession.Actors.Player;
            Player aOwner = owner;
            const string cPrefabName = "[E]Dragon";
            GameObject aDragonObject = Utility.CreateInstance(cPrefabName);
            if (aDragonObject == null) return;

            aDragonObject.name = cPrefabName;

            DragonBehaviour aDragon = aDragonObject.GetComponent<DragonBehaviour>();
            if (aDragon == null) return;

            aDragon.Owner = owner;
            // A launch without data enables attack and resets the owner's charge time, and in
            // multiplayer sends the dragon's data on. With data, the dragon is called from it with
            // attack disabled and nothing is sent.
            if (data == null) {
                aDragon.IsAttackEnabled = true;
                aOwner.DragonChargeTime = 0f;

                aDragon.CallDragon();
                if (GM.IsMultiplayer() == true) {
                    Kernel.Multiplayers.CallDragon(aDragon.GetData());
                }
            }
            else {
                aDragon.IsAttackEnabled = false;

                aDragon.CallDragon(data);
            }
        }
    }
}
