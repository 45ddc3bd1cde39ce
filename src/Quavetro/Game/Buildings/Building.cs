/*
 * Models one building slot as a game entity with a settings id, a side, a level, hit points and a
 * two-cell storage, and it turns items in the source cell into product items over time. Settings
 * and level data are fetched lazily from GameBalance and cached until the id or level changes. The
 * storage is looked up by id and subscribed to for cell changes, which recompute the product id
 * and reset the product pack. Update advances manufacture on every tick and refreshes the view
 * behaviour once state or level has marked it dirty. In multiplayer only the server advances
 * production, and create, remove, repair and upgrade each send an event.
 */
using System.IO;
using Engine.Storage;
using Quavetro.Game.Bot.SimpleAi;
using Quavetro.Game.Lands;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Storages;
using Quavetro.Game.Utils;
using UnityEngine;
using Variable = Quavetro.Game.Rpgs.Variable;

namespace Quavetro.Game.Buildings
{
    /// <summary>
    /// Entity of type Building whose parent, when set, is a BuildingGroup that supplies its land
    /// and land group.
    /// </summary>
    public class Building : Rpgs.Entity
    {
        public delegate void EventHandler(Building theBuilding);

        /// <summary>
        /// -1 is not one of the values UpdateState produces (10, 40, 70 or 100), so the first
        /// computed state always counts as a change and flags the view.
        /// </summary>
        private int mState = -1;
        private BuildingSide mSide;
        private int mLevel;
        private Settings.Building mData;
        /// <summary>
        /// Settings id, also parsed into Type; an empty value or "NULL" means no building stands
        /// here, and Update then skips manufacture.
        /// </summary>
        private string mDataId = string.Empty;
        /// <summary>
        /// Cached level settings, cleared by the Level setter and refilled on demand by
        /// UpdateLevelData.
        /// </summary>
        private Settings.BuildingLevel mLevelData;
        private BuildingBehaviour mBehaviour;
        private Storage mStorage;
        /// <summary>
        /// Default id until CreateStorage or a load assigns one; UpdateStorage resolves the Storage
        /// from it.
        /// </summary>
        private ushort mStorageId = ushort.MaxValue;
        /// <summary>
        /// Item id last seen in the source cell; UpdateProductId maps it to mProductId, and "NULL"
        /// marks none.
        /// </summary>
        private string mSourceId = "NULL";
        private string mProductId = "NULL";
        private bool mDestroyed;
        /// <summary>
        /// Time accumulated toward the next product unit, compared against the level's
        /// ManufactureDuration and reset after each unit.
        /// </summary>
        private float mCurrentTime;
        /// <summary>
        /// Dirty flag set by level or state changes; Update consumes it to call UpdateViewState
        /// once.
        /// </summary>
        private bool mInvalidBehaviourState;

        private EventHandler mDestroyEvent;
        private EventHandler mProduceEvent;

        /// <summary>
        /// Selects the read layout in ReadData and Load: values below 3 take the older field order.
        /// </summary>
        public uint FileVersion;

        /// <summary>
        /// Filled only by the older read layout.
        /// </summary>
        public readonly Settings.Ingredient SourceIngredient = new Settings.Ingredient();
        public readonly Settings.Ingredient ProductIngredient = new Settings.Ingredient();



        public const string EpidemyItemId = "ID_526";


        public Building(BuildingSide theSide) : base(EntityType.Building)
        {
            mSide = theSide;
        }

        
        public BuildingGroup Parent
        {
            get { return mParent as BuildingGroup; }
        }

        public BuildingSide Side
        {
            get { return mSide; }
        }

        /// <summary>
        /// Parses the settings id case-insensitively into the enum; Enum.Parse throws if the id
        /// matches no BuildingType name, and ids read from old files have underscores removed
        /// first.
        /// </summary>
        public BuildingType Type
        {
            get
            {
                if (string.IsNullOrEmpty(mDataId) || mDataId == "NULL") { return BuildingType.None; }
                return (BuildingType)System.Enum.Parse(typeof(BuildingType), mDataId, true);
            }
        }

        public int Level
        {
            get { return mLevel; }
            // Only a real change clears the cached level data and flags the view, so assigning the
            // same level costs nothing.
            private set
            {
                if (mLevel != value)
                {
                    mLevel = value;
                    mLevelData = null;
                    mInvalidBehaviourState = true;
                }
            }
        }

        public Settings.Building Data
        {
            // Revalidates the cache on every access, so a changed mDataId is picked up here.
            get
            {
                UpdateEntityData();
                return mData;
            }
        }

        public Settings.BuildingLevel LevelData
        {
            get { return UpdateLevelData(); }
        }

        public bool IsFullHp { get { return Hp >= HpMax; } }

        public int State
        {
            get
            {
                UpdateState();
                return mState;
            }
        }

        public float ManufactureRatio
        {
            // Reading LevelData fills mLevelData, which the division then uses; for example, 2.5
            // elapsed against a duration of 10 gives 0.25.
            get { return LevelData != null ? mCurrentTime / mLevelData.ManufactureDuration : 0; }
        }

        public bool InProduction
        {
            get { return SourceCell != null && !SourceCell.IsEmpty; }
        }

        public bool Destroyed
        {
            get { return mDestroyed; }
        }

        public Quavetro.Game.Base.Land Land
        {
            get
            {
                BuildingGroup group = Parent;
                return group != null ? group.Land : Base.Land.Unknown;
            }
        }

        public ushort StorageId
        {
            get { return mStorageId; }
            set
            {
                // A changed id drops the cached storage so the next Storage access looks up and
                // subscribes to the new one.
                if (mStorageId != value)
                {
                    mStorageId = value;
                    mStorage = null;
                }
            }
        }

        public Storage Storage
        {
            get { return UpdateStorage(); }
        }

        public Cell SourceCell
        {
            // Cell 0 is the source slot and cell 1 the product slot; reading Storage first makes
            // sure mStorage is bound.
            get { return Storage != null ? mStorage.GetCell(0) : null; }
        }

        public Cell ProductCell
        {
            get { return Storage != null ? mStorage.GetCell(1) : null; }
        }

        public BuildingBehaviour Behaviour
        {
            get { return mBehaviour; }
            set
            {
                mBehaviour = value;
            }
        }

        public string DescriptionId
        {
            get
            {
                Settings.Building bd = Data;
                return bd != null ? bd.DescriptionId : string.Empty;
            }
        }


        public event EventHandler DestroyEvent
        {
            // Removing before adding means a handler subscribed twice is still invoked only once.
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

        public event EventHandler ProduceEvent
        {
            add
            {
                mProduceEvent -= value;
                mProduceEvent += value;
            }
            remove
            {
                mProduceEvent -= value;
            }
        }


        public override void Expose()
        {
            base.Expose();
            mLevel = 0;
            mState = -1;
            mPosition = Vector2.zero;
            mLevelData = null;
            mBehaviour = null;
            mStorageId = ushort.MaxValue;
            mProductId = "NULL";
            mSourceId = "NULL";
            mDestroyed = false;
            mCurrentTime = 0;
        }

        public override void Dispose()
        {
            // Unsubscribes from the storage before dropping it so the storage no longer calls back
            // into this building.
            mDestroyEvent = null;
            mProduceEvent = null;
            mBehaviour = null;
            mLevelData = null;

            if (mStorage != null)
            {
                mStorage.CellChangeEvent -= OnStorageCellChanged;
                mStorage = null;
            }

            base.Dispose();
        }

        public override void ReadData(BlockReader reader)
        {
            // Older layout: fields in fixed order with one int read and discarded, then the
            // ingredients, the timer, an optional storage id if the block has not ended, and base
            // data last. Level goes through the property so cached level data is invalidated.
            if (FileVersion < 3)
            {
                reader.TryRead(out mDataId);
                mDataId = mDataId.Replace("_", string.Empty);
                mSide = reader.ReadEnum<BuildingSide>();
                Level = reader.ReadInt();
                Hp = reader.ReadInt();
                reader.ReadInt();
                SourceIngredient.ItemId = reader.ReadString();
                SourceIngredient.ItemCount = reader.ReadInt();
                ProductIngredient.ItemId = reader.ReadString();
                ProductIngredient.ItemCount = reader.ReadInt();
                mCurrentTime = reader.ReadFloat();
                if (!reader.Eob)
                {
                    StorageId = reader.ReadUShort();
                }
                base.ReadData(reader);
            }
            else
            {
                // Newer layout: base data first, then fields in the same order that WriteData
                // writes them.
                base.ReadData(reader);
                reader.TryRead(out mDataId);
                reader.TryReadEnum<BuildingSide>(out mSide);
                Level = reader.ReadInt();
                reader.TryRead(out mCurrentTime);
                reader.TryRead(out mStorageId);
            }
        }

        public override void WriteData(BlockWriter writer)
        {
            // Always writes the newer layout, matching the FileVersion 3 and above branch of
            // ReadData.
            base.WriteData(writer);
            writer.Write(mDataId);
            writer.Write(mSide);
            writer.Write(mLevel);
            writer.Write(mCurrentTime);
            writer.Write(mStorageId);
        }
        
        /// <summary>
        /// Older files are parsed as space-separated text; in either case the destroyed flag is
        /// then derived from hit points, so a building loaded at 0 hp counts as destroyed.
        /// </summary>
        public override void Load(StreamReader theReader)
        {
            BuildingGroup group = Parent;
            if (FileVersion < 3)
            {
                ReadData(theReader, ' ');
            }
            else
            {
                base.Load(theReader);
            }
            mDestroyed = Hp <= 0;
        }

        public override void Update(float theDelta)
        {
            base.Update(theDelta);
            // Manufacture runs only while a building stands here; the view refresh below runs
            // regardless.
            if (!string.IsNullOrEmpty(mDataId) && mDataId != "NULL")
            {
                UpdateManufacture(theDelta);
            }
            if (mInvalidBehaviourState)
            {
                mInvalidBehaviourState = false;
                if (mBehaviour != null)
                {
                    mBehaviour.UpdateViewState();
                }
            }
        }
        
        /// <summary>
        /// The cache stays valid only while its entity type and id still match; otherwise it is
        /// refetched from GameBalance and mirrored into mEntityData so the base entity sees the
        /// same settings.
        /// </summary>
        public override Settings.Entity UpdateEntityData()
        {
            if (mData != null && mData.EntityType == mEntityType && mDataId == mData.Id)
            {
                return mData;
            }
            var gb = GameBalance;
            mData = gb != null ? gb.Buildings.Get(mDataId) : null;
            mEntityData = mData;
            return mData;
        }
        
        /// <summary>
        /// Beyond the base checks, a multiplayer land must not be offline, and an attached
        /// behaviour must be active and enabled.
        /// </summary>
        public override bool IsValidTarget()
        {
            return base.IsValidTarget() && 
                   (!GameSession.IsMultiplayer || !GameSession.Actors.IsLandOffline(Land))
                   && (mBehaviour == null || mBehaviour.isActiveAndEnabled);
        }
        
        public override bool IsAlive()
        {
            return base.IsAlive() && !mDestroyed;
        }

        protected override UnityEngine.GameObject GetGameObject()
        {
            return mBehaviour != null ? mBehaviour.gameObject : null;
        }
        
        public override Rpgs.Hit PrepareHit(Rpgs.Hit theHit, Rpgs.Entity theTarget)
        {
            // EntityId is one more than the side value, so the first side value gives 1;
            // EntitySubId carries the land.
            base.PrepareHit(theHit, theTarget);
            theHit.EntityId = 1 + (int)Side;
            theHit.EntitySubId = (int)Land;
            return theHit;
        }

        /// <summary>
        /// A hit the base rejects returns false with no side effects; an accepted hit that takes hp
        /// to 0 or below kills the building, and the parent group is notified of every accepted
        /// hit, including a killing one.
        /// </summary>
        public override bool GetHit(IHit theHit)
        {
            if (!base.GetHit(theHit))
            {
                return false;
            }

            if (Hp <= 0)
            {
                Die();
            }

            BuildingGroup group = Parent;
            if (group != null)
            {
                group.BuildingGetHit();
            }
            return true;
        }

        /// <summary>
        /// Death happens once: a second call returns false. Both cells are emptied and given
        /// capacity 0, the timer is reset, and DestroyEvent fires last.
        /// </summary>
        public override bool Die()
        {
            if (mDestroyed)
            {
                return false;
            }
            mDestroyed = true;

            base.Die();
            if (SourceCell != null)
            {
                SourceCell.Capacity = 0;
                SourceCell.RemovePack();
            }
            if (ProductCell != null)
            {
                ProductCell.Capacity = 0;
                ProductCell.RemovePack();
            }
            mCurrentTime = 0;
            if (mDestroyEvent != null)
            {
                mDestroyEvent(this);
            }
            return true;
        }
        
        /// <summary>
        /// Adds the current level settings to the characteristics built by the base entity.
        /// </summary>
        protected override void OnUpdateCharacteristics()
        {
            base.OnUpdateCharacteristics();
            mCharacteristics.Add(LevelData);
        }

        /// <summary>
        /// Only variables of type Common trigger a recomputation of the damage state.
        /// </summary>
        protected override void OnVariableChanged(VariableMap theVariables, Variable theVariable)
        {
            base.OnVariableChanged(theVariables, theVariable);
            if (theVariable.Type == VariableType.Common)
            {
                UpdateState();
            }
        }
        
        /// <summary>
        /// Each tick needs level data, a storage, a parent group, a filled source cell and a valid
        /// product id; a multiplayer client returns here with its timer untouched. Time accumulates
        /// while the product cell is below ProductMax and either empty or holding the same product.
        /// When it reaches ManufactureDuration, one unit is added and the timer restarts at 0,
        /// dropping any excess: with duration 5 and deltas of 2, the timer reads 2, 4, 6 and
        /// produces on the third tick. A full or mismatched product cell resets the timer.
        /// </summary>
        public void UpdateManufacture(float theDelta)
        {
            if (LevelData == null || Storage == null)
            {
                return;
            }
            BuildingGroup group = Parent;

            if (group == null)
            {
                return;
            }

            if (SourceCell.ItemCount > 0 && !string.IsNullOrEmpty(mProductId) && mProductId != "NULL")
            {
                if (GameSession.IsMultiplayer)
                {
                    if (!GameSession.Multiplayer.IsServer())
                    {
                        return;
                    }
                }

                float max = mLevelData.ProductMax;
                if (ProductCell.ItemCount < max)
                {                    
                    if (mProductId == ProductCell.ItemId || ProductCell.IsEmpty)
                    {
                        mCurrentTime += theDelta;
                        if (mCurrentTime >= mLevelData.ManufactureDuration)
                        {
                            mCurrentTime = 0;
                            AddManufactureExp(this);
                            // A product cell holding another id gets a fresh pack of one unit; a
                            // matching cell just gains one item.
                            if (ProductCell.ItemId != mProductId)
                            {
                                ProductCell.CreatePack(mProductId, 1);
                            }
                            else
                            {
                                ProductCell.AddItem(1);
                            }
                            // Source items are not taken here; only a pack with a durability type
                            // loses one durability per unit produced.
                            if (SourceCell.Pack != null && SourceCell.Pack.DurabilityType != ProgressType.None)
                            {
                                SourceCell.Pack.Durability -= 1;
                            }
                            if (Type == BuildingType.Mill)
                            {
                                GameSession.Statistics.AddAchievment(GameSession.Actors.GetLandlord(Land), AchievmentType.ID_6015, 1);
                            }
                            if (mProduceEvent != null)
                            {
                                mProduceEvent(this);
                            }
                        }
                        return;
                    }
                }
                mCurrentTime = 0;
            }                        
        }
        
        public Storage UpdateStorage()
        {
            // The cache is reused while its id still matches mStorageId; otherwise the old storage
            // is unsubscribed and the new one looked up through the game session.
            if (mStorage != null && mStorage.Id == mStorageId) { return mStorage; }
            IGameSession gs = GameSession;
            if (mStorage != null)
            {
                mStorage.CellChangeEvent -= OnStorageCellChanged;
            }
            mStorage = gs != null ? gs.Storages.GetStorage(mStorageId) : null;
            if (mStorage != null)
            {
                mStorage.CellChangeEvent += OnStorageCellChanged;
                // After binding, the source id is read from cell 0 and the product id recomputed
                // so that production resumes from whatever the storage already holds.
                mSourceId = SourceCell.ItemId;
                UpdateProductId();
            }            
            return mStorage;
        }

        public Settings.BuildingLevel UpdateLevelData()
        {
            if (mLevelData != null) { return mLevelData; }
            Settings.Building bd = Data;
            mLevelData = bd != null ? bd.Levels.GetLevel(mLevel) : null;
            return mLevelData;
        }
        
        /// <summary>
        /// Maps the hp percentage onto four bands: 35 of 100 hp gives 35, which falls into 40; 71
        /// gives 100. Only a change to the band flags the view.
        /// </summary>
        private void UpdateState()
        {
            float hpRatio = 100f * Hp / HpMax;
            int state = 0;
            if (hpRatio <= 10)
            {
                state = 10;
            }
            else if (hpRatio <= 40)
            {
                state = 40;
            }
            else if (hpRatio <= 70)
            {
                state = 70;
            }
            else
            {
                state = 100;
            }

            if (mState != state)
            {
                mState = state;
                mInvalidBehaviourState = true;
            }
        }

        /// <summary>
        /// Entity data comes first because level data, characteristics and variables all depend on
        /// the settings it loads.
        /// </summary>
        public void UpdateDataState()
        {
            UpdateEntityData();
            UpdateLevelData();
            UpdateState();
            UpdateCharacteristics();
            UpdateVariables();
        }

        /// <summary>
        /// The product comes from the settings' mapping of the current source item; while the
        /// parent's land group has Drought set, EpidemyItemId is used instead, and without settings
        /// the result is "NULL".
        /// </summary>
        public void UpdateProductId()
        {
            string tmp = "NULL";
            Settings.Building settings = Data;
            tmp = settings != null ? settings.GetProductId(mSourceId) : "NULL";
            BuildingGroup building = Parent;
            LandGroup group = building != null ? building.LandGroup : null;
            if (group != null && group.Drought)
            {
                tmp = EpidemyItemId;
            }
            mProductId = tmp;
        }        

        public Cell GetCell(int theSlotId)
        {
            return Storage != null ? mStorage.GetCell(theSlotId) : null;
        }

        public int GetCellCapacity(int theSlotId)
        {
            // The source slot holds as many items as the building's level (level 2 gives 2); the
            // product slot holds the current level's ProductMax; any other slot gets 0.
            switch ((BuildingSlot)theSlotId)
            {
                case BuildingSlot.Source:
                    return mLevel;
                case BuildingSlot.Product:
                    {
                        Settings.Building bd = Data;
                        if (bd != null)
                        {
                            Settings.BuildingLevel lvl = bd.Levels.GetLevel(mLevel);
                            return lvl != null ? lvl.ProductMax : 0;
                        }
                    }
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Awards Farmer experience, taken from the current level, to the landlord of the
        /// building's land; nothing happens without level data or a landlord.
        /// </summary>
        private void AddManufactureExp(Building building)
        {
            if (building == null) { return; }
            if (LevelData == null) { return; }
            Quavetro.Game.Actors.Actor player = GameSession.Actors.GetLandlord(building.Land);
            if (player == null) { return; }

            player.Experience.AddSkillExperience(Actors.SkillType.Farmer, mLevelData.ManufactureExperience, true);
        }
        
        public void CreateCoop()
        {
            CreateBuilding(BuildingType.ChickenCoop);
        }

        public void CreateSheep()
        {
            CreateBuilding(BuildingType.SheepFold);
        }

        public void CreateGreen()
        {
            CreateBuilding(BuildingType.GreenHouse);
        }

        /// <summary>
        /// Clients ignore cell changes. On the server both multiplayer blocking flags are cleared
        /// while the CreatePack calls below run, and their previous values are restored at the end.
        /// </summary>
        private void OnStorageCellChanged(Storage theStorage, Cell theCell)
        {
            bool eventBlocked = false;
            bool inventoryBlocked = false;
            if(GameSession.IsMultiplayer)
            {
                if (!GameSession.Multiplayer.IsServer())
                {
                    return;
                }

                eventBlocked = GameSession.Multiplayer.EventsBlocked;
                inventoryBlocked = GameSession.Multiplayer.BlockInventoryEvents;
                GameSession.Multiplayer.EventsBlocked = false;
                GameSession.Multiplayer.BlockInventoryEvents = false;
            }
            // When the source item changes to a non-empty one, the product id is recomputed; a
            // product cell holding a different id gets an empty pack of the new product and the
            // timer restarts. Emptying the source only records the new id.
            if (theCell.Id == 0)
            {
                if (mSourceId != theCell.ItemId)
                {
                    mSourceId = theCell.ItemId;
                    if (!theCell.IsEmpty)
                    {
                        UpdateProductId();
                        if (ProductCell.ItemId != mProductId)
                        {
                            ProductCell.CreatePack(mProductId, 0);
                            mCurrentTime = 0;
                        }
                    }
                }                
            }
            // A product cell whose item differs from the expected product is given back an empty
            // pack of that product, and the timer restarts.
            if (theCell.Id == 1)
            {
                if (mProductId != theCell.ItemId && theCell.ItemId != mProductId)
                {
                    theCell.CreatePack(mProductId, 0);
                    mCurrentTime = 0;
                }
            }

            if (GameSession.IsMultiplayer)
            {
                GameSession.Multiplayer.EventsBlocked = eventBlocked;
                GameSession.Multiplayer.BlockInventoryEvents = inventoryBlocked;
            }            
        }

        public string[] GetSourceItemsIds()
        {
            Settings.Building settings = Data;
            // Without settings this returns an array with a single empty string rather than an
            // empty array.
            return settings != null ? settings.GetResourceIds() : new[] { string.Empty };
        }

        /// <summary>
        /// Builds the prefab name from the prefix, the level and the damage state: prefix X at
        /// level 2 and state 70 gives "X2_70" on the player side and "r_X2_70" on any other side.
        /// Reading State recomputes the state band first.
        /// </summary>
        public string GetPrefabName()
        {
            Settings.Building bd = Data;
            if (bd == null) { return string.Empty; }
            string result;
            if (Side == BuildingSide.Player)
            {
                result = bd.PefabNamePrefix + mLevel + "_" + State;
            }
            else
            {
                result = "r_" + bd.PefabNamePrefix + mLevel + "_" + State;
            }
            return result;
        }

        /// <summary>
        /// The order matters here: setting Level to 1 invalidates the level cache, and
        /// UpdateCharacteristics runs before Hp = HpMax so the maximum reflects level 1. The source
        /// capacity is then set to 1, both cells are cleared, the timer is reset and experience is
        /// awarded.
        /// </summary>
        public void CreateBuilding(BuildingType theType)
        {
            mDataId = theType.ToString();
            Level = 1;
            UpdateCharacteristics();
            Hp = HpMax;
            mDestroyed = false;
            if (SourceCell != null)
            {
                SourceCell.Capacity = Level;
                SourceCell.RemovePack();
            }
            if (ProductCell != null)
            {
                ProductCell.RemovePack();
            }
            mCurrentTime = 0;
            AddExp();
            if (GameSession.IsMultiplayer && Parent != null)
            {
                GameSession.Multiplayer.SendEvent(MultiplayerEvent.BUILDING_CREATE, (int)Parent.Land, (int)Side, (int)Type, string.Empty);
            }
        }

        /// <summary>
        /// Setting the id to "NULL" makes Type None and stops manufacture; Die then empties the
        /// cells and fires DestroyEvent, unless the building was already destroyed.
        /// </summary>
        public void Remove()
        {
            mDataId = "NULL";
            Level = 0;
            UpdateCharacteristics();
            Die();
            if (GameSession.IsMultiplayer && Parent != null)
            {
                GameSession.Multiplayer.SendEvent(MultiplayerEvent.BUILDING_REMOVE, (int)Parent.Land, (int)Side, 0, string.Empty);
            }
        }

        /// <summary>
        /// Characteristics are refreshed before hp is restored to HpMax so the maximum is current.
        /// </summary>
        public void Repair()
        {
            UpdateCharacteristics();
            Hp = HpMax;
            mDestroyed = false;
            if (GameSession.IsMultiplayer && Parent != null)
            {
                GameSession.Multiplayer.SendEvent(MultiplayerEvent.BUILDING_REPAIR, (int)Parent.Land, (int)Side, 0, string.Empty);
            }
        }

        /// <summary>
        /// The level is capped at 3; at level 3 the call still refills hp, awards experience,
        /// resets the source capacity and sends the event.
        /// </summary>
        public void Upgrade()
        {
            if (mLevel < 3)
            {
                Level++;
            }
            UpdateCharacteristics();
            Hp = HpMax;
            AddExp();
            if (SourceCell != null)
            {
                SourceCell.Capacity = mLevel;
            }
            if (GameSession.IsMultiplayer && Parent != null)
            {
                GameSession.Multiplayer.SendEvent(MultiplayerEvent.BUILDING_UPGRADE, (int)Parent.Land, (int)Side, 0, string.Empty);
            }
        }

        /// <summary>
        /// Experience comes from the current level's recipe. Achievement ID_6013 is added only for
        /// the local player, and only when the parent group reports every building upgraded to max.
        /// </summary>
        private void AddExp()
        {
            Quavetro.Game.Actors.Actor player = GameSession.Actors.GetLandlord(Land);
            if (LevelData != null && player != null)
            {
                player.Experience.AddSkillExperience(Actors.SkillType.Farmer, mLevelData.Recipe.Experience.GetValue(), true);
                if (player == GameSession.Actors.Player)
                {
                    BuildingGroup group = Parent;
                    if (group != null)
                    {
                        if (group.IsBuildingsUpgradedToMax())
                        {
                            GameSession.Statistics.AddAchievment(player, AchievmentType.ID_6013, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scales each recipe count by the missing hp fraction and truncates: with HpRatio 0.25 the
        /// factor is 0.75, so 10 becomes 7. The counts are written into a new Recipe built from the
        /// level's recipe.
        /// </summary>
        public Recipe GetRepairRecipe()
        {
            if (LevelData == null) { return null; }
            float hpPart = 1 - HpRatio;
            Recipe original = mLevelData.Recipe;
            Recipe recipe = new Recipe(original);
            for (int i = 0, imax = original.Count; i < imax; ++i)
            {
                recipe[i].ItemCount = (int)(original[i].ItemCount * hpPart);
            }
            recipe.Normalize(1);
            return recipe;
        }

        /// <summary>
        /// Creates a storage with two cells in one column, one for source and one for product.
        /// Setting StorageId drops any cached storage, and UpdateStorage binds and subscribes to
        /// the new one immediately.
        /// </summary>
        public void CreateStorage()
        {
            IGameSession gs = GameSession;
            if (gs == null) { return; }
            Storage storage = gs.Storages.CreateStorage();
            storage.Resize(2);
            storage.ColumnCount = 1;
            StorageId = storage.Id;
            UpdateStorage();
        }
    }
}
