using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autofac;
using Autofac.Builder;
using Quavetro.Game.Actors;
using Quavetro.Game.Audio;
using Quavetro.Game.Base;
using Quavetro.Game.Balancer.Scenes;
using Quavetro.Game.Bot;
using Quavetro.Game.ContextTip;
using Quavetro.Game.Effects;
using Quavetro.Game.Entities;
using Quavetro.Game.Fauna;
using Quavetro.Game.FlyingTexts;
using Quavetro.Game.GameKit;
using Quavetro.Game.Input;
using Quavetro.Game.Inventories;
using Quavetro.Game.Items;
using Quavetro.Game.Packs;
using Quavetro.Game.Profiles;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Quavetro.Game.Utils;
using Quavetro.Game.Configs;
using Spine.Unity;
using UniRx;
using UnityEngine;
using Engine;
using Engine.Audio;
using Engine.Carrier;
using Engine.Common;
using Engine.Components;
using Engine.Graphics;
using Engine.Input;
using Engine.Localization;
using Engine.UI;
using Engine.UI.Forms;
using Cursor = Engine.Cursor.Manager;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Balancer
{
    public class BalancerKernel : SingletonBehaviour<BalancerKernel>
    {
        protected bool mSettingsLoaded;
        private SceneSettings sceneSetting;
        private IFaunaManager faunaManager;
        private IActorManager actorManager;
        private RawActionStatistic actionStatistic;

        public const string ItemSpritesName = "ItemSprites";
        public const string EffectSpritesName = "EffectSprites";
        private const string BalanceName = "balancer";
        private BotPlayer currentBot;
        private Group currentMob;
        private IDisposable everySubscribe;

        public BalanacerModel model = new BalanacerModel();

        /// <summary>
        ///     Менеджер локализации
        /// </summary>
        private ILocalization mLocalization;
        /// <summary>
        ///     Менеджер форм
        /// </summary>
        private FormManager mFormManager;
        /// <summary>
        ///     Менеджер курсора
        /// </summary>
        private Cursor mCursorManager;
        /// <summary>
        ///     Менеджер каретки
        /// </summary>
        private Engine.Carrier.Manager mCarrierManager;
        /// <summary>
        ///     Менеджер контекстов и корутин
        /// </summary>
        private CoroutineManager mCoroutineManager;
        /// <summary>
        /// Хранилище спрайтов с предметами
        /// </summary>
        private SpriteContainer mItemSprites;
        /// <summary>
        /// Хранилище спрайтов с эффектами
        /// </summary>
        private SpriteContainer mEffectSprites;

        private IInputModule mInputModule;
        /// <summary>
        /// Пути
        /// </summary>
        private PathContainer paths;
        /// <summary>
        /// Менеджер пути до префабов
        /// </summary>
        private ResourceReader mPrefabPaths;
        /// <summary>
        /// Менеджер пути до текстур
        /// </summary>
        private ResourceReader mTexturePaths;
        /// <summary>
        /// Менеджер пути до сцен
        /// </summary>
        private ResourceReader mScenePaths;
        /// <summary>
        /// Менеджер аудиоконтента
        /// </summary>
        private AudioClipLoader mAudioLoader;
        /// <summary>
        /// Менеджер музыки
        /// </summary>
        private MusicManager mMusicManager;
        /// <summary>
        /// Менеджер звуков
        /// </summary>
        private SoundManager mSoundManager;
        /// <summary>
        /// Менеджер звуков UI
        /// </summary>
        private UISoundManager mUISoundManager;
        /// <summary>
        /// Менеджер амбиаентных звуков
        /// </summary>
        private AmbientManager mAmbientManager;
        /// <summary>
        /// Менеджер треков
        /// </summary>
        private TrackManager mTrackManager;
        
        /// <summary>
        ///     Менеджер эффектов
        /// </summary>
        private EffectManager mEffects;
        /// <summary>
        ///     Загрузчик сцен
        /// </summary>
        private SceneLoader mSceneLoader;
        /// <summary>
        /// Менеджер профилей
        /// </summary>
        private ProfileManager mProfiles;
        /// <summary>
        ///     Хелпер для логирования в консоль
        /// </summary>
        private ConsoleManager mConsole;
        /// <summary>
        ///     Версия игры
        /// </summary>
        private BuildVersion mVersion;
        /// <summary>
        ///     Настройки игры
        /// </summary>
        private GameSettings mGameSettings;
        /// <summary>
        ///     Баланс игры
        /// </summary>
        private GameBalance mGameBalance;
        /// <summary>
        ///     Менеджер игровой сессии
        /// </summary>
        private IGameSession mGameSession;
        /// <summary>
        /// Game system
        /// </summary>
        private GameSystem mGameSystem;
        /// <summary>
        ///     Мультиплеер менеджер
        /// </summary>
        private MultiplayerManager mMultiplayers;
        /// <summary>
        ///     Кеш префабов
        /// </summary>
        private PrefabCache mPrefabCache;
        /// <summary>
        /// Контекстные подсказки
        /// </summary>
        private ContextTip.Manager mContextTips;
        /// <summary>
        ///   Конфиг
        /// </summary>
        private Config mConfig;
        /// <summary>
        /// "Летающие тексты"
        /// </summary>
        private FlyingTextEmitter mFlyingTextEmitter;
        /// <summary>
        ///     Менеджер снарядов
        /// </summary>
        private BulletManager mBullets;
        
        
        protected override void Awake()
        {
            base.Awake();
            if (IsSingleton)
            {
                Expose();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (IsSingleton)
            {
                Dispose();
            }
        }
        private void Start()
        {
            LoadSettings();
        }

        private void OnApplicationQuit()
        {
            ItemSprites.Dispose();
        }

        protected void Expose()
        {
            if (DContainer.Container != null)
            {
                DContainer.Dispose();
            }
            var builder = new ContainerBuilder();
            builder.RegisterType<RawActionStatistic>().SingleInstance();
            //Менеджер строковых ключей
            builder.RegisterType<TagHandler>().SingleInstance();
            //Менеджер локализации
            builder.RegisterType<Engine.Localization.Manager>().SingleInstance().As<ILocalization>();
            //Менеджер строковых ключей
            builder.RegisterType<TagHandler>().SingleInstance();
            //Менеджер курсора
            builder.RegisterType<Cursor>().SingleInstance();
            //Менеджер каретки
            builder.RegisterType<Engine.Carrier.Manager>().SingleInstance();
            //Камера UI
            builder.Register(c => FormManager.CreateCamera(c.Resolve<PathContainer>().Get("UICamera"))).
                SingleInstance().Named<Camera>("UICamera").AsSelf();
            //'EventSystem' сцены
            builder.Register(c => FormManager.CreateEventSystem(c.ResolveNamed<Camera>("UICamera"), c.Resolve<PathContainer>().Get("EventSystem"))).
                SingleInstance();
            //Менеджер форм
            builder.RegisterType<FormManager>().SingleInstance();
            //Менеджер кооутин
            builder.RegisterType<CoroutineManager>().SingleInstance();
            //Менеджер сцен
            builder.RegisterType<SceneLoader>().SingleInstance();
            //Менеджер ввода
            builder.RegisterType<InputManager>().SingleInstance().As<IInputModule>().AsSelf();

            //Менеджер пути
            builder.RegisterType<PathContainer>().SingleInstance();
            //Менеджер префабов
            builder.RegisterType<ResourceReader>().SingleInstance().Named<ResourceReader>("Prefabs");
            //Менеджер текстуру
            builder.RegisterType<ResourceReader>().SingleInstance().Named<ResourceReader>("Textures");
            //Менеджер сцен
            builder.RegisterType<ResourceReader>().SingleInstance().Named<ResourceReader>("Scenes");
            //Менеджер аудидоконтента
            builder.RegisterType<AudioClipLoader>().SingleInstance().As<IAudioClipLoader>().AsSelf();
            //Менеджер звуков
            builder.RegisterType<SoundManager>().SingleInstance();
            builder.RegisterType<UISoundManager>().SingleInstance();
            //Менеджер музыки
            builder.RegisterType<MusicManager>().SingleInstance();
            //Менеджер амбиаентных звуков
            builder.RegisterType<AmbientManager>().SingleInstance();
            //Менеджер треков
            builder.RegisterType<TrackManager>().SingleInstance();
            //Менеджер эффектов
            builder.RegisterType<EffectManager>().SingleInstance();
            //Хранилище спрайтов с предметами
            builder.RegisterType<SpriteContainer>().SingleInstance().Named<SpriteContainer>(ItemSpritesName);
            //Хранилище спрайтов с эффектами
            builder.RegisterType<SpriteContainer>().SingleInstance().Named<SpriteContainer>(EffectSpritesName);
            //Версия принта
            builder.RegisterType<BuildVersion>().SingleInstance();
            //Баланс
            builder.RegisterType<GameBalance>().SingleInstance();
            //Настройки
            builder.RegisterType<GameSettings>().SingleInstance();
            //Конфиг
            builder.Register(c => Resources.Load<Config>(c.Resolve<PathContainer>().Get("Config"))).SingleInstance();
            //Камера сцены
            builder.Register(c => GameSystem.CreateCamera(c.Resolve<PathContainer>().Get("SceneCamera"))).
                SingleInstance();
            
            builder.Register(c => c.Resolve<SceneCamera>().Camera).Named<Camera>("SceneCamera").SingleInstance();

            //Игровая сессия
            builder.RegisterType<BalancerGameSession>().As<IGameSession>().SingleInstance();
            //Менеджер акторов
            builder.RegisterType<BalancerActorManager>().As<IActorManager>().SingleInstance();
            //Менеджер пакетов
            builder.RegisterType<PackManager>().SingleInstance();
            //Менеджер хранилищ
            builder.RegisterType<StorageManager>().SingleInstance();
            //Менеджер инвентаря
            builder.RegisterType<InventoryManager>().SingleInstance();
            //Менеджер существ
            builder.RegisterType<BalancerFaunaManager>().As<IFaunaManager>().SingleInstance();
            //Игров калькулятор
            builder.RegisterType<GameLogic>().SingleInstance();

            builder.Register(c => model).SingleInstance();

            var container = builder.Build(ContainerBuildOptions.None);
            DContainer.Expose(container);

            paths = DContainer.Resolve<PathContainer>();
            paths.Load("GameData/Paths/Paths.xml");
            Initialize();

        }

        protected void LoadSettings()
        {
            Version.Load(Paths.Get("Version"));

            if (DLog.isDebug)
            {
                try
                {
                    UnityEngine.Debug.Log(String.Format("Start game: {0} Game version: {1}", DateTime.Now.ToString(CultureInfo.InvariantCulture), Version).Color(Color.green));
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogWarning(exception.Message);
                }
            }

            //Пути для форм
            FormManager.FormPath = Paths.Get("Forms");
            //Пути для курсоров
            CursorManager.ResourcePath = Paths.Get("Cursors");
            //Путь для префаба каретки
            CarrierManager.CarrrierPrefabPath = Paths.Get("Carrier");
            //Путь для фалов локализации
            Localization.ResourcePath = Paths.Get("Localization");
            //Путь до звуков
            var i = 0;
            while (true)
            {
                var temp = Paths.Get(String.Format("Audio{0}", i));
                if (String.IsNullOrEmpty(temp))
                {
                    break;
                }
                AudioLoader.AddDirectory(temp);
                i ++;
            }

            SoundManager.Volume = GameSettings.soundValue;
            UISoundManager.Volume = GameSettings.soundValue;
            MusicManager.Volume = GameSettings.musicValue;
            AmbientManager.Volume = GameSettings.ambientValue;
            //Язык локализации
            Localization.Language = GameSettings.language;

            PrefabPaths.Load(Paths.Get("Prefabs"), "Prefab");
            TexturePaths.Load(Paths.Get("Textures"), "Texture");
            ScenePaths.Load(Paths.Get("Scenes"), "Scene");
            ItemSprites.Load(Paths.Get(ItemSpritesName));
            EffectSprites.Load(Paths.Get(EffectSpritesName));

            //Инициализация баланса
            GameBalance.Load(BalanceName);
            if (GameBalance.Balances.CurrBalanceIndex < 0)
            {
                Debug.LogError(string.Format("Balance with name {0} doesn't exist", BalanceName));
                Application.Quit();
            }

            SceneLoader.location = Location.DEV;

            sceneSetting = FindObjectOfType<SceneSettings>();
            faunaManager = DContainer.Resolve<IFaunaManager>();
            actorManager = DContainer.Resolve<IActorManager>();
            actionStatistic = DContainer.Resolve<RawActionStatistic>();

            model.Started.Where(v => v).Subscribe(this.StartSimulation);
            model.Finished.Where(v => v).Subscribe(this.StopSimulation);

            actionStatistic.OnActionAdded += this.Log;
        }

        void Log(object sender, RawActionStatistic.Action e)
        {
            if (e.Type == "GetHit")
            {
                return;
            }
            var hit = e.RawData as Hit;
            if (hit != null)
            {
                Debug.Log($"Action -> Type: {e.Type}  Initiator: {e.Initiator}  Object: {e.Object} Damage {hit.Damage}  EffectType {hit.EffectType} Critical {hit.Critical} ");
            }
            else
            {
                Debug.Log($"Action -> Type: {e.Type}  Initiator: {e.Initiator}  Object: {e.Object} RawData {e.RawData} ");
            }
        }

        void StopSimulation(bool value)
        {
            actionStatistic.AddAction(this, "StopSession", DateTime.Now, null);
            everySubscribe.Dispose();
            model.Started.Value = false;
            faunaManager.DestroyUpdater();
            DestroyBot();
            DestroyMobGroup();
        }

        void DestroyBot()
        {
            if (currentBot != null)
            {
                if (currentBot.Behaviour != null)
                {
                    currentBot.Behaviour.Ai.StopAi();
                    Destroy(currentBot.Behaviour.gameObject);
                }
                this.actorManager.RemoveActor(currentBot.Id);
                currentBot = null;
            }
        }

        void DestroyMobGroup()
        {
            if (currentMob != null)
            {
                var troop = currentMob.GetTroop(0);
                var creature1 = troop.GetByIndex(0);
                troop.Remove(creature1);
                creature1.SilentDie();
                creature1.Dispose();
                currentMob = null;
            }
        }

        void RecreatActor(BotSetting botSetting)
        {

            DestroyBot();

            var allNames = Enum.GetNames(typeof(ActorClass));
            var allVal = Enum.GetValues(typeof(ActorClass));

            var index = Array.IndexOf(allNames, model.Actor.Id);

            var actorClass = (ActorClass)allVal.GetValue(index);

            model.Actor.StartItems.Clear();

            foreach (var pair in model.ActorEquip.Where(x => x.Value != null)) {
                model.Actor.StartItems.Add(pair.Value);
            }

            currentBot = (BotPlayer)this.actorManager.CreateActor("bot1", ActorType.Bot, Base.Lands.Get(0), actorClass);

            foreach (var pair in model.ActorLevel) {
                for (var i = 0; i < pair.Value; i ++)
                {
                    var skillPoint = currentBot.Experience.GetSkillPoints();
                    var level = currentBot.Data.GetLevel(skillPoint);
                    var nextLevelExperience = currentBot.Experience.GetSkillNextLevelExperience(pair.Key);
                    currentBot.Experience.AddSkillExperience(pair.Key, nextLevelExperience, true);
                }
            }

            currentBot.UpdateCharacteristics();
            currentBot.SetHpToMax();

            Debug.Log($"currentBot.Hp => {currentBot.Hp}");
            Debug.Log($"currentBot.HpMax => {currentBot.HpMax}");
            currentBot.Position = sceneSetting.startPlayerPosition[0].position;
            currentBot.BannerColor = Banner.Color.Red;
            currentBot.VisibleRange = 100;
        }

        void RecreatMob(MobSetting mobSetting)
        {
            DestroyMobGroup();
            this.currentMob = new Group();
            ((IChild)this.currentMob).Parent = faunaManager;
            var troop = this.currentMob.CreateTroop(sceneSetting.startPlayerPosition[1].position, model.Creature.Id, 1);
            var creature = troop.GetByIndex(0);
            creature.Data.VisibleRange = 100;
            creature.Level = model.CreatureLevel;
            troop.Temporary = true;
            troop.BeBorn();
        }

        void StartSimulation(bool value)
        {
            actionStatistic.Clear();

            actionStatistic.AddAction(this, "StartSession", DateTime.Now, null);

            this.RecreatActor(model.BotSetting.Value);
            this.RecreatMob(model.MobSetting.Value);

            var troop = this.currentMob.GetTroop(0);

            var player = currentBot;

            InstatiatePlayer(player, "PlayerComputer");

            //Если это TopDown, то приостанавливаем физику (спорно, если в игре будут статичные "Player'ы")
            if (player.ActorBehaviour != null) player.ActorBehaviour.GetComponent<Rigidbody2D>().isKinematic = true;

            foreach (var pair in model.ActorEquip.Where(x => x.Value != null)) {
                Settings.Effect effect = GameBalance.Effects.Get(pair.Value.ItemId);
                if (effect != null)
                {
                    player.Effects.StartEffect(effect.Id);
                }
            }

            faunaManager.CreateUpdater();
            faunaManager.Updater.InstantiateTroop(troop);

            this.everySubscribe = Observable.EveryUpdate().Subscribe(_ => {
                model.Finished.Value = this.actionStatistic.Get("Die").Any();
            });

            Time.timeScale = model.GameSpeed;
        }

        public bool InstatiatePlayer(Actor actor, string prefabName)
        {
            var go = Utility.CreateInstance(prefabName);

            if (go == null)
            {
                Debug.LogWarningFormat("Can't instantiate prefab '{0}'", prefabName);
                return false;
            }
            go.name = actor.Name;
            var skeletonAnimation = go.GetComponentInChildren<SkeletonAnimation>(true);
            if (skeletonAnimation != null)
            {
                var skeletonName = actor.ActorClass.ToString();
                var skeletonAsset = ActorSkeletonAssets.Singleton.Get(skeletonName);
                if (skeletonAsset != null)
                {
                    skeletonAnimation.skeletonDataAsset = skeletonAsset;
                    skeletonAnimation.Initialize(true);
                }
            }
            var actorBehaviour = go.GetComponent<ActorBehaviour>();
            if (actorBehaviour != null)
            {
                actorBehaviour.Initialize(actor);
            }
            return true;
        }

        /// <summary>
        ///     Менеджер локализации
        /// </summary>
        public static ILocalization Localization {
            get {
                return Instance != null ? Instance.mLocalization : null;
            }
        }

        /// <summary>
        ///     Input модуль
        /// </summary>
        public static IInputModule InputModule {
            get {
                return Instance != null ? Instance.mInputModule : null;
            }
        }

        /// <summary>
        ///     Менеджер форм
        /// </summary>
        public static FormManager FormManager {
            get {
                return Instance != null ? Instance.mFormManager : null;
            }
        }

        /// <summary>
        ///     Менеджер курсора
        /// </summary>
        public static Cursor CursorManager {
            get {
                return Instance != null ? Instance.mCursorManager : null;
            }
        }

        /// <summary>
        ///     Менеджер каретки
        /// </summary>
        public static Engine.Carrier.Manager CarrierManager {
            get {
                return Instance != null ? Instance.mCarrierManager : null;
            }
        }

        /// <summary>
        ///     Хранилище спрайтов с предметами
        /// </summary>
        public static SpriteContainer ItemSprites {
            get {
                return Instance != null ? Instance.mItemSprites : null;
            }
        }

        /// <summary>
        ///     Хранилище спрайтов с эффектами
        /// </summary>
        public static SpriteContainer EffectSprites {
            get {
                return Instance != null ? Instance.mEffectSprites : null;
            }
        }

        /// <summary>
        ///     Менеджер кооутин
        /// </summary>
        public static CoroutineManager CoroutineManager {
            get {
                return Instance != null ? Instance.mCoroutineManager : null;
            }
        }

        /// <summary>
        ///     Менеджер пути
        /// </summary>
        public static PathContainer Paths {
            get {
                return Instance != null ? Instance.paths : null;
            }
        }

        /// <summary>
        ///     Менеджер пути до префабов
        /// </summary>
        public static ResourceReader PrefabPaths {
            get {
                return Instance != null ? Instance.mPrefabPaths : null;
            }
        }

        /// <summary>
        ///     Менеджер пути до текстур
        /// </summary>
        public static ResourceReader TexturePaths {
            get {
                return Instance != null ? Instance.mTexturePaths : null;
            }
        }

        /// <summary>
        ///     Менеджер пути до сцен
        /// </summary>
        public static ResourceReader ScenePaths {
            get {
                return Instance != null ? Instance.mScenePaths : null;
            }
        }
        /// <summary>
        ///     Менеджер аудиоконтента
        /// </summary>
        public static AudioClipLoader AudioLoader {
            get {
                return Instance != null ? Instance.mAudioLoader : null;
            }
        }
        /// <summary>
        ///     Менеджер звуков
        /// </summary>
        public static SoundManager SoundManager {
            get {
                return Instance != null ? Instance.mSoundManager : null;
            }
        }

        public static UISoundManager UISoundManager {
            get {
                return Instance != null ? Instance.mUISoundManager : null;
            }
        }

        /// <summary>
        ///     Менеджер музыки
        /// </summary>
        public static MusicManager MusicManager {
            get {
                return Instance != null ? Instance.mMusicManager : null;
            }
        }

        /// <summary>
        ///     Менеджер амбиаентных звуков
        /// </summary>
        public static AmbientManager AmbientManager {
            get {
                return Instance != null ? Instance.mAmbientManager : null;
            }
        }
        /// <summary>
        ///     Менеджер треков
        /// </summary>
        public static TrackManager TrackManager {
            get {
                return Instance != null ? Instance.mTrackManager : null;
            }
        }

        /// <summary>
        ///     Менеджер эффектов
        /// </summary>
        public static EffectManager Effects {
            get {
                return Instance != null ? Instance.mEffects : null;
            }
        }

        /// <summary>
        ///     Загрузчик сцен
        /// </summary>
        public static SceneLoader SceneLoader {
            get {
                return Instance != null ? Instance.mSceneLoader : null;
            }
        }

        /// <summary>
        ///     Хелпер для логирования в консоль
        /// </summary>
        private static ConsoleManager Console {
            get {
                return Instance != null ? Instance.mConsole : null;
            }
        }

        /// <summary>
        ///     Версия билда
        /// </summary>
        public static BuildVersion Version {
            get {
                return Instance != null ? Instance.mVersion : null;
            }
        }

        /// <summary>
        ///     Настройки игры
        /// </summary>
        public static GameSettings GameSettings {
            get {
                return Instance != null ? Instance.mGameSettings : null;
            }
        }

        /// <summary>
        ///     Баланс игры
        /// </summary>
        public GameBalance GameBalance {
            get {
                return Instance != null ? Instance.mGameBalance : null;
            }
        }

        /// <summary>
        ///     Менеджер профилей
        /// </summary>
        public static ProfileManager Profiles {
            get {
                return Instance != null ? Instance.mProfiles : null;
            }
        }

        /// <summary>
        ///     Менеджер игровой сессии
        /// </summary>
        public IGameSession GameSession {
            get {
                return Instance != null ? Instance.mGameSession : null;
            }
        }

        /// <summary>
        /// Менеджер игровой системы
        /// </summary>
        public static GameSystem GameSystem {
            get {
                return Instance != null ? Instance.mGameSystem : null;
            }
        }

        /// <summary>
        ///     Менеджер мультиплеера
        /// </summary>
        public static MultiplayerManager Multiplayers {
            get {
                return Instance != null ? Instance.mMultiplayers : null;
            }
        }

        /// <summary>
        /// Кеш префабов
        /// </summary>
        public static PrefabCache PrefabCache {
            get {
                return Instance != null ? Instance.mPrefabCache : null;
            }
        }

        /// <summary>
        ///    Контекстные подсказки
        /// </summary>
        public static ContextTip.Manager ContextTips {
            get {
                return Instance != null ? Instance.mContextTips : null;
            }
        }

        /// <summary>
        ///     Конфиг игры
        /// </summary>
        public static Config Config {
            get {
                return Instance != null ? Instance.mConfig : null;
            }
        }

        /// <summary>
        /// Летающие тексты
        /// </summary>
        public static FlyingTextEmitter FlyingTextEmitter {
            get {
                return Instance != null ? Instance.mFlyingTextEmitter : null;
            }
        }

        /// <summary>
        ///     Менеджер снарядов
        /// </summary>
        public static BulletManager Bullets {
            get {
                return Instance != null ? Instance.mBullets : null;
            }
        }
        /// <summary>
        ///     Инициализация
        /// </summary>
        protected void Initialize()
        {
            mInputModule = DContainer.Resolve<InputManager>();
            mLocalization = DContainer.Resolve<ILocalization>();
            DContainer.TryResolve(out mFormManager);
            DContainer.TryResolve(out mCursorManager);
            DContainer.TryResolve(out mCarrierManager);
            mItemSprites = DContainer.ResolveNamed<SpriteContainer>(ItemSpritesName);
            mEffectSprites = DContainer.ResolveNamed<SpriteContainer>(EffectSpritesName);
            mCoroutineManager = DContainer.Resolve<CoroutineManager>();
            mPrefabPaths = DContainer.ResolveNamed<ResourceReader>("Prefabs");
            mTexturePaths = DContainer.ResolveNamed<ResourceReader>("Textures");
            mScenePaths = DContainer.ResolveNamed<ResourceReader>("Scenes");
            DContainer.TryResolve(out mAudioLoader);
            DContainer.TryResolve(out mAudioLoader);
            DContainer.TryResolve(out mSoundManager);
            DContainer.TryResolve(out mUISoundManager);
            DContainer.TryResolve(out mMusicManager);
            DContainer.TryResolve(out mTrackManager);
            DContainer.TryResolve(out mAmbientManager);
            DContainer.TryResolve(out mEffects);
            DContainer.TryResolve(out mSceneLoader);
            DContainer.TryResolve(out mConsole);
            DContainer.TryResolve(out mVersion);
            DContainer.TryResolve(out mGameSettings);
            DContainer.TryResolve(out mGameBalance);
            DContainer.TryResolve(out mProfiles);
            DContainer.TryResolve(out mGameSession);
            DContainer.TryResolve(out mGameSystem);
            DContainer.TryResolve(out mMultiplayers);
            DContainer.TryResolve(out mPrefabCache);
            DContainer.TryResolve(out mContextTips);
            DContainer.TryResolve(out mConfig);
            DContainer.TryResolve(out mFlyingTextEmitter);
            DContainer.TryResolve(out mBullets);

        }

        protected virtual void Update()
        {
            
            var delta = Time.deltaTime;
            
            if (mCarrierManager != null) { mCarrierManager.Update(delta); }
            if (mFormManager != null) { mFormManager.Update(delta); }
            if (mCursorManager != null) { mCursorManager.Update(delta); }
            if (mCoroutineManager != null) { mCoroutineManager.Update(delta); }

            if (mTrackManager != null) { mTrackManager.Update(delta); }
      
            if (mGameSession != null) { mGameSession.Update(delta); }
           
        }

        protected void Dispose()
        {
            mSettingsLoaded = false;
            mLocalization = null;
            mFormManager = null;
            mCursorManager = null;
            mCarrierManager = null;
            mCoroutineManager = null;
            mItemSprites = null;
            mAudioLoader = null;
            mSoundManager = null;
            mUISoundManager = null;
            mTrackManager = null;
            mEffects = null;
            mInputModule = null;
            paths = null;
            mSceneLoader = null;
            mVersion = null;
            mGameSettings = null;
            mGameBalance = null;
            mProfiles = null;
            mGameSession = null;
            mGameSystem = null;
            mFlyingTextEmitter = null;
            if (IsSingleton)
            {
                DContainer.Dispose();
            }

        }

        /// <summary>
        /// Получение языка системы
        /// </summary>
        public static string GetSystemLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    return "en";
                case SystemLanguage.German:
                    return "de";
                case SystemLanguage.French:
                    return "fr";
                case SystemLanguage.Italian:
                    return "it";
                case SystemLanguage.Russian:
                    return "ru";
                case SystemLanguage.Czech:
                    return "cz";
                case SystemLanguage.Polish:
                    return "pl";
                case SystemLanguage.Dutch:
                    return "nl";
                case SystemLanguage.Spanish:
                    return "es";
                case SystemLanguage.Japanese:
                    return "jp";
                case SystemLanguage.Chinese:
                    return "ch";
                default:
                    return string.Empty;
            }
        }
    }
}
