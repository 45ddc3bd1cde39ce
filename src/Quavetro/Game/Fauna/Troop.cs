/*
 * Manages a troop of creatures, kept as an indexed dictionary keyed by creature id, that lives on
 * one fauna grid point and belongs to a Group. The Group supplies the balance, location, grid,
 * creature level and creature registrator. HourUpdate moves the troop through three branches: a
 * vacant troop (no data and not temporary) counts DelayTime down and then regenerates, an unborn
 * troop counts down to BeBorn, and a born troop ages until all its creatures are dead or its
 * lifetime runs out. Regeneration asks the parent for new troop data, rebuilds lifetime and
 * creatures, and sends a respawn event in multiplayer. Balance data and grid point are cached and
 * fetched again whenever DataId or PointId no longer matches them.
 */
using System.Collections.Generic;
using UnityEngine;
using Engine;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using TroopData = Quavetro.Game.Settings.Troop;

namespace Quavetro.Game.Fauna
{
    public class Troop : IndexedDictionary<int, Creature>, IOwnerId<int>,
        IChild, IGameBalanceHolder, IGameSessionHolder
    {
        /// <summary>
        /// Stays InvalidId until it is assigned through IOwnerId or ReadData.
        /// </summary>
        public int Id { get; private set; } = InvalidId;
        /// <summary>
        /// ClearTroop resets the id to this same value. Data is looked up by this id, and when the
        /// lookup yields null the troop counts as Vacant unless it is Temporary.
        /// </summary>
        public string DataId { get; set; } = "NULL";
        public int PointId { get; set; } = InvalidId;
        public int DungeonFloor = InvalidId;
        public const int InvalidId = -1;

        int IOwnerId<int>.Id { get { return Id; } set { Id = value; } }
        /// <summary>
        /// The cast uses 'as', so a parent that is not a Group is stored as null.
        /// </summary>
        object IChild.Parent { get { return Parent; } set { Parent = value as Group; } }
        /// <summary>
        /// Hours left before regeneration (vacant troop) or birth (unborn troop). The hourly update
        /// subtracts the elapsed hours and acts once the value reaches zero or less.
        /// </summary>
        public int DelayTime { get; private set; }
        public Group Parent { get; private set; }
        public IGameSession GameSession { get; }

        public GameBalance GameBalance { get { return Parent != null ? Parent.GameBalance : null; } }
        public int CreaturesLevel { get { return Parent != null ? Parent.CreaturesLevel : 0; } }
        
        /// <summary>
        /// Each read goes through UpdateDataTroop, which also refreshes mData. The properties below
        /// read mData directly, but only after this getter has returned non-null.
        /// </summary>
        public TroopData Data { get { return UpdateDataTroop(); } }
        public FaunaGridPoint Point { get { return UpdatePoint(); } }
        public TargetType TargetType { get { return Data != null ? mData.TargetType : TargetType.None; } }
        public PartOfDay ActivityPeriod { get { return Data != null ? mData.ActivityPeriod : PartOfDay.Any; } }
        public bool Drought { get { return Parent != null && Parent.Drought; } }
        public int LifeTime { get { return mLifeTime; } }
        public IFaunaManager Manager { get { return Parent != null ? Parent.Parent : null; } }
        public bool Temporary { get; set; }
        public bool Borned { get; private set; }
        /// <summary>
        /// With no point the level is int.MaxValue, which makes Regenerable false.
        /// </summary>
        public int PointLevel { get { return Point != null ? mPoint.Level : int.MaxValue; } }
        public bool Immortal { get { return Temporary || (Data != null && mData.Immortal); } }
        public bool IsRespawn { get { return Data != null && mData.IsRespawn; } }

        /// <summary>
        /// An explicitly set registrator wins. Otherwise the parent's TroopRegistrator is fetched
        /// and cached. With no parent the getter returns null without caching, so a parent assigned
        /// later can still supply one.
        /// </summary>
        public ICreatureRegistrator CreatureRegistrator
        {
            get
            {
                if (mCreatureRegistrator != null)
                {
                    return mCreatureRegistrator;
                }

                if (Parent == null)
                {
                    return null;
                }

                mCreatureRegistrator = Parent.TroopRegistrator;
                return mCreatureRegistrator;
            }
            set { mCreatureRegistrator = value; }
        }

        public Location Location { get { return Parent != null ? Parent.Location : Location.Unknown; } }
        public Land Land { get { return Locations.GetLand(Location); } }
        public bool Vacant { get { return !Temporary && Data == null; } }
        public bool IsEmpty { get { return Count == 0; } }

        /// <summary>
        /// True when at least one creature reports Instatiated. An empty troop gives false.
        /// </summary>
        public bool Instantiated
        {
            get
            {
                for (int i = Count, j = 0; j < i; j++)
                {
                    Creature creature = GetCreature(j);
                    if (creature.Instatiated)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        
        /// <summary>
        /// True only when every creature is dead, so an empty troop also counts as dead.
        /// </summary>
        public bool Dead
        {
            get
            {
                for (int i = Count, j = 0; j < i; j++)
                {
                    Creature creature = GetCreature(j);
                    if (!creature.Dead)
                    {
                        return false;
                    }
                }
                
                return true;
            }
        }

        public bool OutDated { get { return !Immortal && mTime >= LifeTime; } }
        /// <summary>
        /// For example, PointLevel 10 passes and 11 does not. A troop with no point never passes.
        /// </summary>
        public bool Regenerable { get { return !Temporary && PointLevel <= 10; } }
        private TroopData mData;
        public PartOfDay PreferedActivityPeriod;

        public Troop() : base(false)
        {
            // The session is resolved once, at construction, and stays fixed for this instance.
            GameSession = DContainer.Resolve<IGameSession>();
        }

        /// <summary>
        /// Ids come from the registrator when one is available, otherwise from the ids already held
        /// by this troop.
        /// </summary>
        protected override int GetUniqueItemId()
        {
            return CreatureRegistrator != null ? CreatureRegistrator.GetUniqueCreatureId() : GetUniqueItemId<Creature>(this);
        }

        protected override int GetInvalidItemId() { return InvalidId; }

        private FaunaGridPoint mPoint;
        private int mTime;
        private int mLifeTime = 48;
        private ICreatureRegistrator mCreatureRegistrator;

        /// <summary>
        /// Creatures are unregistered before the base disposal empties the collection. Calling the
        /// getter first fills mCreatureRegistrator from Parent, which is why the field is non-null
        /// inside the loop.
        /// </summary>
        public override void Dispose()
        {
            if (CreatureRegistrator != null)
            {
                foreach (Creature creature in this)
                {
                    mCreatureRegistrator.UnregisterCreature(creature);
                }
            }

            base.Dispose();
            mCreatureRegistrator = null;
            Parent = null;
            mData = null;
        }

        /// <summary>
        /// The fields are read in the same order WriteData writes them. The three trailing values
        /// are read only while the block still has data, so a shorter block keeps the current
        /// mTime, PreferedActivityPeriod and mLifeTime (48 by initializer). The lifetime is read
        /// only when the age was present.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            Id = reader.ReadInt();
            DataId = reader.ReadString();
            PointId = reader.ReadInt();
            DelayTime = reader.ReadInt();
            Borned = reader.ReadBool();
            DungeonFloor = reader.ReadInt();
            Temporary = reader.ReadBool();
            mItemCount = reader.ReadInt();
            
            if (!reader.Eob)
            {
                reader.TryRead(out mTime);
                
                if (!reader.Eob)
                {
                    reader.TryReadEnum(out PreferedActivityPeriod);
                }

                if (!reader.Eob)
                {
                    reader.TryRead(out mLifeTime);
                }
            }
        }

        public uint FileVersion = 0;

        /// <summary>
        /// Always writes the full set, including the trailing age, preferred period and lifetime
        /// that ReadData treats as optional.
        /// </summary>
        public override void WriteData(BlockWriter writer)
        {
            writer.Write(Id);
            writer.Write(DataId);
            writer.Write(PointId);
            writer.Write(DelayTime);
            writer.Write(Borned);
            writer.Write(DungeonFloor);
            writer.Write(Temporary);
            writer.Write(mItems.Count); 
            writer.Write(mTime);
            writer.Write(PreferedActivityPeriod);
            writer.Write(mLifeTime);
        }

        /// <summary>
        /// Registration comes first. If the registrator rejects the creature, it is never added and
        /// false is returned.
        /// </summary>
        public override bool Add(Creature theCreature)
        {
            if (CreatureRegistrator != null)
            {
                if (!mCreatureRegistrator.RegisterCreature(theCreature))
                {
                    return false;
                }
            }
            
            return base.Add(theCreature);
        }

        /// <summary>
        /// Unregistration happens only after a successful removal, so a creature this troop does
        /// not hold is never unregistered.
        /// </summary>
        public override bool Remove(Creature theCreature)
        {
            if (!base.Remove(theCreature))
            {
                return false;
            }
            
            if (CreatureRegistrator != null)
            {
                mCreatureRegistrator.UnregisterCreature(theCreature);
            }
            
            return true;
        }

        public override void Clear()
        {
            if (CreatureRegistrator != null)
            {
                foreach (Creature creature in this)
                {
                    mCreatureRegistrator.UnregisterCreature(creature);
                }
            }

            base.Clear();
        }
        
        /// <summary>
        /// Passes this troop's FileVersion to each creature before it is loaded.
        /// </summary>
        protected override void BeforeLoadItem(Creature theItem)
        {
            base.BeforeLoadItem(theItem);
            theItem.FileVersion = FileVersion;
        }

        /// <summary>
        /// Without an explicit id, a unique one is generated. If Add fails, the new creature is
        /// disposed and null is returned.
        /// </summary>
        public Creature AddCreature(int theCreatureId = InvalidId)
        {
            Creature creature = new Creature();

            if (theCreatureId == InvalidId)
            {
                theCreatureId = GetUniqueItemId();
            }
            
            ((IOwnerId<int>)creature).Id = theCreatureId;
            
            if (!Add(creature))
            {
                creature.Dispose();
                return null;
            }

            return creature;
        }
        
        public Creature GetCreature(int theIndex)
        {
            return GetByIndex(theIndex);
        }

        /// <summary>
        /// Does nothing and returns false if the troop is already born. Otherwise it resets the
        /// birth countdown and the age, and tells the multiplayer layer about the birth.
        /// </summary>
        public bool BeBorn()
        {
            if (Borned)
            {
                return false;
            }

            Borned = true;
            DelayTime = 0;
            mTime = 0;

            if (GameSession.IsMultiplayer)
            {
                GameSession.Multiplayer.TroopBeBorn(this);
            }
            
            return true;
        }

        public void WaitBirth()
        {
            Borned = false;
            // The wait is the respawn time from data, or 0 when there is no data, so the next
            // unborn hourly tick can already reach birth.
            Wait(Data != null ? mData.RespawnTime.GetValue() : 0);
        }

        public void Wait(int theDuration)
        {
            DelayTime = theDuration;
        }
        
        /// <summary>
        /// Walks from the end so that removing an entry at or after the current index during the
        /// pass does not skip creatures still to visit.
        /// </summary>
        public void Update(float theDelta)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                Creature creature = GetByIndex(i);
                creature.Update(theDelta);
            }
        }

        /// <summary>
        /// Returns true when the tick changed state (regenerated, born, killed or death-processed).
        /// Vacant is checked before Borned, so a troop without data regenerates regardless of its
        /// birth flag.
        /// </summary>
        public bool HourUpdate(int theHours)
        {
            if (Vacant)
            {
                return VacantTroopUpdate(theHours);
            }

            if (!Borned)
            {
                return WhaitBirthTroopUpdate(theHours);
            }

            return BornedTroopUpdate(theHours);
        }

        /// <summary>
        /// For example, DelayTime 5 ticked by 3 hours leaves 2 and returns false. A further 2 hours
        /// reaches 0 and regenerates with immediate birth.
        /// </summary>
        private bool VacantTroopUpdate(int theHours)
        {
            DelayTime -= theHours;
                
            if (DelayTime > 0)
            {
                return false;
            }

            DelayTime = 0;
            RegenerateTroop(true);
            return true;
        }

        /// <summary>
        /// If all creatures are already dead, death handling runs instead of ageing. For example,
        /// LifeTime 48, age 47 and 2 hours gives 49, so the creatures die silently, but only when
        /// no creature is Instantiated.
        /// </summary>
        private bool BornedTroopUpdate(int theHours)
        {
            if (Dead)
            {
                OnDeathProcess();
                return true;
            }

            mTime += theHours;

            if (!Immortal && mTime >= LifeTime && !Instantiated)
            {
                Die();
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Once the countdown expires, a troop targeting a castle in a location without a human
        /// landlord is postponed 24 to 47 hours (Unity's integer Range excludes its maximum).
        /// </summary>
        private bool WhaitBirthTroopUpdate(int theHours)
        {
            DelayTime -= theHours;

            if (DelayTime > 0)
            {
                return false;
            }

            if (IsTargetCastle() && !GameSession.Actors.IsHumanLandlord(Location))
            {
                DelayTime = Random.Range(24, 48);
                return false;
            }

            return BeBorn();
        }

        /// <summary>
        /// Refreshes the cached data and point, then each creature's own data.
        /// </summary>
        public void UpdateDataState()
        {
            UpdateDataTroop();
            UpdatePoint();
            
            for (int i = Count - 1; i >= 0; i--)
            {
                Creature creature = GetByIndex(i);
                
                if (creature == null)
                {
                    continue;
                }

                creature.UpdateDataState();
            }
        }

        /// <summary>
        /// The cache holds while the stored data's Id still equals DataId. Without a reachable
        /// GameBalance the result is null.
        /// </summary>
        private TroopData UpdateDataTroop()
        {
            if (mData != null && mData.Id == DataId)
            {
                return mData;
            }

            GameBalance gameBalance = GameBalance;
            mData = gameBalance != null ? gameBalance.Troops.GetTroop(DataId) : null;
            return mData;
        }

        /// <summary>
        /// The cache holds while the stored point's Id still equals PointId. Without a parent or
        /// grid the result is null.
        /// </summary>
        private FaunaGridPoint UpdatePoint()
        {
            if (mPoint != null && mPoint.Id == PointId)
            {
                return mPoint;
            }

            mPoint = Parent != null && Parent.FaunaGrid != null ? Parent.FaunaGrid.Get(PointId) : null;
            return mPoint;
        }
        
        /// <summary>
        /// A temporary troop is destroyed by its parent in single player and left as is in
        /// multiplayer. Otherwise only a single-player session or the multiplayer server goes on,
        /// and only a respawning troop is regenerated, born at once just when it is OutDated.
        /// </summary>
        private void OnDeathProcess()
        {
            IGameSession gameSession = GameSession;

            if (gameSession == null)
            {
                return;
            }
            
            if (Temporary)
            {
                if (!gameSession.IsMultiplayer && Parent != null)
                {
                    Parent.DestroyTroop(this);
                }
                
                return;
            }

            if (gameSession.IsMultiplayer && !gameSession.Multiplayer.IsServer())
            {
                return;
            }
            
            if (IsRespawn)
            {
                RegenerateTroop(OutDated);
            }
        }

        /// <summary>
        /// Keeps the current DataId and rebuilds creatures and lifetime. The troop is then born at
        /// once if it is not Immortal and its current age already reaches the new lifetime, and
        /// waits for birth otherwise.
        /// </summary>
        public void RestoreTroop()
        {
            GenerateCreatures();
            GenerateLifeTime();
            
            if (OutDated)
            {
                BeBorn();
            }
            else
            {
                WaitBirth();
            }

            if (GameSession.IsMultiplayer)
            {
                GameSession.Multiplayer.SendClientEvent(MultiplayerEvent.TROOP_RESPAWN, Id, GetData());
            }
        }

        /// <summary>
        /// The parent chooses new data from the point level, the highest player level on this land,
        /// the difficulty and the preferred period. On failure the troop is cleared, retried after
        /// 24 to 47 hours, and false is returned.
        /// </summary>
        public bool RegenerateTroop(bool theBirthImmediately)
        {
            IGameSession gameSession = GameSession;
            
            if (gameSession == null || Parent == null)
            {
                return false;
            }

            int playerLevel = gameSession.Actors.GetMaxPlayerLevel(Land);

            TroopData newTroop;

            if (!Parent.TryGetTroopData(out newTroop, PointLevel, playerLevel, gameSession.GameTimer.DifficultyLevel,
                PreferedActivityPeriod))
            {
                ClearTroop();
                DelayTime = Random.Range(24, 48);
                return false;
            }

            // Clearing the flag first lets BeBorn below succeed for a troop that was already born.
            Borned = false;
            DataId = newTroop.Id;
            GenerateLifeTime();
            GenerateCreatures();
            
            // A castle-targeting troop always waits for birth, even when immediate birth is
            // requested.
            if (theBirthImmediately && !IsTargetCastle())
            {
                BeBorn();
            }
            else
            {
                WaitBirth();
            }

            if (gameSession.IsMultiplayer)
            {
                gameSession.Multiplayer.SendClientEvent(MultiplayerEvent.TROOP_RESPAWN, Id, GetData());
            }

            return true;
        }
        
        public bool IsTargetCastle()
        {
            return TargetType == TargetType.Castle;
        }

        /// <summary>
        /// Creatures die silently first, then Clear unregisters and removes them. The troop is left
        /// without data, unborn and with zero countdown and age.
        /// </summary>
        public void ClearTroop()
        {
            Die();
            Clear();
            DataId = "NULL";
            Borned = false;
            DelayTime = 0;
            mTime = 0;
        }

        public void Die()
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                Creature creature = GetCreature(i);
                creature.SilentDie();
            }
        }

        public int GenerateLifeTime()
        {
            // Uses the data's lifetime value, or 48 to 95 hours when there is no data.
            mLifeTime = Data != null ? Data.LifeTime.GetValue() : Random.Range(48, 96);
            return mLifeTime;
        }

        /// <summary>
        /// Adds creatures of a single data id at exactly the given position without clearing
        /// existing ones. A count of zero or less adds nothing, and the method still returns true.
        /// </summary>
        public bool CreateCreatures(Vector2 thePosition, string theCreatureId, int theCreatureCount)
        {
            for (int i = 0; i < theCreatureCount; i++)
            {
                Creature creature = AddCreature();
                creature.Position = thePosition;
                creature.HomePositionX = thePosition.x;
                creature.DataId = theCreatureId;
                creature.Level = CreaturesLevel;
                creature.UpdateCharacteristics();
                creature.RestoreHp();
                creature.UpdateAi();
            }
            
            return true;
        }

        public bool GenerateCreatures()
        {
            FaunaGridPoint point = Point;
            return CreateCreatures(point.Position);
        }

        /// <summary>
        /// Clear runs before the checks, so the troop is emptied even when it returns false.
        /// </summary>
        public bool CreateCreatures(Vector2 thePosition)
        {
            Clear();

            if (Data == null || Parent == null)
            {
                return false;
            }

            System.Collections.Generic.List<int> restCreatureIndices = new System.Collections.Generic.List<int>(mData.Creatures.Count);
            
            for (int i = 0; i < mData.Creatures.Count; i++)
            {
                restCreatureIndices.Add(i);
            }
                
            // For example, with 3 creature ids and CreatureCount 5: iterations 0 to 2 use each id
            // once (in random order when Shuffle is set), and iterations 3 and 4 fall back to
            // indices 3 and 4, which are skipped, leaving 3 creatures.
            for (int i = 0; i < mData.CreatureCount; i++)
            {
                int creatureIndex = i;

                if (mData.Shuffle && restCreatureIndices.Count > 0)
                {
                    int restIndex = Random.Range(0, restCreatureIndices.Count);
                    creatureIndex = restCreatureIndices[restIndex];
                    restCreatureIndices.RemoveAt(restIndex);
                }

                if (creatureIndex >= mData.Creatures.Count)
                {
                    continue;
                }

                string creatureId = mData.Creatures[creatureIndex];
                Creature creature = AddCreature();
                creature.DataId = creatureId;
                creature.Level = CreaturesLevel;
                creature.UpdateCharacteristics();
                creature.RestoreHp();
                
                float offsetX = 0f;

                // The first creature stands exactly on the point. Later ones are shifted by
                // -100..99 divided by 40, that is -2.5 to 2.475. Every spawn is also raised by 2.5
                // on y.
                if (i != 0)
                {
                    offsetX = (Random.Range(-100, 100) / 40f);
                }
                
                Vector2 spawnPosition = new Vector2(thePosition.x + offsetX, thePosition.y + 2.5f);
                creature.HomePositionX = spawnPosition.x;
                creature.Position = spawnPosition;
                
                // A boss spawned in the parent's dungeon gets the id of a chest found at its spawn
                // position.
                ushort chestId;
                if (creature.Boss && Parent != null && Parent.Dungeon != null 
                    && Parent.Dungeon.FindChest(spawnPosition, out chestId))
                {
                    creature.ChestId = chestId;
                }                
                
                creature.UpdateAi();
            }
            
            return true;
        }

        /// <summary>
        /// Reapplies the parent's current creature level to every creature, or 0 when there is no
        /// parent, and recomputes their characteristics.
        /// </summary>
        public void UpdateCreaturesLevel()
        {
            int creaturesLevel = CreaturesLevel;
            
            for (int i = Count - 1; i >= 0; i--)
            {
                Creature creature = GetCreature(i);
                
                if (creature == null)
                {
                    continue;
                }

                creature.Level = creaturesLevel;
                creature.UpdateCharacteristics();
            }
        }
    }
}
