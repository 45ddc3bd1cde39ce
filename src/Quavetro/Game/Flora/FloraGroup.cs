/*
 * Holds the plants of one location, keyed by ushort id, and uses that location as its own id. It
 * reaches balance, session and its FloraGrid through the FloraManager parent. It subscribes to the
 * LandGroup of its land so that a starting drought withers every plant. GeneratePlants spreads the
 * balance's plant ids over grid points, GetFreePoint probes for an unoccupied point, and position
 * queries find plants near an x coordinate. Per-frame, game and hourly ticks are forwarded to the
 * plants, and the hourly one runs as an enumerator that yields after each plant whose update
 * reports true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Base;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Lands;
using Quavetro.Game.Utils;
using FloraGroupData = Quavetro.Game.Settings.FloraGroup;

namespace Quavetro.Game.Flora
{
    public class FloraGroup : IndexedDictionary<ushort, Plant>,
        IOwnerId<ushort>, IChild, IGameBalanceHolder, IGameSessionHolder
    {
        /// <summary>
        /// Assigning the owner id sets the location, so the id and the location are the same value.
        /// </summary>
        ushort IOwnerId<ushort>.Id { get { return (ushort) mLocation; } set { mLocation = (Location)value; } }
        object IChild.Parent { get { return mParent; } set { mParent = value as FloraManager; } }
        
        public FloraManager Parent { get { return mParent; } }
        private FloraManager mParent;

        public Location Location { get { return mLocation; } }
        private Location mLocation = Location.Unknown;
        
        public FloraGroupData Data { get { return UpdateData(); } }
        private FloraGroupData mData;

        /// <summary>
        /// The setter accepts only a group whose land's ground is this location and ignores any
        /// other value, including null. It moves the drought subscriptions from the old group to
        /// the new one.
        /// </summary>
        public LandGroup LandGroup
        {
            get { return UpdateLandGroup(); }
            set
            {
                LandGroup landGroup = value;
                
                if (landGroup != null && Quavetro.Game.Base.Lands.GetGround(landGroup.Land) == mLocation)
                {
                    if (mLandGroup != null)
                    {
                        mLandGroup.DroughtStartEvent -= OnDroughtStartEvent;
                        mLandGroup.DroughtStopEvent -= OnDroughtStopEvent;
                    }

                    mLandGroup = landGroup;
                    mLandGroup.DroughtStartEvent += OnDroughtStartEvent;
                    mLandGroup.DroughtStopEvent += OnDroughtStopEvent;
                }
            }
        }
        
        public bool Drought
        {
            get
            {
                LandGroup landGroup = LandGroup;

                if (landGroup == null)
                {
                    return false;
                }
                
                return landGroup.Drought;
            }
        }
        
        public FloraGrid Grid
        {
            get
            {
                // The cached grid is reused while its location still matches this group's
                // location.
                if (mGrid != null && mGrid.Location == mLocation)
                {
                    return mGrid;
                }

                if (mParent == null)
                {
                    mGrid = null;
                    return mGrid;
                }
                
                mGrid = mParent.GetGrid(mLocation);
                return mGrid;
            }
        }
        
        public IGameSession GameSession { get { return mParent != null ? mParent.GameSession : null; } }
        public GameBalance GameBalance { get { return mParent != null ? mParent.GameBalance : null; } }

        public FloraGroup() : base(false) { }

        public override void Expose()
        {
            base.Expose();
            mLocation = Location.Unknown;
        }

        /// <summary>
        /// Unsubscribing stops the land group's events from holding a reference to this group and
        /// calling Wither after disposal.
        /// </summary>
        public override void Dispose()
        {
            if (mLandGroup != null)
            {
                mLandGroup.DroughtStartEvent -= OnDroughtStartEvent;
                mLandGroup.DroughtStopEvent -= OnDroughtStopEvent;
                mLandGroup = null;

            }
            mGrid = null;
            base.Dispose();
        }

        protected override ushort GetUniqueItemId() { return GetUniqueItemId<Plant>(this); }
        protected override ushort GetInvalidItemId() { return ushort.MaxValue; }

        private FloraGrid mGrid;
        private bool mDrought;
        private LandGroup mLandGroup;

        /// <summary>
        /// Reads the location, then the base content, then an optional drought flag, matching the
        /// order used by WriteData.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            mLocation = reader.ReadEnum<Location>();            
            base.ReadData(reader);
            reader.TryRead(out mDrought);
        }

        public uint FileVersion = 0;

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mLocation);
            base.WriteData(writer);
            writer.Write(mDrought);
        }

        protected override void BeforeLoadItem(Plant theItem)
        {
            base.BeforeLoadItem(theItem);
            theItem.FileVersion = FileVersion;
        }

        public void Update(float theDelta)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                Plant plant = GetByIndex(i);
                
                if (plant == null)
                {
                    continue;
                }

                plant.Update(theDelta);
            }
        }
        
        /// <summary>
        /// Walks from the end and yields null after each plant whose hourly update returns true, so
        /// a caller stepping the enumerator once per frame spreads that work over frames.
        /// </summary>
        public IEnumerator HourUpdate(int theDelta)
        {
            for (int anIndex = Count - 1; anIndex >= 0; anIndex--)
            {
                Plant aPlant = GetByIndex(anIndex);
                
                if (aPlant == null)
                {
                    continue;
                }

                if (aPlant.HourUpdate(theDelta))
                {
                    yield return null;
                }
            }
        }

        public void GameUpdate(float theDelta)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                Plant plant = GetByIndex(i);
                
                if (plant == null)
                {
                    continue;
                }

                plant.GameUpdate(theDelta);
            }
        }

        /// <summary>
        /// Returns null when Add rejects the new plant.
        /// </summary>
        public Plant CreatePlant()
        {
            Plant plant = new Plant();
            
            if (!Add(plant))
            {
                return null;
            }

            return plant;
        }

        public Plant GetPlant(ushort theId)
        {
            return Get(theId);
        }

        public void Wither()
        {
            for (int i = 0; i < Count; i++)
            {
                Plant plant = GetByIndex(i);
                
                if (plant == null)
                {
                    continue;
                }
                
                plant.State = PlantState.Wizen;
            }
        }

        /// <summary>
        /// Scans from the end and returns the first match found there. A group without a grid
        /// always returns null.
        /// </summary>
        public Plant GetPlantByPointId(uint thePointId)
        {
            FloraGrid grid = Grid;

            if (grid == null)
            {
                return null;
            }
            
            for (int i = Count - 1; i >= 0; i--)
            {
                Plant plant = GetByIndex(i);

                if (plant.PointId == thePointId)
                {
                    return plant;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Returns null when there is no grid or every point could already hold a plant. The start
        /// index picks x and y in 0..8 and combines them with an eighth and a sixty-fourth of the
        /// grid size. For example, with 128 points, x 3 and y 5 give 3*16+5*2 = 58. While that
        /// point is occupied, the index moves forward 2 to 5 steps with wrap-around, giving up
        /// after as many attempts as the grid has points.
        /// </summary>
        public FloraGridPoint GetFreePoint()
        {
            if (Grid == null || Count >= mGrid.Count)
            {
                return null;
            }
            
            int x = UnityEngine.Random.Range(0, 9);
            int y = UnityEngine.Random.Range(0, 9);
            int index = x * (mGrid.Count >> 3) + y * (mGrid.Count >> 6);
            index = index % mGrid.Count;
            FloraGridPoint point = mGrid.GetByIndex(index);
                
            for (int i = 0; GetPlantByPointId(point.Id) != null; i++)
            {
                if (i >= mGrid.Count)
                {
                    return null;
                }
                    
                index = index + UnityEngine.Random.Range(2, 6);
                    
                if (index >= mGrid.Count)
                {
                    index -= mGrid.Count;
                }

                point = mGrid.GetByIndex(index);
            }

            return point;
        }

        /// <summary>
        /// Starts at the index found near theX and widens by index, not by distance, alternating
        /// forward and backward. It returns the first plant with Hp above zero.
        /// </summary>
        public Plant GetLivePlantNearPosition(float theX)
        {
            int index = GetPlantIndexNearPosition(theX);

            if (index < 0)
            {
                return null;
            }
            
            for (int i = 0; i < Count; i++)
            {
                Plant plant;

                if (index + i < Count)
                {
                    plant = GetByIndex(index + i);
                
                    if (plant.Hp > 0)
                    {
                        return plant;
                    }
                }

                if (index - i >= 0)
                {
                    plant = GetByIndex(index - i);
                
                    if (plant.Hp > 0)
                    {
                        return plant;
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Tries ranges 4, 8, 16, 32, 64 and 128. The next doubling, 256, ends the loop. Each pass
        /// returns the first plant in index order within range, not the nearest one.
        /// </summary>
        public int GetPlantIndexNearPosition(float theX)
        {
            int count = Count;
            
            if (count == 0)
            {
                return -1;
            }

            for (float distance = 4; distance < 200f; distance *= 2)
            {
                int foundedIndex = GetPlantIndexNearPosition(theX, distance);

                if (foundedIndex >= 0)
                {
                    return foundedIndex;
                }
            }

            return -1;
        }

        public int GetPlantIndexNearPosition(float theX, float theRange)
        {
            int count = Count;
            
            if (count == 0)
            {
                return -1;
            }

            for (int i = 0; i < Count; i++)
            {
                Plant plant = GetByIndex(i);
                
                if (Mathf.Abs(plant.Position.x - theX) <= theRange)
                {
                    return i;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Kills each plant and destroys its Unity game object but keeps it in the collection, so
        /// RespawnPlants can bring the same entries back.
        /// </summary>
        public void RemovePlants()
        {
            foreach (Plant plant in this)
            {
                plant.Die();
                
                if (plant.Behaviour != null)
                {
                    UnityEngine.Object.Destroy(plant.Behaviour.gameObject);
                }
            }
        }

        public void RespawnPlants()
        {
            foreach (Plant plant in this)
            {
                plant.BeBorn();
            }
        }

        /// <summary>
        /// The land comes from the location. The cached group is kept while its land matches.
        /// Otherwise the old subscriptions are removed and the new group comes from the session, or
        /// null without a session.
        /// </summary>
        public LandGroup UpdateLandGroup()
        {
            Land land = Locations.GetLand(mLocation);

            if (mLandGroup != null && mLandGroup.Land == land)
            {
                return mLandGroup;
            }
            
            if (mLandGroup != null)
            {
                mLandGroup.DroughtStartEvent -= OnDroughtStartEvent;
                mLandGroup.DroughtStopEvent -= OnDroughtStopEvent;                
            }
                
            IGameSession gameSession = GameSession;
            mLandGroup = gameSession != null ? gameSession.Lands.Get(land) : null;

            if (mLandGroup != null)
            {
                mLandGroup.DroughtStartEvent += OnDroughtStartEvent;
                mLandGroup.DroughtStopEvent += OnDroughtStopEvent;
            }

            return mLandGroup;
        }

        /// <summary>
        /// The cache holds while the stored data's location matches. Without a reachable
        /// GameBalance the result is null.
        /// </summary>
        public FloraGroupData UpdateData()
        {
            if (mData != null && mData.Location == mLocation)
            {
                return mData;
            }
            
            GameBalance gameBalance = GameBalance;
            mData = gameBalance != null ? gameBalance.Flora.Get(mLocation) : null;
            return mData;
        }

        public void UpdateDataState()
        {
            UpdateData();
            UpdateLandGroup();
            
            for (int i = Count - 1; i >= 0; i--)
            {
                Plant plant = GetByIndex(i);
                
                if (plant == null)
                {
                    continue;
                }

                plant.UpdateDataState();
            }
        }
        
        private void OnDroughtStartEvent(LandGroup theLandGroup)
        {
            Wither();
        }

        private void OnDroughtStopEvent(LandGroup theLandGroup) { }

        /// <summary>
        /// Clears first, then places plants at a truncated step of grid size divided by plant
        /// count. The index advances before use, so the first plant lands one step in. For example,
        /// 100 points and 30 ids give step 3, placing plants at indices 3, 6 and so on up to 90. An
        /// empty id list creates no plants.
        /// </summary>
        public bool GeneratePlants()
        {
            Clear();

            GameBalance gameBalance = GameBalance;
            
            if (gameBalance == null || Grid == null || Data == null)
            {
                return false;
            }
            
            System.Collections.Generic.List<string> plantIds = mData.GetPlantIds();
            float delta = (float)mGrid.Count / (float)plantIds.Count;

            for (int i = 0, index = 0; i < plantIds.Count; i++)
            {
                index += (int)delta;

                if (index >= mGrid.Count)
                {
                    index = 0;
                }
                
                FloraGridPoint point = mGrid.GetByIndex(index);

                if (point == null)
                {
                    continue;
                }
                
                string plantId = plantIds[i];
                Quavetro.Game.Settings.Plant plantData = gameBalance.Plants.Get(plantId);
                Plant plant = CreatePlant();
                // Gives a level from 1 up to the plant's LevelCount.
                plant.Level = 1 + UnityEngine.Random.Range(0, 1000) % plantData.LevelCount;
                plant.PointId = point.Id;
                plant.DataId = plantData.Id;
                plant.Position = point.Position;
                plant.RestoreHp();
            }

            return true;
        }
    }
}
