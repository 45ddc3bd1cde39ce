using Engine;
using Engine.Audio;
using Engine.Common;
using Engine.Graphics;
using Engine.Input;
using Engine.Localization;
using Quavetro.Game.Audio;
using Quavetro.Game.Configs;
using Quavetro.Game.Effects;
using Quavetro.Game.FlyingTexts;
using Quavetro.Game.Profiles;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;

namespace Quavetro.Game
{
	public partial class Kernel
	{
		/// <summary>
		///     Менеджер локализации
		/// </summary>
		private ILocalization mLocalization;
		/// <summary>
		///     Модуль ввода
		/// </summary>
		private IInputModule mInputModule;
		/// <summary>
		///     Менеджер форм
		/// </summary>
		private Engine.UI.FormManager mFormManager;
		/// <summary>
		///     Менеджер курсора
		/// </summary>
		private Engine.Cursor.Manager mCursorManager;
		/// <summary>
		///     Менеджер каретки
		/// </summary>
		private Engine.Carrier.Manager mCarrierManager;
		/// <summary>
		///     Менеджер корутин
		/// </summary>
		private CoroutineManager mCoroutineManager;
		/// <summary>
		///     Хранилища спрайтов с предметами и с эффектами
		/// </summary>
		private SpriteContainer mItemSprites;
		private SpriteContainer mEffectSprites;
		/// <summary>
		///     Пути
		/// </summary>
		private PathContainer mPaths;
		/// <summary>
		///     Пути до префабов, текстур и сцен
		/// </summary>
		private ResourceReader mPrefabPaths;
		private ResourceReader mTexturePaths;
		private ResourceReader mScenePaths;
		/// <summary>
		///     Звук: загрузчик клипов, звуки, звуки UI, музыка, эмбиент, треки
		/// </summary>
		private AudioClipLoader mAudioLoader;
		private SoundManager mSoundManager;
		private UISoundManager mUISoundManager;
		private MusicManager mMusicManager;
		private AmbientManager mAmbientManager;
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
		///     Менеджер профилей
		/// </summary>
		private ProfileManager mProfiles;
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
		///     Игровая сессия
		/// </summary>
		private IGameSession mGameSession;
		/// <summary>
		///     Игровая система
		/// </summary>
		private GameSystem mGameSystem;
		/// <summary>
		///     Мультиплеер
		/// </summary>
		private MultiplayerManager mMultiplayers;
		/// <summary>
		///     Контекстные подсказки
		/// </summary>
		private ContextTip.Manager mContextTips;
		/// <summary>
		///     Конфиг
		/// </summary>
		private Config mConfig;
		/// <summary>
		///     "Летающие тексты"
		/// </summary>
		private FlyingTextEmitter mFlyingTextEmitter;
		/// <summary>
		///     Менеджер снарядов
		/// </summary>
		private BulletManager mBullets;

		public static ILocalization Localization
		{
			get { return Instance != null ? Instance.mLocalization : null; }
		}

		public static IInputModule InputModule
		{
			get { return Instance != null ? Instance.mInputModule : null; }
		}

		public static Engine.UI.FormManager FormManager
		{
			get { return Instance != null ? Instance.mFormManager : null; }
		}

		public static Engine.Cursor.Manager CursorManager
		{
			get { return Instance != null ? Instance.mCursorManager : null; }
		}

		public static Engine.Carrier.Manager CarrierManager
		{
			get { return Instance != null ? Instance.mCarrierManager : null; }
		}

		public static CoroutineManager CoroutineManager
		{
			get { return Instance != null ? Instance.mCoroutineManager : null; }
		}

		public static SpriteContainer ItemSprites
		{
			get { return Instance != null ? Instance.mItemSprites : null; }
		}

		public static PathContainer Paths
		{
			get { return Instance != null ? Instance.mPaths : null; }
		}

		public static ResourceReader PrefabPaths
		{
			get { return Instance != null ? Instance.mPrefabPaths : null; }
		}

		public static ResourceReader ScenePaths
		{
			get { return Instance != null ? Instance.mScenePaths : null; }
		}

		public static SoundManager SoundManager
		{
			get { return Instance != null ? Instance.mSoundManager : null; }
		}

		public static UISoundManager UISoundManager
		{
			get { return Instance != null ? Instance.mUISoundManager : null; }
		}

		public static MusicManager MusicManager
		{
			get { return Instance != null ? Instance.mMusicManager : null; }
		}

		public static AmbientManager AmbientManager
		{
			get { return Instance != null ? Instance.mAmbientManager : null; }
		}

		public static TrackManager TrackManager
		{
			get { return Instance != null ? Instance.mTrackManager : null; }
		}

		public static EffectManager Effects
		{
			get { return Instance != null ? Instance.mEffects : null; }
		}

		public static SceneLoader SceneLoader
		{
			get { return Instance != null ? Instance.mSceneLoader : null; }
		}

		public static BuildVersion Version
		{
			get { return Instance != null ? Instance.mVersion : null; }
		}

		public static GameSettings GameSettings
		{
			get { return Instance != null ? Instance.mGameSettings : null; }
		}

		public static GameBalance GameBalance
		{
			get { return Instance != null ? Instance.mGameBalance : null; }
		}

		public static ProfileManager Profiles
		{
			get { return Instance != null ? Instance.mProfiles : null; }
		}

		public static IGameSession GameSession
		{
			get { return Instance != null ? Instance.mGameSession : null; }
		}

		public static GameSystem GameSystem
		{
			get { return Instance != null ? Instance.mGameSystem : null; }
		}

		public static MultiplayerManager Multiplayers
		{
			get { return Instance != null ? Instance.mMultiplayers : null; }
		}

		public static ContextTip.Manager ContextTips
		{
			get { return Instance != null ? Instance.mContextTips : null; }
		}

		public static Config Config
		{
			get { return Instance != null ? Instance.mConfig : null; }
		}

		public static FlyingTextEmitter FlyingTextEmitter
		{
			get { return Instance != null ? Instance.mFlyingTextEmitter : null; }
		}

		public static BulletManager Bullets
		{
			get { return Instance != null ? Instance.mBullets : null; }
		}

		/// <summary>
		///     Получение сервисов из контейнера
		/// </summary>
		protected void Initialize()
		{
			mPaths = DContainer.Resolve<PathContainer>();
			mInputModule = DContainer.Resolve<IInputModule>();
			mLocalization = DContainer.Resolve<ILocalization>();
			mFormManager = DContainer.Resolve<Engine.UI.FormManager>();
			mCursorManager = DContainer.Resolve<Engine.Cursor.Manager>();
			mCarrierManager = DContainer.Resolve<Engine.Carrier.Manager>();
			mCoroutineManager = DContainer.Resolve<CoroutineManager>();
			mItemSprites = DContainer.ResolveNamed<SpriteContainer>(ItemSpritesName);
			mEffectSprites = DContainer.ResolveNamed<SpriteContainer>(EffectSpritesName);
			mPrefabPaths = DContainer.ResolveNamed<ResourceReader>("Prefabs");
			mTexturePaths = DContainer.ResolveNamed<ResourceReader>("Textures");
			mScenePaths = DContainer.ResolveNamed<ResourceReader>("Scenes");
			mAudioLoader = DContainer.Resolve<AudioClipLoader>();
			mSoundManager = DContainer.Resolve<SoundManager>();
			mUISoundManager = DContainer.Resolve<UISoundManager>();
			mMusicManager = DContainer.Resolve<MusicManager>();
			mAmbientManager = DContainer.Resolve<AmbientManager>();
			mTrackManager = DContainer.Resolve<TrackManager>();
			mEffects = DContainer.Resolve<EffectManager>();
			mSceneLoader = DContainer.Resolve<SceneLoader>();
			mVersion = DContainer.Resolve<BuildVersion>();
			mGameSettings = DContainer.Resolve<GameSettings>();
			mGameBalance = DContainer.Resolve<GameBalance>();
			mConfig = DContainer.Resolve<Config>();
			mGameSystem = DContainer.Resolve<GameSystem>();
			mMultiplayers = DContainer.Resolve<MultiplayerManager>();
			mGameSession = DContainer.Resolve<IGameSession>();
			mProfiles = DContainer.Resolve<ProfileManager>();
			mContextTips = DContainer.Resolve<ContextTip.Manager>();
			mFlyingTextEmitter = DContainer.Resolve<FlyingTextEmitter>();
			mBullets = DContainer.Resolve<BulletManager>();
		}

		/// <summary>
		///     Освобождение сервисов
		/// </summary>
		protected void Dispose()
		{
			if (mGameSession != null)
			{
				mGameSession.Dispose();
			}

			mLocalization = null;
			mInputModule = null;
			mFormManager = null;
			mCursorManager = null;
			mCarrierManager = null;
			mCoroutineManager = null;
			mItemSprites = null;
			mEffectSprites = null;
			mPaths = null;
			mPrefabPaths = null;
			mTexturePaths = null;
			mScenePaths = null;
			mAudioLoader = null;
			mSoundManager = null;
			mUISoundManager = null;
			mMusicManager = null;
			mAmbientManager = null;
			mTrackManager = null;
			mEffects = null;
			mSceneLoader = null;
			mVersion = null;
			mGameSettings = null;
			mGameBalance = null;
			mGameSession = null;
			mGameSystem = null;
			mMultiplayers = null;
			mProfiles = null;
			mContextTips = null;
			mConfig = null;
			mFlyingTextEmitter = null;
			mBullets = null;

			DContainer.Dispose();
		}
	}
}
