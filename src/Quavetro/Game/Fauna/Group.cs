/*
 * Keeps the troops of one Location in an int-keyed indexed dictionary and ties each add, remove
 * and clear to a troop registrator. Unless one is set, the registrator is the parent fauna
 * manager, and it also supplies the troop ids. The dungeon, land group, fauna group and fauna grid
 * for the Location are fetched from the session, balance or parent on first use. Each is then
 * cached until its Location or Land no longer matches. GenerateTroops rebuilds the group from the
 * grid points, giving each troop random balance data that matches the point level, player level,
 * difficulty and part of day. Serialization stores only Location and the item count, and loaded
 * troops receive the registrator and FileVersion through BeforeLoadItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Base;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Lands;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Dungeon = Quavetro.Game.Dungeons.Dungeon;

namespace Quavetro.Game.Fauna
{
    public class Group : IndexedDictionary<int, Troop>, IOwnerId<ushort>, IChild
    {
        private Dungeon mDungeon;
        private LandGroup mLandGroup;
        private FaunaGrid mFaunaGrid;
        private FaunaGroup mFaunaGroup;
        private ITroopRegistrator mTroopRegistrator;

        /// <summary>
        /// Copied into every troop this group creates or loads, so it must be set before loading
        /// items.
        /// </summary>
        public uint FileVersion;

        public Group()
            : base(false) { }

        #region Properties

        public Location Location { get; private set; } = Location.Unknown;
        ushort IOwnerId<ushort>.Id
        {
            // The interface id is the Location cast to ushort, so setting it changes Location.
            get { return (ushort)Location; }
            set { Location = (Location)value; }
        }
        object IChild.Parent
        {
            get { return Parent; }
            // A parent that is not an IFaunaManager is stored as null, which makes the session,
            // balance and grid lookups return null.
            set { Parent = value as IFaunaManager; }
        }
        public IFaunaManager Parent { get; private set; }
        public IGameSession GameSession { get { return Parent != null ? Parent.GameSession : null; } }
        public GameBalance GameBalance { get { return Parent != null ? Parent.GameBalance : null; } }
        public int CreaturesLevel { get { return Parent != null ? Parent.CreaturesLevel : 0; } }
        /// <summary>
        /// Reads the LandGroup property first so the cache is refreshed before the field is used.
        /// </summary>
        public bool Drought { get { return LandGroup != null && mLandGroup.Drought; } }
        public Dungeon Dungeon { get { return UpdateDungeon(); } }
        public LandGroup LandGroup { get { return UpdateLandGroup(); } }
        public FaunaGroup FaunaGroup { get { return UpdateFaunaGroup(); } }
        public FaunaGrid FaunaGrid { get { return UpdateFaunaGrid(); } }
        public ITroopRegistrator TroopRegistrator
        {
            get
            {
                if (mTroopRegistrator != null)
                    return mTroopRegistrator;

                // Falls back to the parent manager and caches it; while Parent is null this stays
                // null and is retried on the next access.
                mTroopRegistrator = Parent;

                return mTroopRegistrator;
            }
            set { mTroopRegistrator = value; }
        }

        #endregion Properties

        #region 

        protected override int GetUniqueItemId()
        {
            // Uses registrator ids when available so ids stay unique beyond this group; otherwise
            // an id unique within this dictionary is used.
            return TroopRegistrator != null ? mTroopRegistrator.GetUniqueTroopId() : Engine.Storage.Collections.Dictionary<int, Troop>.GetUniqueItemId<Troop>(this);
        }
        /// <summary>
        /// Matches the -1 default of CreateTroop, which asks for a fresh id.
        /// </summary>
        protected override int GetInvalidItemId() { return -1; }

        #endregion

        #region IDataMember

        public override void Dispose()
        {
            if (TroopRegistrator != null)
            {
                // Troops are unregistered while they can still be enumerated, before the base
                // disposal runs.
                foreach (var anItem in this)
                {
                    mTroopRegistrator.UnregisterTroop(anItem);
                }
            }

            base.Dispose();

            // With the caches cleared, the next property access looks everything up again, and the
            // registrator falls back to Parent.
            mTroopRegistrator = null;
            mDungeon = null;
            mLandGroup = null;
            mFaunaGroup = null;
            mFaunaGrid = null;
        }
        public override void Expose()
        {
            base.Expose();
            Location = Location.Unknown;
        }

        public override void ReadData(BlockReader reader)
        {
            // Must read in the same order WriteData writes: Location, then the item count.
            Location = reader.ReadEnum<Location>();
            mItemCount = reader.ReadInt();
        }
        public override void WriteData(BlockWriter writer)
        {
            writer.Write(Location);
            writer.Write(mItems.Count);
        }

        protected override void BeforeLoadItem(Troop theItem)
        {
            base.BeforeLoadItem(theItem);

            // Uses the field directly, so loaded troops get whatever registrator has already been
            // resolved or set.
            theItem.CreatureRegistrator = mTroopRegistrator;
            theItem.FileVersion = FileVersion;
        }

        #endregion

        #region Actions

        public override bool Add(Troop theTroop)
        {
            if (TroopRegistrator != null)
            {
                // A troop the registrator rejects is never added, which keeps the group and the
                // registrator in step.
                if (!mTroopRegistrator.RegisterTroop(theTroop))
                    return false;
            }

            return base.Add(theTroop);
        }
        public override bool Remove(Troop theTroop)
        {
            // Unregisters only after a successful removal, so a troop not in this group is left
            // registered.
            if (!base.Remove(theTroop))
                return false;

            if (TroopRegistrator != null)
            {
                mTroopRegistrator.UnregisterTroop(theTroop);
            }

            return true;
        }
        public override void Clear()
        {
            if (TroopRegistrator != null)
            {
                foreach (var anItem in this)
                {
                    mTroopRegistrator.UnregisterTroop(anItem);
                }
            }

            base.Clear();
        }

        /// <summary>
        /// Создает отряд существ
        /// </summary>
        public Troop CreateTroop(int theTroopId = -1)
        {
            Troop aTroop = new Troop();
            // Passing -1 asks for a generated id; any other value is used as given.
            if (theTroopId == -1)
                theTroopId = GetUniqueItemId();
            ((IOwnerId<int>)aTroop).Id = theTroopId;
            // Add fails when registration fails or the id is already taken, and the caller then
            // gets null.
            if (!Add(aTroop))
                return null;
            aTroop.CreatureRegistrator = mTroopRegistrator;
            aTroop.FileVersion = FileVersion;
            return aTroop;
        }
        public bool DestroyTroop(Troop theTroop)
        {
            if (!Remove(theTroop))
                return false;

            theTroop.Dispose();
            return true;
        }
        public Troop GetTroop(int theIndex)
        {
            return GetByIndex(theIndex);
        }

        /// <summary>
        /// Updating logic
        /// </summary>
        public void Update(float theDelta)
        {
            // Walking backwards lets a troop leave the group during its own update without the
            // next troop being skipped.
            for (int index = Count - 1; index >= 0; index--)
            {
                var aTroop = GetByIndex(index);
                aTroop.Update(theDelta);
            }
        }

        public IEnumerator HourUpdate(int theHours)
        {
            for (int anIndex = Count - 1; anIndex >= 0; anIndex--)
            {
                var aTroop = GetByIndex(anIndex);
                if (aTroop == null)
                    continue;
                // Yields one frame after each troop whose hourly update returns true, spreading
                // the work over several frames.
                if (aTroop.HourUpdate(theHours))
                    yield return null;
            }
        }

        /// <summary>
        /// Создание отряда существ непосредственно в мире игры
        /// </summary>
        /// <param name="theCreatureId">Идентификатор существа</param>
        /// <param name="theCreatureCount">Количество существ</param>
        public Troop CreateTroop(Vector2 thePosition, string theCreatureId, int theCreatureCount)
        {
            Troop aTroop = CreateTroop();
            if (aTroop == null)
                return null;
            aTroop.DataId = "NULL";
            aTroop.PointId = -1;
            // The floor is computed only when both a dungeon and a fauna grid exist; otherwise -1
            // marks no floor.
            if (Dungeon != null && FaunaGrid != null)
            {
                aTroop.DungeonFloor = mDungeon.GetFloor(thePosition);
            }
            else
                aTroop.DungeonFloor = -1;
            // Unlike GenerateTroop, these overloads spawn creatures at the position right away and
            // are not tied to a grid point (PointId -1).
            aTroop.CreateCreatures(thePosition, theCreatureId, theCreatureCount);
            aTroop.GenerateLifeTime();
            return aTroop;
        }

        /// <summary>
        /// Создание отряда существ непосредственно в мире игры
        /// </summary>
        /// <param name="theTroopId">Идентификатор данных об отряде</param>
        public Troop CreateTroop(Vector2 thePosition, string theTroopId)
        {
            Troop aTroop = CreateTroop();
            if (aTroop == null)
                return null;
            aTroop.DataId = theTroopId;
            aTroop.PointId = -1;
            if (Dungeon != null && FaunaGrid != null)
            {
                aTroop.DungeonFloor = mDungeon.GetFloor(thePosition);
            }
            else
                aTroop.DungeonFloor = -1;
            aTroop.CreateCreatures(thePosition);
            aTroop.GenerateLifeTime();
            return aTroop;
        }

        /// <summary>
        /// Создание данных об отряде в узле сетки
        /// </summary>
        public Troop GenerateTroop(FaunaGridPoint thePoint, string theTroopDataId)
        {
            Troop aTroop = CreateTroop();
            if (aTroop == null)
                return null;
            aTroop.DataId = theTroopDataId;
            aTroop.PointId = thePoint.Id;
            // Needs only the dungeon, because the position comes from the grid point itself.
            if (Dungeon != null)
            {
                aTroop.DungeonFloor = mDungeon.GetFloor(thePoint.Position);
            }
            else
                aTroop.DungeonFloor = -1;
            aTroop.GenerateLifeTime();
            aTroop.GenerateCreatures();
            return aTroop;
        }

        /// <summary>
        /// Создание отряда существ на основе заданного узла сетки
        /// </summary>
        public bool GenerateTroop(FaunaGridPoint thePoint, PartOfDay theActivityPeriod)
        {
            var aSession = GameSession;
            if (aSession == null)
            {
                // Without a session, player level 1 and difficulty 1 are used.
                return GenerateTroop(thePoint, theActivityPeriod, 1, 1);
            }

            return GenerateTroop(thePoint, theActivityPeriod,
                GameSession.Actors.GetMaxPlayerLevel(Locations.GetLand(Location)),
                GameSession.GameTimer.DifficultyLevel
                    );
        }

        /// <summary>
        /// Создание отряда существ на основе заданного узла сетки
        /// </summary>
        public bool GenerateTroop(FaunaGridPoint thePoint, PartOfDay theActivityPeriod, int thePlayerLevel, int theTimeLevel)
        {
            // The troop is created before any data is chosen, so a point keeps a troop even when
            // no balance data matches.
            Troop aTroop = GenerateTroop(thePoint, "NULL");
            if (aTroop == null)
                return false;
            aTroop.PreferedActivityPeriod = theActivityPeriod;
            Settings.Troop aTroopData;
            if (TryGetTroopData(out aTroopData, thePoint.Level, thePlayerLevel, theTimeLevel, theActivityPeriod))
            {
                aTroop.DataId = aTroopData.Id;
                aTroop.GenerateCreatures();
                // Troops whose target is a castle wait for birth; all others are born immediately.
                if (!aTroop.IsTargetCastle())
                {
                    aTroop.BeBorn();
                }
                else
                    aTroop.WaitBirth();
            }
            else
            {
                // With int arguments Random.Range excludes the maximum, so the wait is 24 to 47.
                aTroop.Wait(Random.Range(24, 48));
            }
            // True means a troop was created, not that matching data was found.
            return true;
        }

        /// <summary>
        /// Создание отрядов существ по указанным в сетке отметкам
        /// </summary>
        public bool GenerateTroops()
        {
            // Clearing first makes repeated calls replace the troops; when the grid or fauna group
            // is missing, the group is left empty.
            Clear();

            if (FaunaGrid == null || FaunaGroup == null)
                return false;

            foreach (var aPoint in mFaunaGrid)
            {
                // Creates one troop per part of day from Any through Night for each point, but in
                // a dungeon only the Any period is used because of the break below.
                for (var aPartOfDay = PartOfDay.Any; aPartOfDay <= PartOfDay.Night; ++aPartOfDay)
                {
                    // Generation always uses player level 1 and difficulty 1, whatever the session
                    // holds.
                    GenerateTroop(aPoint, aPartOfDay, 1, 1);
                    if (Dungeon != null)
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Попытка получить случайные данные об отряде существ соответствующих указанным критериям
        /// </summary>
        public bool TryGetTroopData(out Settings.Troop theTroopData, int thePointLevel, int thePlayerLevel = 1, int theTimeLevel = 1,
            PartOfDay thePartOfDay = PartOfDay.Any)
        {
            theTroopData = null;
            System.Collections.Generic.List<Settings.Troop> aDataTroops = new System.Collections.Generic.List<Settings.Troop>();
            if (!TryGetDataTroops(aDataTroops, thePointLevel, thePlayerLevel, theTimeLevel, thePartOfDay))
                return false;
            // TryGetDataTroops succeeded, so Count is at least 1, and the int overload picks each
            // match with equal chance.
            int anItemIndex = Random.Range(0, aDataTroops.Count);
            theTroopData = aDataTroops[anItemIndex];
            return true;
        }

        /// <summary>
        /// Попытка получить все данные об отрядах существ соответствующих указанным критериям
        /// </summary>
        public bool TryGetDataTroops(System.Collections.Generic.List<Settings.Troop> theDataTroops, int thePointLevel, int thePlayerLevel = 1, int theTimeLevel = 1,
            PartOfDay thePartOfDay = PartOfDay.Any)
        {
            // The list is cleared even on failure, so callers never see stale entries.
            theDataTroops.Clear();

            if (FaunaGroup == null)
            {
                Debug.LogWarning($"Fauna Group not found! For location '{ Location }'");
                return false;
            }

            foreach (var anId in mFaunaGroup)
            {
                Settings.Troop aDataTroop = GameBalance.Troops.GetTroop(anId);
                if (aDataTroop == null)
                {
                    Debug.LogWarningFormat("Troop {0} not found!", anId);
                    continue;
                }

                if (aDataTroop.PointLevel != thePointLevel)
                    continue;
                // Both ranges are inclusive; with TimeLevel Min 2 and Max 4, levels 2, 3 and 4
                // pass and 1 and 5 are skipped.
                if (aDataTroop.TimeLevel.Min > theTimeLevel || aDataTroop.TimeLevel.Max < theTimeLevel)
                    continue;
                if (aDataTroop.PlayerLevel.Max < thePlayerLevel || aDataTroop.PlayerLevel.Min > thePlayerLevel)
                    continue;
                // The period must match exactly, so data marked Any matches only an Any request.
                if (aDataTroop.ActivityPeriod != thePartOfDay)
                    continue;

                theDataTroops.Add(aDataTroop);
            }

            return theDataTroops.Count > 0;
        }

        public void UpdateCreaturesLevel()
        {
            for (int index = Count - 1; index >= 0; index--)
            {
                var aTroop = GetByIndex(index);
                aTroop.UpdateCreaturesLevel();
            }
        }

        public void UpdateDataState()
        {
            // Caches are refreshed before the troops update, so troops that read group properties
            // see current data.
            UpdateDungeon();
            UpdateLandGroup();
            UpdateFaunaGroup();
            UpdateFaunaGrid();
            for (int index = Count - 1; index >= 0; index--)
            {
                var aTroop = GetByIndex(index);
                if (aTroop == null)
                    continue;
                aTroop.UpdateDataState();
            }
        }

        #endregion

        #region Cache

        public Dungeon UpdateDungeon()
        {
            // The cache stays valid only while its Location equals the group's; a change of
            // Location triggers a new lookup.
            if ((mDungeon != null) && (mDungeon.Location == Location))
            {
                return mDungeon;
            }

            if (GameSession == null)
            {
                mDungeon = null;
                return mDungeon;
            }

            var aDungeons = GameSession.Dungeons;
            if (aDungeons != null)
                mDungeon = aDungeons[Location];
            return mDungeon;
        }
        private LandGroup UpdateLandGroup()
        {
            Land aLand = Locations.GetLand(Location);
            // Compared by Land rather than Location, so locations in the same land reuse the
            // cached group.
            if ((mLandGroup != null) && (mLandGroup.Land == aLand))
            {
                return mLandGroup;
            }

            var aSession = GameSession;
            if (aSession == null)
            {
                mLandGroup = null;
                return mLandGroup;
            }

            return mLandGroup = aSession.Lands.Get(aLand);
        }
        private FaunaGroup UpdateFaunaGroup()
        {
            if ((mFaunaGroup != null) && (mFaunaGroup.Location == Location))
                return mFaunaGroup;
            // Fetched from the game balance by Location, or null when there is no balance.
            mFaunaGroup = GameBalance != null ? GameBalance.Fauna.GetGroup(Location) : null;
            return mFaunaGroup;
        }
        private FaunaGrid UpdateFaunaGrid()
        {
            if (mFaunaGrid != null && mFaunaGrid.Location == Location)
                return mFaunaGrid;
            // Fetched from the parent's grids by Location, or null without a parent.
            mFaunaGrid = Parent != null ? Parent.Grids.GetGrid(Location) : null;
            return mFaunaGrid;
        }

        #endregion
    }
}
