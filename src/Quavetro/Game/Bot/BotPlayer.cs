/*
 * Drives a computer-controlled actor. Each frame, Update converts elapsed seconds into game hours,
 * advances an evolution timeline taken from the assigned BotMind, and runs timers for respawn,
 * repair, plant collecting, attacks, castle upgrades and workshop chest refills. Timeline keys are
 * dispatched by type to handlers that upgrade the home castle and side buildings, equip items, add
 * experience or money, dig dungeon floors and fill the workshop chest. In multiplayer the work is
 * split by role: the timers run only on the server or the scene owner, and several actions are
 * sent as multiplayer events instead of being applied locally. SetMind must be called and Start
 * must succeed before Update does anything past the base update. The saved timeline time and key
 * index let Start resume from the stored position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;
using Engine.Common;
using Engine.Storage;
using Quavetro.Entities;
using Quavetro.Game.Base;
using Quavetro.Game.Storages;
using Quavetro.Game.Inventories;
using Quavetro.Game.Items;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Scenes;
using Quavetro.Game.Bot.Evolution;
using Quavetro.Game.Bot.SimpleAi;
using Quavetro.Game.Utils;
using Quavetro.Game.Flora;
using Quavetro.Game.Settings;
using Spine;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Bot
{
    public class BotPlayer : Actor
    {
        /// <summary>
        /// Timeline position, copied from the evolution player on every active update. WriteData
        /// persists it, and Start passes it back to Play so a loaded bot resumes its timeline.
        /// </summary>
        protected double mBotTime = 0;
        /// <summary>
        /// Next timeline key index as of the last update, or -1 before any update or load. Update
        /// compares it with KeyCount to decide when chest refills begin.
        /// </summary>
        protected int mBotTimeKey = -1;
        public int BotMindIndex = 0;
        protected BotMind mMind = null;
        /// <summary>
        /// Separate on-scene AI, created once in the constructor. Update drives it with the
        /// real-second delta rather than game hours.
        /// </summary>
        protected readonly SimpleAi.BotAi mAi;

        protected TimelinePlayer mEvolutionPlayer = new TimelinePlayer();
        /// <summary>
        /// The respawn, chest and castle timers count down toward zero. The attack, repair and
        /// collecting timers count up toward a period, where a period of exactly 0 means it has not
        /// yet been drawn from the mind.
        /// </summary>
        protected float mRespawnTime = 0;
        protected float mAttackTime = 0;
        protected float mAttackPeriod = 0;
        protected float mRepairTime = 0;
        protected float mRepairPeriod = 0;
        protected float mCollectingTime = 0;
        protected float mCollectingPeriod = 0;
        protected float mChestItemsPeriod = 0;
        protected float mCastleUpgradePeriod = 0;
        protected int ownerID = -1;
        /// <summary>
        /// Set by Start and cleared by Stop. While it is false, Update returns right after the base
        /// update.
        /// </summary>
        protected bool mActive = false;

        /// <summary>
        /// True only while SilentDie's call to Die is running, so code reacting to the death can
        /// read SilentDeath.
        /// </summary>
        protected bool mSilentDeath = false;

        public float VisibleRange { get; set; } = 200f;

        public BotPlayer() 
        {
            mAi = new SimpleAi.BotAi(this);
            mActorType = ActorType.Bot;
        }

        public bool IsActive { get { return mActive; } }
        public BotBehaviour Behaviour { get { return mBehaviour as BotBehaviour; } }
        public BotMind Mind { get { return mMind; } }
        public double EvolutionTime { get { return mEvolutionPlayer.Time; } }
        public int OwnerID { get { return ownerID; } set { ownerID = value; } }
        public SimpleAi.BotAi Ai { get { return mAi; } }

        public bool SilentDeath { get { return mSilentDeath; } }

        /// <summary>
        /// Clears the silent-death flag after the base call so a re-exposed bot does not carry it
        /// over.
        /// </summary>
        public override void Expose() 
        {
            base.Expose();

            mSilentDeath = false;
        }

        /// <summary>
        /// Reads fields in the order WriteData writes them. The silent-death flag is optional, so a
        /// block that ends before it still loads, and the flag is forced back to false afterwards.
        /// </summary>
        public override void ReadData(BlockReader reader) {
            base.ReadData(reader);
            reader.TryRead(out mBotTime);
            reader.TryRead(out mBotTimeKey);
            reader.TryRead(out BotMindIndex);

            if (!reader.Eob)
            {
                reader.TryRead(out mSilentDeath);
            }

            mSilentDeath = false;
        }

        public override void WriteData(BlockWriter writer) {
            base.WriteData(writer);
            writer.Write(mBotTime);
            writer.Write(mBotTimeKey);
            writer.Write(BotMindIndex);
            writer.Write(mSilentDeath);
        }

        /// <summary>
        /// Per-frame driver. The timers and the timeline run in game hours, while the simple AI
        /// receives the raw seconds delta.
        /// </summary>
        public override void Update(float theDelta)
        {
            base.Update(theDelta);

            if (mActive==false)
                return;

            if (Loser)
                return;

            float hours_delta = Kernel.GameBalance.DayCycleSettings.ConvertSecToHours(theDelta);

            //#GameMultiplayers
            if (
                Kernel.GameSession.IsMultiplayer
                && Kernel.SceneLoader.location == Location
                ) {
                    // When the bot's location is the loaded scene, the behaviour AI is started if
                    // IsSceneOwner(-1) holds and stopped otherwise.
                    if (!Kernel.Multiplayers.IsSceneOwner(-1)) {
                        
                        if (Behaviour != null) {
                            Behaviour.Ai.StopAi();
                        }
                        
                    }
                    else {
                        if (Behaviour != null) {
                            Behaviour.Ai.StartAi();
                        }
                    }
            }
            
            mEvolutionPlayer.Update(hours_delta);

            // At this point mBotTimeKey still holds the previous update's next key index. Chest
            // refills begin only once that index has reached KeyCount, and in multiplayer only the
            // server performs them.
            if (mBotTimeKey >= mEvolutionPlayer.KeyCount) {
                if (!Kernel.GameSession.IsMultiplayer || Kernel.Multiplayers.IsServer()) {
                    UpdateChestItemsTimer(hours_delta);
                }
            }

            bool has_human_player_on_location = Kernel.GameSession.Actors.IsAnyHumanPlayersOnLocation(Location);

            // Copied every frame so WriteData saves the current timeline position.
            mBotTime = mEvolutionPlayer.Time;
            mBotTimeKey = mEvolutionPlayer.NextKeyIndex;
            
            if (Kernel.GameSession.IsMultiplayer) {

                // In multiplayer the timers run on the server when no human is on the location.
                // When a human is present, they run on the scene owner that has this location
                // loaded. Any other peer returns here and never reaches the simple AI below.
                if (!has_human_player_on_location && Kernel.Multiplayers.IsServer() || has_human_player_on_location && Kernel.SceneLoader.location == Location && Kernel.Multiplayers.IsSceneOwner(-1)) {
                    UpdateRespawnTimer(hours_delta);
                    UpdateRepairTimer(hours_delta);
                    UpdateCollectingTimer(hours_delta);
                    UpdateAttackTimer(hours_delta);
                    UpdateCastleUpgradeTimer(hours_delta);
                    if ( Inventory != null ) Inventory.Equipment.SelectWeapon();
                }
                else {
                    return;
                }
            }
            else {
                UpdateRespawnTimer(hours_delta);
                UpdateRepairTimer(hours_delta);
                UpdateCollectingTimer(hours_delta);
                UpdateAttackTimer(hours_delta);
                UpdateCastleUpgradeTimer(hours_delta);
                if ( Inventory != null ) Inventory.Equipment.SelectWeapon();
            }

            // The simple AI runs only while the bot is alive, has no behaviour object, and shares
            // its location with no human; otherwise it is stopped and its target cleared. A
            // successful start puts the bot at y = 0.
            if (mAi != null) {
                if (IsAlive() && mBehaviour == null && !has_human_player_on_location) {
                    if (mAi.Start()) {
                        Position = new Vector2(Position.x, 0);
                    }
                }
                else {
                    mAi.Stop();
                    mAi.Target = null;
                }

                mAi.Update(theDelta);
            }
        }

        /// <summary>
        /// Die runs with SilentDeath true and the flag is cleared right afterwards, so only code
        /// executed inside Die sees it set.
        /// </summary>
        public void SilentDie()
        {
            mSilentDeath = true;
            Die();
            mSilentDeath = false;
        }

        /// <summary>
        /// Assigning a mind also redraws the respawn and castle upgrade periods from it. The
        /// attack, repair and collecting periods are drawn lazily by their own timers.
        /// </summary>
        public void SetMind(BotMind theMind) {
            mMind = theMind;
            SetRespawnTime();
            SetCastleUpgradeTimer();
        }

        public void SetRespawnTime() {
            if (mMind != null) {
                mRespawnTime = mMind.RespawnDuration.GetValue();
            }
        }

        /// <summary>
        /// Counts down only while the bot is dead. At 0 or below, the bot respawns directly in
        /// single player, or a BOT_RESPAWN event with the bot id is sent in multiplayer, and a new
        /// duration is drawn. Example: with a duration of 2 and a delta of 0.5, the value reaches 0
        /// after four dead updates, and the fifth respawns the bot.
        /// </summary>
        protected void UpdateRespawnTimer(float theDelta) {
            if (Alive == true) {
                return;
            }

            if (mRespawnTime <= 0) {
                if (!Kernel.GameSession.IsMultiplayer) {
                    OnRespawnTimer();
                }
                else {
                    //#GameMultiplayers
                    Kernel.Multiplayers.SendEvent(Quavetro.Game.Utils.MultiplayerEvent.BOT_RESPAWN, Kernel.Multiplayers.GetBotID(this));
                }
                SetRespawnTime();
            }
            else if(mRespawnTime > 0) {
                mRespawnTime -= theDelta;
            }
        }

        /// <summary>
        /// A bot that owns the land it stands on is revived in place. Otherwise it is sent to its
        /// home location with refreshed characteristics and full HP, and its scene object is
        /// destroyed.
        /// </summary>
        public void OnRespawnTimer() {
            if(OwnsCurrentLand())
            {
                Resuscitate();
            }
            else
            {
                Location = HomeLocation;
                UpdateCharacteristics();
                SetHpToMax();
                if(ActorBehaviour != null)
                {
                    UnityEngine.Object.Destroy(ActorBehaviour.gameObject);
                }
            }
        }

        /// <summary>
        /// Paused while a behaviour object exists. The first call with a period of 0 only draws the
        /// period. After that, time accumulates until it reaches the period; then the period is
        /// subtracted so any overshoot carries over, a fresh period is drawn, and an attack is
        /// tried. Example: period 3, time 2.9 and delta 0.5 give 3.4; the next call subtracts 3,
        /// leaving 0.4, and attacks.
        /// </summary>
        protected void UpdateAttackTimer(float theDelta) {
            if (Behaviour != null) {
                return;
            }

            if (mAttackPeriod.Equals(0) == true) {
                if (mMind != null) {
                    mAttackPeriod = mMind.AttackPeriod.GetValue();
                }
            }
            else if (mAttackTime < mAttackPeriod) {
                mAttackTime += theDelta;
            }
            else {
                mAttackTime -= mAttackPeriod;
                if (mMind != null) {
                    mAttackPeriod = mMind.AttackPeriod.GetValue();
                }
                TryAttack();
            }
        }

        /// <summary>
        /// Each time this countdown drops to 0 or below, it refills the home workshop chest with
        /// the mind's ChestItems and draws the next period. Without a mind it stays at or below 0
        /// and does nothing.
        /// </summary>
        protected void UpdateChestItemsTimer(float delta) {
            if (mChestItemsPeriod <= 0) {
                if (mMind != null) {
                    mChestItemsPeriod = mMind.ChestItemsPeriod.GetValue();
                    Kernel.GameSession.Chests.AddItems(Quavetro.Game.Base.Lands.GetWorkshop(HomeLand), mMind.ChestItems);
                }
            }
            else {
                mChestItemsPeriod -= delta;
            }
        }

        protected void SetCastleUpgradeTimer() {
            if (mMind != null) {
                mCastleUpgradePeriod = mMind.CastleUpgradePeriod.GetValue();
            }
        }

        /// <summary>
        /// When the countdown runs out, a new period is drawn and OnCastleKey is called with no
        /// key, producing the same castle upgrade a Castle timeline key triggers.
        /// </summary>
        protected void UpdateCastleUpgradeTimer(float delta) {
            if (mCastleUpgradePeriod <= 0) {
                SetCastleUpgradeTimer();
                OnCastleKey(null);
            }
            else {
                mCastleUpgradePeriod -= delta;
            }
        }

        /// <summary>
        /// Uses the same accumulate-and-carry pattern as the attack timer, but without the
        /// behaviour check. Each expiry repairs either the castle or the side buildings.
        /// </summary>
        protected void UpdateRepairTimer(float theDelta) {
            if (mRepairPeriod.Equals(0) == true) {
                if (mMind != null) {
                    mRepairPeriod = mMind.RepairPeriod.GetValue();
                }
            }
            else if (mRepairTime < mRepairPeriod) {
                mRepairTime += theDelta;
            }
            else {
                mRepairTime -= mRepairPeriod;
                if (mMind != null) {
                    mRepairPeriod = mMind.RepairPeriod.GetValue();
                }
                OnRepairBuildings();
            }
        }

        /// <summary>
        /// Uses the same pattern again; each expiry tries to harvest a nearby plant.
        /// </summary>
        protected void UpdateCollectingTimer(float theDelta) {
            if (mCollectingPeriod.Equals(0) == true) {
                if (mMind != null) {
                    mCollectingPeriod = mMind.CollectingPeriod.GetValue();
                }
            }
            else if (mCollectingTime < mCollectingPeriod) {
                mCollectingTime += theDelta;
            }
            else {
                mCollectingTime -= mCollectingPeriod;
                if (mMind != null) {
                    mCollectingPeriod = mMind.CollectingPeriod.GetValue();
                }
                TryCollect();
            }
        }

        public void SetBehaviour(BotBehaviour theBehaviour) {
            mBehaviour = theBehaviour;
        }

        /// <summary>
        /// Fails without a mind. Otherwise it plays the mind's evolution timeline from the saved
        /// time and key index, hooks the key and stop handlers, and marks the bot active.
        /// </summary>
        public bool Start() {
            if (mMind == null) {
                return false;
            }

            mEvolutionPlayer.Play(mMind.EvolutionTimeline, mBotTime, mBotTimeKey);
            mEvolutionPlayer.KeyEvent += OnEvolutionKey;
            mEvolutionPlayer.StopEvent += OnEvolutionStop;
            mActive = true;

            return true;
        }

        /// <summary>
        /// Returns false if the bot is already inactive; otherwise stops the timeline and the
        /// behaviour AI. The timeline handlers are removed only by OnEvolutionStop.
        /// </summary>
        public bool Stop() {
            if (mActive == false) {
                return false;
            }
            mEvolutionPlayer.Stop();
            mActive = false;
            if (Behaviour != null)
                Behaviour.Ai.StopAi();

            return true;
        }

        /// <summary>
        /// In single player the key is applied at once. In multiplayer nothing is applied here: the
        /// key is sent as BOT_TIMELINE_KEY with the bot id and the key's index in the timeline, and
        /// it is dropped if either value is -1.
        /// </summary>
        private void OnEvolutionKey(TimelinePlayer thePlayer, Key theKey) {
            //#GameMultiplayers
            if (!Kernel.GameSession.IsMultiplayer) {
                EvolutionKeyHandler(theKey);
            }
            else {
                int bot_id = Kernel.Multiplayers.GetBotID(this);
                int key_index = thePlayer.GetKeyIndex(theKey);
                if (bot_id != -1 && key_index != -1) {
                    Kernel.Multiplayers.SendEvent(Quavetro.Game.Utils.MultiplayerEvent.BOT_TIMELINE_KEY, bot_id, key_index);
                }
            }
        }

        /// <summary>
        /// Applies the key found at the given index of this bot's own timeline, the counterpart of
        /// the index sent above.
        /// </summary>
        public void OnEvolutionKey(int key_index) {
            Key key = mEvolutionPlayer.GetKey(key_index);
            EvolutionKeyHandler(key);
        }

        /// <summary>
        /// Key types with no case here, such as Flora, are ignored.
        /// </summary>
        private void EvolutionKeyHandler(Key theKey) {
            switch (theKey.KeyType) {
                case Key.Type.Castle:
                    OnCastleKey(theKey as KeyCastle);
                    break;
                case Key.Type.Inventory:
                    OnInventoryKey(theKey as KeyInventory);
                    break;
                case Key.Type.Experience:
                    OnExperienceKey(theKey as KeyExperience);
                    break;
                case Key.Type.Support:
                    OnSupportKey(theKey as KeySupport);
                    break;
                case Key.Type.Workshop:
                    OnWorkshopKey(theKey as KeyWorkshop);
                    break;
                case Key.Type.DungeonDigging:
                    OnDungeonDiggingKey(theKey as KeyDungeonDigging);
                    break;
                case Key.Type.Money:
                    OnMoneyKey(theKey as KeyMoney);
                    break;
                case Key.Type.WorkshopChest:
                    OnWorkshopChestKey(theKey as KeyWorkshopChest);
                    break;
            }
        }

        /// <summary>
        /// Unhooks both handlers that Start attached.
        /// </summary>
        private void OnEvolutionStop(TimelinePlayer thePlayer) {
            mEvolutionPlayer.KeyEvent -= OnEvolutionKey;
            mEvolutionPlayer.StopEvent -= OnEvolutionStop;
        }

        /// <summary>
        /// Also called with null by the castle upgrade timer; the key itself is not read. Skipped
        /// while a human is on the home location, on a multiplayer client, or when the home land
        /// has no building group.
        /// </summary>
        public void OnCastleKey(KeyCastle theKey) {
            if (Kernel.GameSession.Actors.IsAnyHumanPlayersOnLocation(HomeLocation) || 
                (Kernel.GameSession.IsMultiplayer && !Kernel.Multiplayers.IsServer()) // #GameMultiplayers
                ) return;
            
            BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(this.HomeLand);
            if (group == null) return;

            group.Castle.RandomUpgradeCastle(this);
        }

        /// <summary>
        /// Each listed item id is equipped into the slot that its armor or weapon type maps to.
        /// </summary>
        private void OnInventoryKey(KeyInventory theKey) {
            foreach(ItemPack item in theKey.Items) {
                TryEquipeItem(item.ItemId);
            }
        }

        /// <summary>
        /// In multiplayer, only the server adds the experience.
        /// </summary>
        protected void OnExperienceKey(KeyExperience theKey) {
            //#GameMultiplayers
            if (Kernel.GameSession.IsMultiplayer && !Kernel.Multiplayers.IsServer()) return;

            foreach (KeyExperience.Item item in theKey.Items) {
                Experience.AddSkillExperience(item.type, item.value);
            }
        }

        /// <summary>
        /// Each item names a side and a building type. An empty slot (level 0) gets that type
        /// built, a slot of the same type is upgraded, and a slot of another type is removed and
        /// rebuilt as the new type. Example: the left slot holds type A at level 2 and the item
        /// asks for type B, so A is removed and B is created.
        /// </summary>
        protected void OnSupportKey(KeySupport theKey) {
            if (Kernel.GameSession.Actors.IsAnyHumanPlayersOnLocation(HomeLocation) || 
                (Kernel.GameSession.IsMultiplayer && !Kernel.Multiplayers.IsServer()) // #GameMultiplayers
                ) return;
                
            BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(this.HomeLand);
            if (group == null) return;

            foreach (KeySupport.Item item in theKey.Items) {

                Buildings.Building building = group.GetMiniBuilding(item.side);
                if (building == null) continue;

                if (building.Level == 0) {
                    building.CreateBuilding(item.type);
                }
                else if (building.Type == item.type ) {
                    building.Upgrade();
                }
                else {
                    building.Remove();
                    building.CreateBuilding(item.type);
                }
            }
        }

        /// <summary>
        /// Sets each workshop room named in the key to the key's level; rooms the group lacks are
        /// skipped.
        /// </summary>
        protected void OnWorkshopKey(KeyWorkshop theKey) {
            if (Kernel.GameSession.Actors.IsAnyHumanPlayersOnLocation(HomeLocation)) return;

            BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(this.HomeLand);
            if (group == null) return;

            foreach (KeyWorkshop.Item item in theKey.Items){
                Buildings.Workshop workshop = group.GetWorkshopRoom(item.type);
                if (workshop != null) {
                    workshop.SetLevel(item.level);
                }
            }
        }

        /// <summary>
        /// Digs the key's floor and makes its door in the central dungeon of the home location, if
        /// that dungeon exists.
        /// </summary>
        private void OnDungeonDiggingKey(KeyDungeonDigging theKey) {
            Location location = Locations.GetCenterDungeon(HomeLocation);
            Dungeons.Dungeon dungeon = GameSession.Dungeons.GetDungeon(location);
            if (dungeon!=null)
            {
                dungeon.DigFloor(theKey.Floor);
                dungeon.MakeDoor(theKey.Floor);
            }
        }

        /// <summary>
        /// Adds the key's Money.GetValue() to the bot's money; in multiplayer this happens only on
        /// the server.
        /// </summary>
        private void OnMoneyKey(KeyMoney theKey) {
            if (GameSession.IsMultiplayer && !Kernel.Multiplayers.IsServer() // #GameMultiplayers
                ) return;

            Money += theKey.Money.GetValue();
        }

        /// <summary>
        /// Adds the key's items to the home workshop chest; in multiplayer this happens only on the
        /// server.
        /// </summary>
        protected void OnWorkshopChestKey(KeyWorkshopChest theKey) {
            if (GameSession.IsMultiplayer && !Kernel.Multiplayers.IsServer() // #GameMultiplayers
                ) return;

            GameSession.Chests.AddItems(Quavetro.Game.Base.Lands.GetWorkshop(HomeLand), theKey.Items);
        }
        
        /// <summary>
        /// Targets a random human: their location if it is ground, otherwise their home location.
        /// If the bot is elsewhere, it moves there at x = -195 or 195 with equal chance, since
        /// Random.Range(0, 2) yields 0 or 1. The simple AI is stopped, and Update restarts it once
        /// its conditions hold.
        /// </summary>
        protected void TryAttack() {
            Actor actor = GameSession.Actors.GetRandomHumanActor();
            if (actor != null) {
                Location location = actor.Location;
                if (!Locations.IsGound(actor.Location)) {
                    location = actor.HomeLocation;
                }

                if (Location != location) {
                    Location = location;
                    float pos_x = UnityEngine.Random.Range(0, 2)==0 ? -195 : 195;
                    mAi.Stop();
                    Position = new Vector2(pos_x, Position.y);
                }
            }
        }

        /// <summary>
        /// On ground locations the bot keeps its y and is placed at one of the two edges, x = ±195.
        /// On any other location the position resets to the origin.
        /// </summary>
        public void MoveToLocation(Location theLocation) {
            Vector2 position = Position;
            if (Locations.IsGound(theLocation)) {
                position.x = UnityEngine.Random.Range(0, 2)==0 ? -195 : 195;
            }
            else {
                position = Vector2.zero;
            }
            Location = theLocation;
            Position = position;
            mAi.Stop();
        }

        private void OnRepairBuildings() {
            // Random.Range(0, 100) returns 0 to 99, so each branch has a 50% chance.
            if (UnityEngine.Random.Range(0,100) < 50) {
                TryRepairCastle();
            }
            else {
                TryRepairMiniBuildings();
            }
        }

        /// <summary>
        /// In multiplayer the repair is only requested through a CASTLE_REPAIR event carrying the
        /// home land. In single player the castle is repaired directly.
        /// </summary>
        protected void TryRepairCastle() {
            if (GameSession.Actors.IsAnyHumanPlayersOnLocation(HomeLocation)) {
                return;
            }

            //#GameMultiplayers
            if (GameSession.IsMultiplayer) {
                Kernel.Multiplayers.SendEvent(Quavetro.Game.Utils.MultiplayerEvent.CASTLE_REPAIR, (int)HomeLand);
                return;
            }

            BuildingGroup group = GameSession.Buildings.GetGroup(this.HomeLand);
            if (group == null) return;

            group.Castle.Repair(this);
        }

        /// <summary>
        /// In multiplayer a BUILDING_REPAIR event is sent for side 0 and for side 1, and the local
        /// repair below still runs.
        /// </summary>
        protected void TryRepairMiniBuildings() {
            if (GameSession.Actors.IsAnyHumanPlayersOnLocation(HomeLocation)) {
                return;
            }

            //#GameMultiplayers
            if (GameSession.IsMultiplayer) {
                Kernel.Multiplayers.SendEvent(Quavetro.Game.Utils.MultiplayerEvent.BUILDING_REPAIR, 0, (int)HomeLand);
                Kernel.Multiplayers.SendEvent(Quavetro.Game.Utils.MultiplayerEvent.BUILDING_REPAIR, 1, (int)HomeLand);
            }

            BuildingGroup group = GameSession.Buildings.GetGroup(this.HomeLand);
            if (group == null) return;

            group.LeftBuilding.Repair();
            group.RightBuilding.Repair();
        }

        /// <summary>
        /// Armor is looked up first, so an id found among armors is never tried as a weapon. An id
        /// found in neither table is ignored.
        /// </summary>
        protected void TryEquipeItem(string theItemId) {
            Armor armor = GameBalance.Armors.Get(theItemId);
            if (armor != null) {
                SetAmunition(armor);
                return;
            }

            Weapon weapon = GameBalance.Weapons.Get(theItemId);
            if (weapon != null) {
                SetWeapon(weapon);
                return;
            }
        }

        /// <summary>
        /// Harvests only when no human shares the location. The live plant near the bot's x is
        /// killed, through a Kill plant event in multiplayer or directly otherwise.
        /// </summary>
        protected void TryCollect() {
            if (GameSession.Actors.IsAnyHumanPlayersOnLocation(Location)) {
                return;
            }

            var group = GameSession.Flora.Get(Location);
            if (group == null) {
                return;
            }

            Flora.Plant plant = group.GetLivePlantNearPosition(Position.x);
            if (plant != null) {
                if (GameSession.IsMultiplayer) {
                    plant.MultiplayerEvent(PlantEvent.Kill, -1);
                }
                else {
                    plant.Die();
                }
            }
        }

        /// <summary>
        /// Maps each armor type to a fixed cell of the armor storage: Hemlet 0, Scapular 1,
        /// Breasplate 2, Belt 3, Bracers 4, Cuisse 5, Leggings 6, Shield 7. A type not listed
        /// leaves the cell null, and nothing is created.
        /// </summary>
        protected void SetAmunition(Armor theArmor) {
            Storage storage = mInventory.GetStorage(Inventory.StorageType.Armors);
            Cell cell = null;
            switch (theArmor.Type) {
                case ArmorType.Belt:
                    cell = storage[3];
                    break;
                case ArmorType.Bracers:
                    cell = storage[4];
                    break;
                case ArmorType.Breasplate:
                    cell = storage[2];
                    break;
                case ArmorType.Cuisse:
                    cell = storage[5];
                    break;
                case ArmorType.Hemlet:
                    cell = storage[0];
                    break;
                case ArmorType.Leggings:
                    cell = storage[6];
                    break;
                case ArmorType.Scapular:
                    cell = storage[1];
                    break;
                case ArmorType.Shield:
                    cell = storage[7];
                    break;
            }

            if (cell != null) {
                cell.CreatePack(theArmor.Id, 1);
            }
        }

        /// <summary>
        /// Equipment cells: ranged weapons go to cell 1, melee Cleaver to 2, melee Pick to 3, and
        /// any other melee weapon to 0. Any other attack type leaves the cell null.
        /// </summary>
        private void SetWeapon(Weapon theWeapon) {
            if (theWeapon == null || Inventory == null) {
                return;
            }

            Cell cell = null;
            Storage storage = mInventory.GetStorage(Inventory.StorageType.Equipment);
            if (storage == null) {
                return;
            }

            switch (theWeapon.AttackType) {
                case AttackType.Melee:
                    switch(theWeapon.Type) {
                        case WeaponType.Cleaver:
                            cell = storage.GetCell(2);
                            break;
                        case WeaponType.Pick:
                            cell = storage.GetCell(3);
                            break;
                        default:
                            cell = storage.GetCell(0);
                            break;
                    }
                    break;
                case AttackType.Ranged:
                    cell = storage.GetCell(1);
                    break;
            }
            if (cell != null) {
                cell.CreatePack(theWeapon.Id, 1);
            }
        }
    }
}
