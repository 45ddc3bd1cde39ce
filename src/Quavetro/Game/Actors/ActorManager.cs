namespace Quavetro.Game.Actors
{
    using Quavetro.Game;
    using Quavetro.Game.Audio;
    using Quavetro.Game.Base;
    using Quavetro.Game.Bot;
    using Quavetro.Game.Fauna;
    using Quavetro.Game.Flora;
    using Quavetro.Game.Journals;
    using Quavetro.Game.MailBoxes;
    using Quavetro.Game.Players;
    using Quavetro.Game.Profiles;
    using Quavetro.Game.Scenes;
    using Quavetro.Game.Session;
    using Quavetro.Game.Settings;
    using Quavetro.Game.Stories;
    using Quavetro.Game.Teams;
    using Quavetro.Game.UI.Forms;
    using Quavetro.Game.Utils;
    using Engine.Common;
    using Engine.Storage;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public class ActorManager : Quavetro.Game.Session.Dictionary<ushort, Actor>, IActorManager, IGameBalanceHolder, IGameSessionHolder
    {
        public const string FileName = "Pawns.txt";
        public const uint FileVersion = 6;

        public List<Player> Players { get; } = new List<Player>();

        public List<BotPlayer> Bots { get; } = new List<BotPlayer>();

        // Actor Id's
        private ushort mPlayerId = ushort.MaxValue;
        private int mPlayerCount;
        private int mBotCount;
        private bool mBotRun;

        private readonly SoundManager mSoundManager;
        private readonly UISoundManager mUISoundManager;
        private readonly SceneLoader mSceneLoader;
        private readonly GameSystem mGameSystem;

        public ActorManager(GameBalance theGameBalance, SoundManager theSoundManager, UISoundManager theUISoundManager,
            SceneLoader theSceneLoader, GameSystem theGameSystem)
        {
            GameBalance = theGameBalance;
            mSoundManager = theSoundManager;
            mUISoundManager = theUISoundManager;
            mSceneLoader = theSceneLoader;
            mGameSystem = theGameSystem;
        }

        public Player Player
        {
            get { return GetActor(mPlayerId) as Player; }
        }

        public bool Pause
        {
            get { return Player != null && Player.IsPause; }
            set
            {
                if (Player != null)
                    Player.IsPause = value;
            }
        }

        public bool PlayerBusy { get; set; }

        public Vector3 cameraTarget
        {
            get
            {
                if (Player != null && Player.Soul != null)
                {
                    return Player.Soul.transform.position;
                }
                else if (Player != null)
                {
                    return Player.Position;
                }
                else
                {
                    return Vector3.zero;
                }
            }
        }

        public MultiplayerManager Multiplayer
        {
            get { return mGameSession != null ? mGameSession.Multiplayer : null; }
        }

        public ProfileManager Profiles
        {
            get { return mGameSession != null ? mGameSession.Profiles : null; }
        }

        public GameBalance GameBalance { get; }

        public ActorSettings Settings
        {
            get { return GameBalance != null ? GameBalance.Actors : null; }
        }

        #region IEnumerator

        public object Current
        {
            get { return null; }
        }

        #endregion

        public override uint GetFileVersion()
        {
            return FileVersion;
        }

        public override string GetFileName()
        {
            return FileName;
        }

        public override ushort GetUniqueItemId()
        {
            return GetUniqueItemId<Actor>(this);
        }

        public override ushort GetInvalidItemId()
        {
            return ushort.MaxValue;
        }

        public override void Dispose()
        {
            base.Dispose();
            Bots.Clear();
            Players.Clear();
        }

        public override void Expose()
        {
            base.Expose();
            PlayerBusy = false;
            mPlayerId = ushort.MaxValue;
            mPlayerCount = 0;
            mBotCount = 0;
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(GetFileVersion());
            WriteSafeFlag(writer);
            writer.Write(Players.Count);
            writer.Write(Bots.Count);
            writer.Write(mPlayerId);
        }

        public override void ReadData(BlockReader reader)
        {
            mLoadedFileVersion = reader.ReadUInt();
            if (mLoadedFileVersion <= 2)
            {
                mBotCount = reader.ReadInt();
                mPlayerCount = reader.ReadInt();
                ReadSafeFlag(reader);
            }
            else
            {
                ReadSafeFlag(reader);
                mPlayerCount = reader.ReadInt();
                mBotCount = reader.ReadInt();
                mPlayerId = reader.ReadUShort();
            }
        }

        public override void Load(StreamReader theReader)
        {
            Reset();

            ReadData(theReader);

            for (var i = 0; i < mPlayerCount; ++i)
            {
                var aData = new Player();
                BeforeLoadItem(aData);
                aData.Load(theReader);
                if (Add(aData))
                {
                    Players.Add(aData);
                }
            }

            for (var i = 0; i < mBotCount; ++i)
            {
                var aData = new BotPlayer();
                BeforeLoadItem(aData);
                aData.Load(theReader);
                if (Add(aData))
                {
                    Bots.Add(aData);
                }
            }

            if (Profiles.IsMultiplayerMode)
            {
                if (Player != null && Player.SteamID != Multiplayer.GetSteamID())
                {
                    foreach (var anActor in Players)
                    {
                        if (anActor.SteamID == Multiplayer.GetSteamID())
                        {
                            mPlayerId = anActor.Id;
                            anActor.SetName(Multiplayer.GetValidPersonalName(anActor.SteamID));
                            break;
                        }
                    }
                }
                Multiplayer.UpdatePlayerIndex();
            }

            Start();
        }

        public override void Save(StreamWriter theWriter)
        {
            WriteData(theWriter);

            if (Profiles.IsMultiplayerMode && Multiplayer.updater != null && Multiplayer.updater.IsConnected)
            {
                Player.SteamID = Multiplayer.GetSteamID();
            }

            foreach (var anItem in Players)
            {
                anItem.Save(theWriter);
            }

            foreach (var anItem in Bots)
            {
                anItem.Save(theWriter);
            }
        }

        public override void OnStartSession(IGameSession theGameSession)
        {
            Start();
        }

        public override void OnStopSession(IGameSession theGameSession)
        {
            Stop();
        }

        public override void OnSessionLoaded(IGameSession theGameSession)
        {
            VersionConvertor();

            CheckActors();

            UpdateData();

            if (Player != null)
            {
                Debug.LogFormat("Player anchor {0} Hp {1}", Player.StartAnchor, Player.Hp);
                if (Player.Position == Vector2.zero || Player.Position.y < 0f)
                {
                    Player.StartAnchor = Player.LocationAnchor.Center;
                    var sceneSetting = Kernel.GameSystem.SceneSettings;
                    Vector2 vec;
                    if (sceneSetting.TryGetPlayerPosition(out vec))
                    {
                        Player.Position = vec;
                    }
                    
                }
            }
        }

        protected override void BeforeLoadItem(Actor theItem)
        {
            theItem.FileVersion = mLoadedFileVersion;
        }

        #region IAsyncGenerator

        public IEnumerator AsyncGenerator(List<ActorData> theActors)
        {
            yield return base.AsyncGenerator();

            foreach (var aData in theActors)
            {
                switch (aData.Type)
                {

                    case ActorDataType.Player:
                        var aPlayer = CreateActor(aData.Name, ActorType.Player, aData.Land, aData.ActorClass);
                        if (aPlayer != null)
                        {
                            mPlayerId = aPlayer.Id;
                        }
                        break;

                    case ActorDataType.Bot:
                        CreateActor(aData.Name, ActorType.Bot, aData.Land, aData.ActorClass);
                        break;
                    case ActorDataType.Multiplayer:
                        CreateActor(aData.Name, ActorType.Player, aData.Land, aData.ActorClass);
                        break;
                }
            }

            if (Profiles.IsMultiplayerMode == false)
            {
                HairdressingSalon();
            }

            yield return null;
        }

        #endregion

        #region IUpdate

        public void Update(float theDelta)
        {
            var aCount = Players.Count;
            for (var i = 0; i < aCount; i++)
            {
                var aPlayer = Players[i];
                aPlayer.Update(theDelta);
            }

            aCount = Bots.Count;
            for (var i = 0; i < aCount; i++)
            {
                var aBot = Bots[i];
                aBot.Update(theDelta);
            }

            if (mBotRun)
                UpdateBotInstances();
        }

        public void HourUpdate(int theDelta)
        {
            foreach (var anActor in Players)
            {
                anActor.HourUpdate(theDelta);
            }
        }

        #endregion

        #region IActorManager

        public Actor AddActor(ActorType theType)
        {
            var aUid = GetUniqueItemId();
            if (aUid == ushort.MaxValue)
                return null;

            Actor anActor = null;
            switch (theType)
            {

                case ActorType.Player:
                    anActor = new Player();
                    break;
                case ActorType.Bot:
                    anActor = new BotPlayer();
                    break;
                default:
                    return null;
            }

            ((IOwnerId<ushort>)anActor).Id = aUid;
            Add(anActor);
            switch (theType)
            {

                case ActorType.Player:
                    Players.Add((Player)anActor);
                    break;
                case ActorType.Bot:
                    Bots.Add((BotPlayer)anActor);
                    break;
            }

            return anActor;
        }

        public bool RemoveActor(ushort theActorId)
        {
            var anActor = GetActor(theActorId);
            if (!Remove(anActor))
                return false;

            Players.Remove(anActor as Player);
            Bots.Remove(anActor as BotPlayer);
            anActor.Dispose();
            return true;
        }

        public Actor GetActor(ushort theActorId)
        {
            Actor anActor = null;
            mItems.TryGetValue(theActorId, out anActor);
            return anActor;
        }

        public Player AddPlayer(string theName, Land theLand, ActorClass theActorClass = ActorClass.Warrior)
        {
            var aPlayer = AddActor(ActorType.Player) as Player;
            if (aPlayer == null)
                return null;

            aPlayer.SetName(theName);
            aPlayer.ActorClass = theActorClass;
            aPlayer.AddLand(theLand, false);
            aPlayer.SetStartMoney(aPlayer.Data.StartMoney);
            aPlayer.BannerColor = (Banner.Color)theLand;
            aPlayer.HairColor = Lands.GetHairColor(theLand);
            aPlayer.Location = Lands.GetGround(theLand);
            return aPlayer;
        }

        public BotPlayer AddBot(string theName, Land theLand, ActorClass theActorClass = ActorClass.Warrior)
        {
            BotPlayer aBotPlayer = AddActor(ActorType.Bot) as BotPlayer;
            if (aBotPlayer == null)
                return null;

            aBotPlayer.SetName(theName);
            aBotPlayer.ActorClass = theActorClass;
            aBotPlayer.AddLand(theLand, false);
            aBotPlayer.SetStartMoney(aBotPlayer.Data.StartMoney);
            aBotPlayer.BannerColor = (Banner.Color)theLand;
            aBotPlayer.HairColor = Lands.GetHairColor(theLand);
            aBotPlayer.Location = Lands.GetGround(theLand);
            if (Profiles.IsMultiplayerMode)
                aBotPlayer.BotMindIndex = Multiplayer.gameSettings.bots[(Bots.Count - 1)].mindIndex;
            else
                aBotPlayer.BotMindIndex = UnityEngine.Random.Range(0, GameBalance.Bots.Count);
            return aBotPlayer;
        }

        public Actor CreateActor(string name, ActorType actorType, Land land, ActorClass actorClass = ActorClass.Warrior)
        {
            Actor anActor = null;
            if (actorType == ActorType.Player)
            {
                anActor = AddPlayer(name, land, actorClass);
            }
            else if (actorType == ActorType.Bot)
            {
                anActor = AddBot(name, land, actorClass);
            }
            if (anActor != null)
            {
                anActor.CreateInventory();
                anActor.CreateStoryLine();
                anActor.CreateJournal();
                anActor.CreateMailBox();
                anActor.CreateStatistic();
                anActor.UpdateCharacteristics();
                anActor.SetVariablesToMax();
            }
            return anActor;
        }

        public Actor GetLandlord(Land theLand)
        {
            for (var i = Count - 1; i >= 0; i--)
            {
                var anItem = GetByIndex(i);
                if (anItem == null) continue;

                if (anItem.OwnsLand(theLand))
                {
                    return anItem;
                }
            }

            return null;
        }

        public bool IsLandlord(Land theLand)
        {
            return GetLandlord(theLand) != null;
        }

        public int AveragePlayerLevel()
        {
            var aLevel = 1;
            int count = 1;
            if (Player.Experience != null)
                aLevel = Player.Experience.Level + 1;
            foreach (Player p in Players)
            {
                if (p.Experience != null)
                {
                    aLevel += p.Experience.Level + 1;
                    count++;
                }
            }
            aLevel = aLevel / count;
            aLevel = Mathf.Max(Mathf.Min(10, aLevel), 1);
            return aLevel;
        }

        public int GetMaxPlayerLevel(Land theLand)
        {
            int aLevel = 1;
            foreach (Player p in Players)
            {
                if (!p.OwnsLand(theLand) || p.Experience == null)
                    continue;
                int pLevel = p.Experience.Level + 1;
                if (pLevel > aLevel)
                    aLevel = pLevel;
            }
            foreach (BotPlayer b in Bots)
            {
                if (!b.OwnsLand(theLand) || b.Experience == null)
                    continue;
                int bLevel = b.Experience.Level + 1;
                if (bLevel > aLevel)
                    aLevel = bLevel;
            }
            aLevel = Mathf.Max(Mathf.Min(10, aLevel), 1);
            return aLevel;
        }

        #endregion

        public void Start()
        {
            StartBots();

            var aPlayer = Player;
            if (aPlayer != null)
            {
                aPlayer.Experience.SkillLevelChanged += OnSkillLevelChanged;
                aPlayer.MoneyChanged += OnPlayerMoneyChanged;
                aPlayer.HpChanged += OnPlayerHpChanged;
                if (aPlayer.Location < Location.MainMap)
                    aPlayer.Location = Location.MainMap;

                aPlayer.StartAnchor = Player.LocationAnchor.Save;
            }
        }

        public void Stop()
        {
            StopBots();

            var aPlayer = Player;
            if (aPlayer != null)
            {
                aPlayer.Experience.SkillLevelChanged -= OnSkillLevelChanged;
                aPlayer.MoneyChanged -= OnPlayerMoneyChanged;
                aPlayer.HpChanged -= OnPlayerHpChanged;
                aPlayer.StartAnchor = Player.LocationAnchor.None;
                if (aPlayer.Behaviour != null)
                    aPlayer.Behaviour.StopController();
            }
        }

        private void OnSkillLevelChanged(ActorExperience theActorExperience, SkillType theType)
        {
            mSoundManager.Play("get_exp_1");
            var aTxt = "{LEVEL_" + theType.ToString().ToUpper() + "} ";
            aTxt += theActorExperience.GetSkillLevel(theType);
            GameForm.PushMessage(aTxt, 5);
        }

        private void OnPlayerMoneyChanged(Actor theActorData)
        {
            Debug.LogFormat("OnPlayerMoneyChanged player {0} {1}", theActorData.Name, theActorData.Money);
            mUISoundManager.Play("coins");
            if (Profiles.IsMultiplayerMode)
                Multiplayer.SendEvent(MultiplayerEvent.PLAYER_SET_MONEY, Player.Money, 0, 0, string.Empty);
        }

        private void OnPlayerHpChanged(Actor theActor)
        {
            if (theActor.Hp <= 0 && theActor.ActorBehaviour == null)
            {
                switch (theActor.Location)
                {
                    case Location.Altar:
                    case Location.Shop:
                        mSoundManager.Play("death_player");
                        mSceneLoader.SwitchToScene(Location.Town);
                        break;
                }
            }
        }

        public List<Actor> GetHumanActors()
        {
            var aList = new List<Actor>();

            foreach (var anActor in Players)
            {
                aList.Add(anActor);
            }

            return aList;
        }

        public List<Actor> GetActors()
        {
            var aList = GetHumanActors();

            foreach (var anActor in Bots)
            {
                aList.Add(anActor);
            }

            return aList;
        }

        public int GetLandlordCount(int theLocation)
        {
            var aCount = 0;
            var aList = GetActors();
            foreach (var anActor in aList)
            {
                if (anActor.OwnsLand(theLocation))
                    aCount++;
            }
            return aCount;
        }

        public Actor GetRandomHumanActor()
        {
            return Randomizer.GetOne(GetHumanActors());
        }

        private void VersionConvertor()
        {
            if (mLoadedFileVersion < 4)
            {
                foreach (var anActor in this)
                {
                    anActor.Satiety = anActor.SatietyMax;
                }
            }
        }

        private void UpdateData()
        {
            foreach (var anActor in this)
            {
                anActor.UpdateData();
            }
        }

        private void CheckActors()
        {
            foreach (var anActor in this)
            {
                if (anActor.JournalId == ushort.MaxValue)
                {
                    var aJournal = mGameSession.Journals.CreateJournal();
                    anActor.JournalId = aJournal.Id;
                }

                if (anActor.MailBoxId == ushort.MaxValue)
                {
                    var aMailBox = mGameSession.MailBoxes.CreateMailBox();
                    anActor.MailBoxId = aMailBox.Id;
                    aMailBox.ActorId = anActor.Id;
                }

                if (anActor.StoryLineId == ushort.MaxValue)
                {
                    var aStoryLine = mGameSession.Stories.CreateStoryLine(StoryType.Personal);
                    anActor.StoryLineId = aStoryLine.Id;
                    aStoryLine.AutoStart();
                }

                if (anActor.TeamId == ushort.MaxValue)
                {
                    var aTeam = mGameSession.Teams.Find(anActor.BannerColor);
                    if (aTeam == null)
                    {
                        aTeam = mGameSession.Teams.CreateTeam(anActor.BannerColor);
                        if (aTeam.StoryLine != null)
                        {
                            aTeam.StoryLine.AutoStart();
                        }
                    }

                    anActor.TeamId = aTeam.Id;
                }
            }
        }

        public bool IsAnyHumanPlayersOnLocation(Location theLocation)
        {
            if (Player.Location == theLocation)
                return true;
            if (Profiles.IsMultiplayerMode)
            {
                foreach (var anActor in Players)
                {
                    if (anActor.Location == theLocation)
                        return true;
                }
            }
            return false;
        }

        public bool IsPlayersSeeCreature(Fauna.Creature theCreature)
        {
            foreach (var anActor in Players)
            {
                if (anActor.Location == theCreature.Location
                    && theCreature.DungeonFloor == anActor.Floor
                    && anActor.InActivationRange(theCreature.Position))
                {
                    return true;
                }
            }

            return false;
        }


        public bool IsPlayersSeePlant(Flora.Plant thePlant)
        {
            foreach (var anActor in Players)
            {
                if (anActor.Location == thePlant.Location
                    && anActor.InActivationRange(thePlant.Position))
                {
                    if (Mathf.Abs(thePlant.Position.y - anActor.Position.y) < 1.0f)
                    return true;
                }
            }

            return false;
        }

        public bool IsLandOffline(Land theLand)
        {
            //bot play always online
            foreach (var bot in Bots)
            {
                if (bot.OwnsLand(theLand))
                    return false;
            }

            bool noPlayer = true;
            foreach (var aPlayer in Players)
            {
                if (aPlayer.OwnsLand(theLand))
                {
                    if (Profiles.IsMultiplayerMode)
                    {
                        var aPlayerData = Multiplayer.FindPlayer(aPlayer.SteamID);
                        if (aPlayerData != null && aPlayerData.isOnline == true)
                        {
                            return false;
                        }
                    }
                    else
                        noPlayer = false;
                }
            }
            return noPlayer;
        }

        public bool IsHumanLandlord(Location theLocation)
        {
            var aLand = Locations.GetLand(theLocation);
            var aList = GetHumanActors();
            for (int i = 0, l = aList.Count; i < l; i++)
            {
                var anActor = aList[i];
                if (anActor != null && anActor.OwnsLand(aLand))
                    return true;
            }

            return false;
        }

        public bool IsDragonAvailable(Banner.Color teamColor)
        {
            foreach (var aPlayer in Players)
            {
                if (aPlayer.BannerColor != teamColor)
                    continue;
                if (aPlayer.DragonAvailable)
                    return true;
            }
            return false;
        }

        public void ChangeBotsOwner(int owner_id, int new_owner_id, int scene_id = -1)
        {
            foreach (var bot in Bots)
            {
                if (bot.OwnerID == owner_id)
                {
                    if (scene_id == -1 || bot.Location == (Location)scene_id)
                    {
                        Debug.Log("Set Bot Owner " + new_owner_id);
                        bot.OwnerID = new_owner_id;
                    }
                }
            }
        }

        public void HairdressingSalon()
        {
            var lords = GetActors();

            var usedHairColors = new System.Collections.BitArray((int)Hair.Color.Count);
            var freeColors = usedHairColors.Length;

            for (Land loc = Land.Siberia; loc <= Land.Forest; loc++)
            {
                if (freeColors < GetLandlordCount((int)loc))
                {
                    usedHairColors = new System.Collections.BitArray((int)Hair.Color.Count);
                    freeColors = usedHairColors.Length;
                }

                foreach (var aLord in lords)
                {
                    if (aLord != null && aLord.OwnsLand((int)loc))
                    {
                        int hairColor = GetRandIndex(usedHairColors);
                        if (hairColor < 0)
                        {
                            usedHairColors = new System.Collections.BitArray((int)Hair.Color.Count);
                            freeColors = usedHairColors.Length;
                            hairColor = GetRandIndex(usedHairColors);
                        }
                        aLord.HairColor = (Hair.Color)hairColor;
                        usedHairColors[hairColor] = true;
                        freeColors--;
                    }
                }
            }
        }

        private int GetRandIndex(System.Collections.BitArray theArray)
        {
            var randIndex = UnityEngine.Random.Range(0, 100) % theArray.Count;
            for (int i = 0; i < theArray.Count; ++i)
            {
                int index = (randIndex + i) % theArray.Count;
                if (theArray[index] == false)
                    return index;
            }
            return int.MinValue;
        }

        public bool InstatiateSoul(Player thePlayer)
        {
            const string aPackName = "PlayerSoul";

            var anObject = Utility.CreateInstance(aPackName, null);
            if (anObject == null)
            {
                Debug.LogWarningFormat("Can't instantiate prefab '{0}'", aPackName);
                return false;
            }
            anObject.name = "PlayerSoul";

            var aSkeletonAnimation = anObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>(true);
            if (aSkeletonAnimation != null)
            {
                string aStr = thePlayer.ActorClass.ToString();
                var anAsset = ActorSkeletonAssets.Singleton.Get(aStr);
                if (anAsset != null)
                {
                    aSkeletonAnimation.skeletonDataAsset = anAsset;
                    aSkeletonAnimation.Initialize(true);
                }
            }

            var aBehaviour = anObject.GetComponent<SoulBehaviour>();
            if (aBehaviour != null)
            {
                aBehaviour.Initilaize(thePlayer);
            }

            if (GM.IsMultiplayer() == true)
            {
                Kernel.Multiplayers.SetPlayerSoulEvents(aBehaviour);
            }

            return true;
        }

        public bool InstatiatePlayer(Actor thePlayer, string thePrefabName)
        {
            var anObject = Utility.CreateInstance(thePrefabName, null);
            if (anObject == null)
            {
                Debug.LogWarningFormat("Can't instantiate prefab '{0}'", thePrefabName);
                return false;
            }
            anObject.name = thePlayer.Name;

            var aSkeletonAnimation = anObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>(true);
            if (aSkeletonAnimation != null)
            {
                string strClass = thePlayer.ActorClass.ToString();
                var asset = ActorSkeletonAssets.Singleton.Get(strClass);
                if (asset != null)
                {
                    aSkeletonAnimation.skeletonDataAsset = asset;
                    aSkeletonAnimation.Initialize(true);
                }
            }
            var aBehaviour = anObject.GetComponent<ActorBehaviour>();
            if (aBehaviour != null)
            {
                aBehaviour.Initialize(thePlayer);
            }

            return true;
        }

        public bool PlaceSoul(Player thePlayer)
        {
            if (thePlayer.Hp > 0 ||  thePlayer.Soul != null)
                return false;

            return InstatiateSoul(thePlayer);
        }

        public void PlaceActors()
        {
            var aPlayer = Player;

            if (aPlayer.Location == mSceneLoader.location &&
                mGameSystem.SceneSettings != null &&
                mGameSystem.SceneSettings.showGamePerson && aPlayer.Behaviour == null && !aPlayer.Loser)
            {
                PlaceSoul(aPlayer);
                InstatiatePlayer(aPlayer, "Player");
                if (aPlayer.Behaviour != null)
                    aPlayer.Behaviour.GetComponent<Rigidbody2D>().isKinematic = true;
                if (aPlayer.Soul != null)
                    aPlayer.Soul.GetComponent<Rigidbody2D>().isKinematic = true;
            }

            foreach (var p in Players)
            {
                if (aPlayer == p)
                    continue;

                if (p.Location == mSceneLoader.location &&
                    mGameSystem.SceneSettings != null &&
                    mGameSystem.SceneSettings.showGamePerson)
                {
                    var playerData = Multiplayer.FindPlayer(p.SteamID);
                    if (p.Transform == null &&
                        playerData != null && playerData.isChangingScene == false && playerData.isDisconnected == false)
                    {
                        InstatiatePlayer(p, "PlayerPeople");
                    }

                    if (p.ActorBehaviour != null)
                        p.ActorBehaviour.GetComponent<Rigidbody2D>().isKinematic = true;
                }
            }
        }

        public void StartActors()
        {
            var aPlayer = Player;

            if(aPlayer != null && aPlayer.Soul != null)
            {
                aPlayer.Soul.GetComponent<Rigidbody2D>().isKinematic = false;
            }

            foreach (var p in Players)
            {
                if (p.ActorBehaviour != null)
                    p.ActorBehaviour.GetComponent<Rigidbody2D>().isKinematic = false;
            }
        }

        public void ReloadPlayerScene()
        {
            if (Player == null || Player.Location == Location.Asgard || mSceneLoader.IsBusy)
                return;

            Player.StartAnchor = Player.LocationAnchor.None;

            Location loc = Player.Location;
            if (Player.Loser)
            {
                loc = Location.MainMap; // Player will be return to spawn
            }
            else if (!Player.IsLandlord())
            {
                loc = Player.HomeLand.GetGround();
                Player.StartAnchor = Player.LocationAnchor.Center;
            }
            else if (Player.Hp <= 0 && !Player.OwnsCurrentLand())
            {
                loc = Player.HomeLand.GetGround();
                mSceneLoader.LoadingBegin += OnSceneLoadingBegin;
            }
            else if (!Player.OwnsCurrentLand())
            {
                loc = Location.MainMap;
            }
            else if (Player.Hp <= 0 && !loc.IsGound())
            {
                loc = Player.HomeLand.GetGround();
                mSceneLoader.LoadingBegin += OnSceneLoadingBegin;
            }

            mSceneLoader.SwitchToScene(loc);
        }

        private void OnSceneLoadingBegin(SceneLoader theLoader)
        {
            theLoader.LoadingBegin -= OnSceneLoadingBegin;

            if (Player != null)
                Player.Position = new Vector2(UnityEngine.Random.Range(-8f, 8f), 0);
        }

        #region Bot

        public bool StartBots()
        {
            if (mBotRun)
                return false;

            mBotRun = true;
            foreach (var aBot in Bots)
            {
                aBot.SetMind(GameBalance.Bots.Get(aBot.BotMindIndex));
                aBot.Start();
            }

            return true;
        }

        public bool StopBots()
        {
            if (!mBotRun)
                return false;

            mBotRun = false;
            foreach (var aBot in Bots)
            {
                aBot.Stop();
            }

            return true;
        }

        public void UpdateBotInstances()
        {
            foreach (var aBot in Bots)
            {
                UpdateBotInstance(aBot);
            }
        }

        protected void UpdateBotInstance(BotPlayer theBot)
        {
            if (theBot.Location == mSceneLoader.location 
                && mSceneLoader.sceneLoaded
                && theBot.Behaviour == null
                && theBot.Loser == false
                && (theBot.Hp > 0 ||  mSceneLoader.location == theBot.HomeLocation))
            {
                Debug.Log("Instantiate bot " + theBot.Name);
                InstatiatePlayer(theBot, "PlayerComputer");
            }
            else if (theBot.Location == mSceneLoader.location && mSceneLoader.sceneLoaded && theBot.Behaviour != null && theBot.Loser == true)
            {
                UnityEngine.Object.Destroy(theBot.Behaviour.gameObject);
            }
        }

        #endregion
    }
}
