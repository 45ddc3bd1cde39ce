/*
 * Runs one game session by holding every subsystem manager, driving their lifecycle and relaying
 * scene-loading, timing, saving and combat calls to them. The constructor stores the managers,
 * puts most of them into an ordered child list and calls Expose, which parents each child and
 * hooks the day-cycle callbacks. StartSession subscribes to the scene loader and notifies the
 * children. StopGameSession undoes that, stops coroutines and resets through Dispose and Expose.
 * Each frame, Update ticks the managers and the auto-save timer, while load and save walk the
 * children that implement ISessionData, followed by the multiplayer session data and game
 * settings.
 */
namespace Quavetro.Game.Session
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Actors;
    using Base;
    using Buildings;
    using Chat;
    using Chests;
    using Dungeons;
    using Engine.Common;
    using Engine.UI.Forms;
    using Fauna;
    using Flora;
    using GameKit;
    using Inventories;
    using Journals;
    using Lands;
    using Loots;
    using MailBoxes;
    using Packs;
    using Players;
    using Profiles;
    using Rpgs;
    using Statistics;
    using Stories;
    using Storages;
    using Teams;
    using Traps;
    using UI.Forms;
    using UnityEngine;
    using Utils;
    using IChild = Engine.Common.IChild;
    using EntityType = Quavetro.Game.Rpgs.EntityType;

    /// <summary>
    /// Enumerating the session yields the registered children in the order they were added in the
    /// constructor.
    /// </summary>
    public class GameSession : IGameSession
    {
        #region Public delegates

        /// <summary>
        /// Signature shared by StartEvent, StopEvent and LoadEvent; subscribers receive the session
        /// that raised the event.
        /// </summary>
        public delegate void EventHandler(IGameSession theSession);

        #endregion

        #region Private members

        /// <summary>
        /// Runs the WaitPlayerMovement coroutines, and StopGameSession stops all of them at once
        /// through StopAll.
        /// </summary>
        private readonly CoroutineManager mCoroutines;
        /// <summary>
        /// Its order sets the order of Expose, Dispose, OnStartSession, OnStopSession, loading and
        /// saving; Scenes, SceneLoader and Profiles are never added.
        /// </summary>
        private readonly List<ISessionChild> mChildren = new List<ISessionChild>();
        private readonly InputDetector mInputDetector;
        private readonly GameLogic mGameLogic;
        /// <summary>
        /// Sum of the deltas passed to Update since the last auto-save; Expose resets it to zero.
        /// </summary>
        private float mAutoSaveTime;
        private EventHandler mStartEvent;
        private EventHandler mStopEvent;
        private EventHandler mLoadEvent;
        /// <summary>
        /// Time only accumulates while the session runs unpaused, so paused or loading time does
        /// not bring the next save closer.
        /// </summary>
        private const float sAutoSavePeriod = 20 * 60.0f;

        #endregion

        #region Constructor

        /// <summary>
        /// Profiles is not a constructor argument; it stays null until SetProfiles is called. The
        /// final Expose leaves the session parented, hooked to the timer and not running.
        /// </summary>
        public GameSession(SceneLoader theSceneLoader,
                           CoroutineManager theCoroutines,
                           ScenesManager theSceneManager,
                           IActorManager theActors,
                           TeamManager theTeams,
                           PackManager thePacks,
                           StorageManager theStorages,
                           InventoryManager theInventories,
                           ChestManager theChests,
                           DungeonManager theDungeons,
                           BuildingsManager theBuildings,
                           JournalManager theJournals,
                           StoryManager theStories,
                           MailBoxManager theMailBoxes,
                           LootManager theLoots,
                           FloraManager theFlora,
                           LandManager theLands,
                           TrapManager theTraps,
                           IFaunaManager theFauna,
                           StatisticManager theStatistics,
                           ChatManager theChat,
                           MultiplayerManager theMultiplayer,
                           GameLogic theGameLogic,
                           InputDetector theInputDetector,
                           DayCycleManager theGameTimer)
        {
            SceneLoader = theSceneLoader;
            mCoroutines = theCoroutines;
            Scenes = theSceneManager;
            Actors = theActors;
            Teams = theTeams;
            Packs = thePacks;
            Storages = theStorages;
            Inventories = theInventories;
            Chests = theChests;
            Dungeons = theDungeons;
            Buildings = theBuildings;
            Journals = theJournals;
            Stories = theStories;
            MailBoxes = theMailBoxes;
            Loots = theLoots;
            Flora = theFlora;
            Traps = theTraps;
            Fauna = theFauna;
            Lands = theLands;
            Statistics = theStatistics;
            Chat = theChat;
            Multiplayer = theMultiplayer;
            mGameLogic = theGameLogic;
            mInputDetector = theInputDetector;
            GameTimer = theGameTimer;

            // Because AsyncLoad and Save follow this list, moving an entry changes when that
            // manager loads or saves relative to the others.
            mChildren.Add(Statistics);
            mChildren.Add(Packs);
            mChildren.Add(Storages);

            mChildren.Add(Buildings);
            mChildren.Add(Inventories);
            mChildren.Add(Chests);
            mChildren.Add(Dungeons);
            mChildren.Add(Actors);
            mChildren.Add(Teams);
            mChildren.Add(Journals);
            mChildren.Add(Stories);
            mChildren.Add(MailBoxes);
            mChildren.Add(Traps);
            mChildren.Add(Loots);
            mChildren.Add(Flora);
            mChildren.Add(Fauna);
            mChildren.Add(Lands);
            mChildren.Add(Chat);
            mChildren.Add(Multiplayer);
            mChildren.Add(mGameLogic);
            mChildren.Add(mInputDetector);
            mChildren.Add(GameTimer);

            Expose();
        }

        #endregion

        #region IEnumerable implementation

        /// <summary>
        /// Hands out the list's own enumerator, so adding or removing children while enumerating
        /// throws.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return mChildren.GetEnumerator();
        }

        IEnumerator<ISessionChild> IEnumerable<ISessionChild>.GetEnumerator()
        {
            return mChildren.GetEnumerator();
        }
        #endregion

        #region Members

        /// <summary>
        /// Set by StartSession, cleared by StopGameSession and by every Expose.
        /// </summary>
        public bool Run { get; private set; }

        /// <summary>
        /// Set while a scene is loading (OnSceneLoading) and cleared in OnSceneLoaded; Update,
        /// HourUpdate and GameUpdate do nothing while it is set.
        /// </summary>
        public bool Pause { get; private set; }

        public bool IsMultiplayer
        {
            get
            {
                // False until SetProfiles has supplied a profile manager.
                return Profiles != null && Profiles.IsMultiplayerMode;
            }
        }

        public bool IsServer
        {
            get
            {
                // Short-circuits, so Multiplayer.IsServer is never asked in single-player mode.
                return IsMultiplayer && Multiplayer.IsServer();
            }
        }

        public event EventHandler StartEvent
        {
            add
            {
                // Removing before adding means a handler subscribed twice is still held once and
                // raised once.
                mStartEvent -= value;
                mStartEvent += value;
            }
            remove
            {
                mStartEvent -= value;
            }
        }

        public event EventHandler StopEvent
        {
            add
            {
                mStopEvent -= value;
                mStopEvent += value;
            }
            remove
            {
                mStopEvent -= value;
            }
        }

        public event EventHandler LoadEvent
        {
            add
            {
                mLoadEvent -= value;
                mLoadEvent += value;
            }
            remove
            {
                mLoadEvent -= value;
            }
        }

        public IActorManager Actors { get; }

        public TeamManager Teams { get; }

        public PackManager Packs { get; }

        public StorageManager Storages { get; }

        public InventoryManager Inventories { get; }

        public ChestManager Chests { get; }

        public DungeonManager Dungeons { get; }

        public BuildingsManager Buildings { get; }

        public JournalManager Journals { get; }

        public StoryManager Stories { get; }

        public MailBoxManager MailBoxes { get; }

        public LootManager Loots { get; }

        public FloraManager Flora { get; }

        public TrapManager Traps { get; }

        public IFaunaManager Fauna { get; }

        public LandManager Lands { get; }

        public StatisticManager Statistics { get; }

        public ScenesManager Scenes { get; }

        public ChatManager Chat { get; }

        public MultiplayerManager Multiplayer { get; }

        /// <summary>
        /// Must be set before Update reaches an auto-save and before AsyncLoad, Save or a scene
        /// fade-out, since those use it without a null check.
        /// </summary>
        public ProfileManager Profiles { get; private set; }

        public DayCycleManager GameTimer { get; }

        public SceneLoader SceneLoader { get; }

        public string DirectoryPath
        {
            // Empty string when no profile manager has been set.
            get { return Profiles != null ? Profiles.DirectoryPath : string.Empty; }
        }

        #endregion

        #region Interface IGameSession implementation

        public void SetProfiles(ProfileManager theProfiles)
        {
            Profiles = theProfiles;
        }

        /// <summary>
        /// Scene-loader handlers are not touched here; StopGameSession removes them.
        /// </summary>
        public void Dispose()
        {
            GameTimer.OnUpdate -= GameUpdate;
            GameTimer.OnHourStart -= HourUpdate;

            foreach (var child in mChildren)
            {
                child.Dispose();
                child.Parent = null;
            }

            // Clearing the handlers means every external subscriber is dropped by Reset and must
            // subscribe again for the next session.
            mStartEvent = null;
            mStopEvent = null;
            mLoadEvent = null;
        }

        /// <summary>
        /// Every call adds GameUpdate and HourUpdate to the timer once more, so a second call needs
        /// a Dispose first, which is the order Reset uses.
        /// </summary>
        public void Expose()
        {
            foreach (var child in mChildren)
            {
                child.Expose();
                child.Parent = this;
            }

            Run = false;
            Pause = false;
            mAutoSaveTime = 0.0f;

            GameTimer.OnUpdate += GameUpdate;
            GameTimer.OnHourStart += HourUpdate;
        }

        public void Reset()
        {
            // Dispose then Expose returns the session to its just-constructed state with Run
            // false.
            Dispose();
            Expose();
        }

        public void StartSession()
        {
            // A second StartSession while running is ignored, so the loader events are not
            // subscribed twice.
            if (Run) return;
            Run = true;
            SceneLoader.FadeOutBegin += OnSceneFadeOut;
            SceneLoader.LoadingBegin += OnSceneLoading;
            SceneLoader.LoadingBodyEnd += OnSceneBodyLoaded;
            SceneLoader.LoadingEnd += OnSceneLoaded;
            SceneLoader.FadeInEnd += OnSceneFadeIn;
            // Children are told about the start before Scenes.Start and before StartEvent is
            // raised, so subscribers see a fully started session.
            foreach (var child in mChildren)
            {
                child.OnStartSession(this);
            }

            if (IsMultiplayer && Multiplayer != null)
            {
                // Also guarded against a null Multiplayer, unlike most other uses of it in this
                // class.
                Multiplayer.updater.SetEventHandlers();
            }
            Scenes.Start();
            if (mStartEvent != null) mStartEvent.Invoke(this);
        }

        public bool StopGameSession()
        {
            // When not running, only the multiplayer state is cleared and the method reports
            // false.
            if (!Run)
            {
                Multiplayer.Clear();
                return false;
            }
            Run = false;
            SceneLoader.FadeOutBegin -= OnSceneFadeOut;
            SceneLoader.LoadingBegin -= OnSceneLoading;
            SceneLoader.LoadingBodyEnd -= OnSceneBodyLoaded;
            SceneLoader.LoadingEnd -= OnSceneLoaded;
            SceneLoader.FadeInEnd -= OnSceneFadeIn;
            foreach (var child in mChildren)
            {
                child.OnStopSession(this);
            }

            Scenes.Stop();
            // Raised before Reset because Reset's Dispose nulls mStopEvent.
            if (mStopEvent != null) mStopEvent.Invoke(this);

            // Stopping coroutines before Reset ends any pending WaitPlayerMovement loops from the
            // finished session.
            mCoroutines.StopAll();
            Reset();

            Multiplayer.Clear();
            return true;
        }

        public void Update(float theDelta)
        {
            if (!Run || Pause) return;

            //Save game every 20 mins
            mAutoSaveTime += theDelta;
            // With the loader idle, the period is subtracted rather than zeroed, so an overshoot
            // carries over: 1200.5 leaves 0.5. Only single-player games or the multiplayer server
            // write the profile.
            if (mAutoSaveTime >= sAutoSavePeriod)
            {
                if (!SceneLoader.IsBusy)
                {
                    mAutoSaveTime -= sAutoSavePeriod;
                    if (!IsMultiplayer || Multiplayer.IsServer())
                    {
                        Profiles.SaveProfile();
                    }
                }
                else
                {
                    // While a scene loads, the save is postponed instead of skipped: 1200.5 drops
                    // to 1190.5, so it is retried once another 9.5 has accumulated.
                    mAutoSaveTime -= 10.0f;
                }
            }

            // Statistics, Packs, Storages, Inventories, Chests, Stories, Traps and Multiplayer get
            // no per-frame Update from the session.
            Actors.Update(theDelta);
            Teams.Update(theDelta);
            Scenes.Update(theDelta);
            Loots.Update(theDelta);
            Buildings.Update(theDelta);
            Dungeons.Update(theDelta);
            Fauna.Update(theDelta);
            Flora.Update(theDelta);
            Lands.Update(theDelta);
            Chat.Update(theDelta);

            mInputDetector.Update(theDelta);
            Journals.Update(theDelta);
            // GameUpdate and HourUpdate are subscribed to this timer's OnUpdate and OnHourStart,
            // which is how game-time progress reaches the managers they call.
            GameTimer.Update(theDelta);
            MailBoxes.Update(theDelta);
            mGameLogic.Update(theDelta);
        }

        /// <summary>
        /// Обновление каждый час
        /// </summary>
        private void HourUpdate(DayCycleManager theGameTimer)
        {
            // Each hour that starts is passed on as a count of 1 to Flora, Fauna, Actors and
            // Dungeons. Hours that start while paused or stopped are not forwarded.
            if (!Run || Pause) return;

            Flora.HourUpdate(1);
            Fauna.HourUpdate(1);
            Actors.HourUpdate(1);
            Dungeons.HourUpdate(1);
        }

        private void GameUpdate(DayCycleManager theGameTimer, float theHourDelta)
        {
            if (!Run || Pause) return;
            // Forwards the timer's hour delta to Stories, Lands and Flora; Flora therefore
            // receives both these continuous updates and the hourly ones.
            Stories.GameUpdate(theHourDelta);
            Lands.GameUpdate(theHourDelta);
            Flora.GameUpdate(theHourDelta);
        }

        #endregion

        #region Save/Load Members

        public void AsyncLoad()
        {
            // A new GameObject carries the AsyncActionQueue; its actions run in the order they are
            // added, and OnLoaded is passed as the completion callback.
            GameObject go = new GameObject("GameSession Load", typeof(AsyncActionQueue));
            AsyncActionQueue queue = go.GetComponent<AsyncActionQueue>();
            Debug.Log("Load all profile data...");
            foreach (var child in mChildren)
            {
                ISessionData child_data = child as ISessionData;
                if (child_data == null) continue;
                // Dungeons is found by reference among the children, and its AsyncLoad is queued
                // ahead of its regular Load.
                if (ReferenceEquals(child, Dungeons))
                {
                    queue.Add(Dungeons.AsyncLoad());
                }

                queue.AddBoolFunc(child_data.Load);
            }

            // These two objects are not children, so their Parent is assigned here before their
            // Load is queued; session data loads only in multiplayer mode, game settings always.
            if (Profiles.IsMultiplayerMode)
            {
                ((IChild)Multiplayer.SessionData).Parent = this;
                queue.AddBoolFunc(Multiplayer.SessionData.Load);
            }

            ((IChild)Multiplayer.gameSettings).Parent = this;
            queue.AddBoolFunc(Multiplayer.gameSettings.Load);
			queue.StartQueue(OnLoaded);
        }

        private void OnLoaded()
        {
            // Children are told the load finished in list order, then Multiplayer.OnLoad runs, and
            // LoadEvent is raised last.
            foreach (var child in mChildren)
            {
                ISessionData child_data = child as ISessionData;
                if (child_data == null) continue;
                child_data.OnSessionLoaded(this);
            }

            Multiplayer.OnLoad();
            if (mLoadEvent != null) mLoadEvent.Invoke(this);
        }

        public void Save()
        {
            Debug.Log("Save all profile data...");
            // The first pass runs OnSessionSaving on every child before any child's Save, so each
            // child can prepare while all others are still unsaved.
            foreach (var child in mChildren)
            {
                ISessionData child_data = child as ISessionData;
                if (child_data == null) continue;
                child_data.OnSessionSaving(this);
            }

            foreach (var child in mChildren)
            {
                ISessionData child_data = child as ISessionData;
                if (child_data == null) continue;

                child_data.Save();
            }

            // Unlike AsyncLoad, saving is synchronous; multiplayer session data is written only in
            // multiplayer mode, game settings always.
            if (Profiles.IsMultiplayerMode)
            {
                ((IChild)Multiplayer.SessionData).Parent = this;
                Multiplayer.SessionData.Save();
            }

            ((IChild)Multiplayer.gameSettings).Parent = this;
            Multiplayer.gameSettings.Save();
        }

        public void SessionLoaded()
        {
            // Lets callers finish a load that did not go through AsyncLoad's queue.
            OnLoaded();
        }

        public bool SwitchToPlayerScene()
        {
            // Without a player nothing is requested and false is returned; otherwise true is
            // returned as soon as the switch is requested.
            if (Actors.Player == null)
            {
                Debug.LogWarning("Invalid Player");
                return false;
            }
            SceneLoader.SwitchToScene(Actors.Player.Location);
            return true;
        }

        /// <summary>
        /// Проверка флагов сохранения
        /// </summary>
        public bool CheckDataState()
        {
            // Checks eight managers in a fixed order and stops at the first failure, logging which
            // one failed; Dungeons is checked with CheckSafeFlagEx.
            if (!Actors.CheckSafeFlag())
            {
                Debug.Log("!mPlayers.CheckSafeFlag()");
                return false;
            }
            if (!Dungeons.CheckSafeFlagEx())
            {
                Debug.Log("!mDungeons.CheckSafeFlag()");
                return false;
            }
            if (!Buildings.CheckSafeFlag())
            {
                Debug.Log("!mBuildings.CheckSafeFlag()");
                return false;
            }
            if (!Traps.CheckSafeFlag())
            {
                Debug.Log("!mTraps.CheckSafeFlag()");
                return false;
            }
            if (!Loots.CheckSafeFlag())
            {
                Debug.Log("!mLoots.CheckSafeFlag()");
                return false;
            }
            if (!Flora.CheckSafeFlag())
            {
                Debug.Log("!mFlora.CheckSafeFlag()");
                return false;
            }
            if (!Fauna.CheckSafeFlag())
            {
                Debug.Log("!mFauna.CheckSafeFlag()");
                return false;
            }
            if (!Statistics.CheckSafeFlag())
            {
                Debug.Log("!mStatistics.CheckSafeFlag()");
                return false;
            }
            return true;
        }

        #endregion

        #region Scene loading members

        private void OnSceneFadeOut(SceneLoader theLoader)
        {
            // The player is blocked and actors paused for the whole transition; OnSceneFadeIn
            // releases both.
            Actors.PlayerBusy = true;
            Actors.Pause = true;
            // Whether a save happens depends on the destination's position after Location.Shop in
            // the enum's declaration order, and only while running as single player or server.
            if (theLoader.location > Location.Shop && Run)
            {
                if (!IsMultiplayer || Multiplayer.IsServer())
                {
                    Profiles.SaveProfile();
                }
            }
        }

        private void OnSceneLoading(SceneLoader theLoader)
        {

            // Flora and Fauna scene updaters are halted before loading, and Pause stays set until
            // OnSceneLoaded restarts them.
            if (Fauna.Updater != null)
            {
                Fauna.Updater.StopScene();
            }

            if (Flora.Updater != null)
            {
                Flora.Updater.StopScene();
            }

            Pause = true;
        }

        private void OnSceneBodyLoaded(SceneLoader theLoader)
        {
            var settings = Kernel.GameSystem.SceneSettings;
            if(Actors != null) {
                // Actors.Player is used here without a null check, so a player must exist whenever
                // a scene body loads.
                if (theLoader.location == Location.Shop)
                {
                    Actors.Player.Inventory.ProcessShopAssortiment();
                }
                Actors.Player.Location = SceneLoader.location;

                // Positioning, actor placement and the multiplayer reload happen only when the
                // scene settings show the game character.
                if (settings.showGamePerson)
                {
                    Vector2 playerPosition;
                    if (settings.TryGetPlayerPosition(out playerPosition))
                    {
                        Actors.Player.Position = playerPosition;
                    }
                    Actors.PlaceActors();

                    if (IsMultiplayer)
                    {
                        Multiplayer.updater.Reload();
                    }
                }
            }
            // Traps and loot for the new location are created whether or not the player is shown.
            Traps.InstatiateTraps(theLoader.location);
            Loots.Instatiate(theLoader.location);
        }

        private void OnSceneLoaded(SceneLoader theLoader)
        {
            // Clearing Pause here resumes the session's Update, HourUpdate and GameUpdate.
            Pause = false;
            Actors.StartActors();
            if (Fauna != null && Fauna.Updater != null)
            {
                Fauna.Updater.StartScene();
            }

            if (Flora != null && Flora.Updater != null)
            {
                Flora.Updater.StartScene();
            }

            var player = this.Actors.Player;
            if (player == null) return;
            // The flag is set before the story lines auto-start, so the first arrival at the home
            // location triggers them only once.
            if (!player.HomeLandVisited && player.Location == player.HomeLocation)
            {
                player.HomeLandVisited = true;
                if (player.StoryLine != null)
                {
                    player.StoryLine.AutoStart();
                }

                if (player.Team != null && player.Team.StoryLine != null)
                {
                    player.Team.StoryLine.AutoStart();
                }
            }


            // A player with a behaviour in the scene drops every non-empty temporary-storage pack
            // into the world and empties that cell.
            if (player.Behaviour != null)
            {
                var inventory = player.Inventory.GetStorage(Inventory.StorageType.Temporary);
                foreach (var cell in inventory)
                {
                    if (cell.IsEmpty) continue;
                    player.Behaviour.Drop(cell.Pack);
                    cell.RemovePack();
                }
            }
            else
            {
                // A player with no behaviour and no health is restored to 1 Hp only at the Altar
                // or Shop; other locations leave Hp as it is.
                if (player.Hp <= 0)
                {
                    switch (player.Location)
                    {
                        case Location.Altar:
                        case Location.Shop:
                            player.Hp = 1;
                            break;
                    }
                }
                
            }

        }

        private void OnSceneFadeIn(SceneLoader theLoader)
        {
            Actors.PlayerBusy = false;
            Actors.Pause = false;
            // The anchor is reset to None once the fade-in ends.
            this.Actors.Player.StartAnchor = Player.LocationAnchor.None;



            if (!Locations.IsDungeon(theLoader.location))
            {
                // The message id is the upper-cased scene name plus "_SCENE_NAME", so a scene
                // named "Forest" gives "FOREST_SCENE_NAME"; dungeons show no title.
                GameForm.PushMessageId(string.Format("{0}_SCENE_NAME", Locations.GetSceneName(theLoader.location).ToUpper()), 5.0f);
            }
        }

        #endregion

        /// <summary>
        /// Each axis is compared separately against 4.5, not the straight-line distance: a move
        /// from (10,3) to (14.6,3) closes the form, while one to (13,6) does not. The loop ends
        /// quietly if the form object, the player or its behaviour goes away.
        /// </summary>
        IEnumerator WaitPlayerMovement(GameObject theFormObject)
        {
            if (theFormObject == null || Actors == null ||
                Actors.Player.Behaviour == null)
                yield break;

            Vector2 playerPosition = Actors.Player.Transform.position;

            while (theFormObject != null && Actors.Player != null &&
                   Actors.Player.Behaviour != null)
            {
                if (Mathf.Abs(playerPosition.x - Actors.Player.Transform.position.x) > 4.5f ||
                    Mathf.Abs(playerPosition.y - Actors.Player.Transform.position.y) > 4.5f)
                {
                    Form form = theFormObject.GetComponent<Form>();
                    if (form != null) form.DeactivateSelf();
                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Runs on the session's coroutine manager, so StopGameSession cancels it; always returns
        /// true.
        /// </summary>
        public bool DeactivateFormOnPlayerMovement(GameObject theFormObject)
        {
            var c = WaitPlayerMovement(theFormObject);
            mCoroutines.Start(c);

            return true;
        }

        public bool IsAnyPlayerLandUnderSiege()
        {
            var is_siege = false;
            // Walks lands from Land.Siberia up to, but not including, Land.Count, skipping lands
            // without a building group; the result becomes true once any land the player owns is
            // under siege.
            for (var land = Land.Siberia; land < Land.Count; land++)
            {
                var group = Buildings.GetGroup(land);
                if(group == null)
                    continue;
                if (Actors.Player.OwnsLand(group.Land) && group.UnderSiege)
                {
                    is_siege = group.UnderSiege;
                }
            }
            return is_siege;
        }

        public Entity GetEntity(EntityType theEntityType, int theEntityId, int theEntitySubId)
        {
            // Actors, creatures and plants use the id directly, cast to ushort where the callee
            // needs it. Plants and rocks read the sub-id as a Location, and buildings read it as a
            // Land.
            switch (theEntityType)
            {
                case EntityType.Actor:
                    return Actors.GetActor((ushort)theEntityId);
                case EntityType.Building:
                    {
                        var group = Buildings.GetGroup((Land)theEntitySubId);
                        if (group == null) break;

                        // Building ids 0, 1 and 2 select the castle, left and right building; any
                        // other id falls through to null.
                        switch (theEntityId)
                        {
                            case 0: return group.Castle;
                            case 1: return group.LeftBuilding;
                            case 2: return group.RightBuilding;
                        }
                    }
                    break;
                case EntityType.Creature:
                    return Fauna.GetCreature(theEntityId);
                case EntityType.Plant:
                    return Flora.GetPlant((Location)theEntitySubId, (ushort)theEntityId);
                case EntityType.Rock:
                    {
                        var dungeon = Dungeons.GetDungeon((Location)theEntitySubId);
                        if (dungeon == null) break;
                        // A rock's id carries both coordinates: Bits.LowWord supplies x and
                        // Bits.HighWord supplies y.
                        var encode = (uint)theEntityId;
                        var x = (int)Bits.LowWord(encode);
                        var y = (int)Bits.HighWord(encode);
                        return dungeon.Rocks.Get(x, y);
                    }
            }

            // Returned for an unknown type, a missing building group or dungeon, or an unmatched
            // building id.
            return null;
        }

        public void Hit(Entity theTarget, Hit theHit)
        {
            // A hit whose source is owned locally is sent to the multiplayer layer first, then
            // applied here, then the source's AfterHitAction runs; theTarget must not be null.
            if (IsMultiplayer && theHit.Entity != null && Multiplayer.IsEntityOwner(theHit.Entity))
            {
                Multiplayer.Hit(theHit, theTarget);
            }

            theTarget.GetHit(theHit);

            if (theHit.Entity != null) theHit.Entity.AfterHitAction(theHit, theTarget);
        }

        public void Hit(EntityType theTargetType, int theTargetId, int theTargetSubId, Hit theHit)
        {
            // Targets that cannot be resolved are ignored silently.
            var target = GetEntity(theTargetType, theTargetId, theTargetSubId);
            if (target == null) return;
            Hit(target, theHit);
        }


        public void OnEffectStart(Entity theEntity, Effect theEffect)
        {
            // Only effects on locally owned entities are forwarded in multiplayer; in single
            // player nothing happens.
            if (IsMultiplayer && Multiplayer.IsEntityOwner(theEntity))
            {
                Multiplayer.StartEffect(theEntity, theEffect);
            }
        }
    }
}
