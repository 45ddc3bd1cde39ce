using Autofac;
using UnityEngine;
using Engine;
using Engine.Audio;
using Engine.Common;
using Engine.Graphics;
using Engine.Input;
using Engine.Localization;
using Quavetro.Game.Actors;
using Quavetro.Game.Audio;
using Quavetro.Game.Buildings;
using Quavetro.Game.Chat;
using Quavetro.Game.Chests;
using Quavetro.Game.Configs;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Effects;
using Quavetro.Game.Entities;
using Quavetro.Game.Fauna;
using Quavetro.Game.Flora;
using Quavetro.Game.FlyingTexts;
using Quavetro.Game.GameKit;
using Quavetro.Game.Input;
using Quavetro.Game.Inventories;
using Quavetro.Game.Journals;
using Quavetro.Game.Lands;
using Quavetro.Game.Loots;
using Quavetro.Game.MailBoxes;
using Quavetro.Game.Packs;
using Quavetro.Game.Profiles;
using Quavetro.Game.Session;
using Quavetro.Game.Statistics;
using Quavetro.Game.Storages;
using Quavetro.Game.Stories;
using Quavetro.Game.Teams;
using Quavetro.Game.Traps;
using Quavetro.Game.Utils;

namespace Quavetro.Game
{
	public partial class Kernel
	{
		/// <summary>
		///     Построение контейнера сервисов игры
		/// </summary>
		protected void Expose()
		{
			if (DContainer.Container != null)
			{
				DContainer.Dispose();
			}

			ContainerBuilder aBuilder = new ContainerBuilder();

			//Пути
			aBuilder.RegisterType<PathContainer>().SingleInstance();
			//Пути до префабов, текстур и сцен
			aBuilder.RegisterType<ResourceReader>().SingleInstance().Named<ResourceReader>("Prefabs");
			aBuilder.RegisterType<ResourceReader>().SingleInstance().Named<ResourceReader>("Textures");
			aBuilder.RegisterType<ResourceReader>().SingleInstance().Named<ResourceReader>("Scenes");
			//Версия билда
			aBuilder.RegisterType<BuildVersion>().SingleInstance();
			//Настройки
			aBuilder.RegisterType<GameSettings>().SingleInstance();
			//Баланс
			aBuilder.RegisterType<GameBalance>().SingleInstance();
			//Конфиг
			aBuilder.Register(c => LoadConfig(c.Resolve<PathContainer>().Get("Config"))).SingleInstance();
			//Статистика действий
			aBuilder.RegisterType<RawActionStatistic>().SingleInstance();

			//Менеджер локализации
			aBuilder.RegisterType<Engine.Localization.Manager>().SingleInstance().As<ILocalization>();
			//Менеджер строковых ключей
			aBuilder.RegisterType<TagHandler>().SingleInstance();

			//Менеджер ввода
			aBuilder.RegisterType<InputManager>().SingleInstance().As<IInputModule>().AsSelf();
			//Менеджер курсора
			aBuilder.RegisterType<Engine.Cursor.Manager>().SingleInstance();
			//Менеджер каретки
			aBuilder.RegisterType<Engine.Carrier.Manager>().SingleInstance();

			//Камера UI
			aBuilder.Register(c => Engine.UI.FormManager.CreateCamera(c.Resolve<PathContainer>().Get("UICamera")))
				.SingleInstance().Named<Camera>("UICamera").AsSelf();
			//'EventSystem' сцены
			aBuilder.Register(c => Engine.UI.FormManager.CreateEventSystem(c.ResolveNamed<Camera>("UICamera"), c.Resolve<PathContainer>().Get("EventSystem")))
				.SingleInstance();
			//Менеджер форм
			aBuilder.RegisterType<Engine.UI.FormManager>().SingleInstance();
			//Контекстные подсказки
			aBuilder.RegisterType<ContextTip.Manager>().SingleInstance();

			//Менеджер корутин
			aBuilder.RegisterType<CoroutineManager>().SingleInstance();

			//Менеджер аудиоконтента
			aBuilder.RegisterType<AudioClipLoader>().SingleInstance().As<IAudioClipLoader>().AsSelf();
			//Менеджеры звуков
			aBuilder.RegisterType<SoundManager>().SingleInstance();
			aBuilder.RegisterType<UISoundManager>().SingleInstance();
			//Менеджер музыки
			aBuilder.RegisterType<MusicManager>().SingleInstance();
			//Менеджер амбиентных звуков
			aBuilder.RegisterType<AmbientManager>().SingleInstance();
			//Менеджер треков
			aBuilder.RegisterType<TrackManager>().SingleInstance();

			//Менеджер эффектов
			aBuilder.RegisterType<EffectManager>().SingleInstance();
			//Хранилища спрайтов
			aBuilder.RegisterType<SpriteContainer>().SingleInstance().Named<SpriteContainer>(ItemSpritesName);
			aBuilder.RegisterType<SpriteContainer>().SingleInstance().Named<SpriteContainer>(EffectSpritesName);
			//Кеш префабов
			aBuilder.RegisterType<PrefabCache>().SingleInstance();
			//Менеджер снарядов
			aBuilder.Register(c => CreateObject<BulletManager>(c.Resolve<PathContainer>().Get("Bullets"), "Bullets")).SingleInstance();
			//"Летающие тексты"
			aBuilder.Register(c => CreateObject<FlyingTextEmitter>(c.Resolve<PathContainer>().Get("FlyingTexts"), "FlyingTexts")).SingleInstance();

			//Загрузчик сцен
			aBuilder.RegisterType<SceneLoader>().SingleInstance();
			//Менеджер сцен
			aBuilder.RegisterType<ScenesManager>().SingleInstance();
			//Камера сцены
			aBuilder.Register(c => CreateObject<SceneCamera>(c.Resolve<PathContainer>().Get("SceneCamera"), "SceneCamera")).SingleInstance();
			aBuilder.Register(c => c.Resolve<SceneCamera>().GetComponent<Camera>()).Named<Camera>("SceneCamera").SingleInstance();
			//Игровая система
			aBuilder.RegisterType<GameSystem>().SingleInstance();

			//Менеджер профилей
			aBuilder.RegisterType<ProfileManager>().SingleInstance();
			//Создание новой игры
			aBuilder.RegisterType<SessionCreator>().SingleInstance();
			//Консоль
			aBuilder.RegisterType<ConsoleManager>().SingleInstance();
			//Мультиплеер
			aBuilder.RegisterType<MultiplayerManager>().SingleInstance();

			//Игровая сессия
			aBuilder.RegisterType<Quavetro.Game.Session.GameSession>().SingleInstance().As<IGameSession>();
			//Менеджеры сессии
			aBuilder.RegisterType<ActorManager>().SingleInstance().As<IActorManager>();
			aBuilder.RegisterType<TeamManager>().SingleInstance();
			aBuilder.RegisterType<PackManager>().SingleInstance();
			aBuilder.RegisterType<StorageManager>().SingleInstance();
			aBuilder.RegisterType<InventoryManager>().SingleInstance();
			aBuilder.RegisterType<ChestManager>().SingleInstance();
			aBuilder.RegisterType<DungeonManager>().SingleInstance();
			aBuilder.RegisterType<BuildingsManager>().SingleInstance();
			aBuilder.RegisterType<JournalManager>().SingleInstance();
			aBuilder.RegisterType<StoryManager>().SingleInstance();
			aBuilder.RegisterType<MailBoxManager>().SingleInstance();
			aBuilder.RegisterType<LootManager>().SingleInstance();
			aBuilder.RegisterType<FloraManager>().SingleInstance();
			aBuilder.RegisterType<LandManager>().SingleInstance();
			aBuilder.RegisterType<TrapManager>().SingleInstance();
			aBuilder.RegisterType<FaunaManager>().SingleInstance().As<IFaunaManager>();
			aBuilder.RegisterType<StatisticManager>().SingleInstance();
			aBuilder.RegisterType<ChatManager>().SingleInstance();
			aBuilder.RegisterType<GameLogic>().SingleInstance();
			aBuilder.RegisterType<InputDetector>().SingleInstance();
			aBuilder.RegisterType<DayCycleManager>().SingleInstance();

			DContainer.Expose(aBuilder.Build());

			DContainer.Resolve<PathContainer>().Load(PathsFile);
			Initialize();
		}

		/// <summary>
		///     Конфиг из ресурсов; без ресурса - конфиг со значениями по умолчанию
		/// </summary>
		private static Config LoadConfig(string thePath)
		{
			Config aConfig = Resources.Load<Config>(thePath);
			if (aConfig == null)
			{
				aConfig = ScriptableObject.CreateInstance<Config>();
				aConfig.GameLog = ScriptableObject.CreateInstance<GameLogConfig>();
				aConfig.Localization = ScriptableObject.CreateInstance<LocalizationConfig>();
			}
			return aConfig;
		}

		/// <summary>
		///     Объект-сервис из префаба: экземпляр живёт всю игру; если на префабе нет компонента, он добавляется
		/// </summary>
		private static T CreateObject<T>(string thePrefabPath, string theName) where T : Component
		{
			GameObject aPrefab = Resources.Load<GameObject>(thePrefabPath);
			GameObject aObject = aPrefab != null ? Instantiate(aPrefab) : new GameObject();
			aObject.name = theName;
			DontDestroyOnLoad(aObject);

			T aComponent = aObject.GetComponent<T>();
			if (aComponent == null)
			{
				aComponent = aObject.AddComponent<T>();
			}
			return aComponent;
		}
	}
}
