using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Engine;
using Engine.Components;
using Quavetro.Game.Base;
using Quavetro.Game.Develop;
using Quavetro.Game.Utils;

namespace Quavetro.Game
{
	/// <summary>
	///     Ядро игры: первый объект первой сцены.
	///     В Awake строит контейнер сервисов (DContainer), загружает пути, настройки и баланс
	///     и переключает игру на логотип; каждый кадр обновляет менеджеры.
	///     Остальные части игры получают сервисы через статические свойства ядра или DContainer.
	/// </summary>
	public partial class Kernel : SingletonBehaviour<Kernel>
	{
		/// <summary>
		///     Файл путей игры (относительно StreamingAssets)
		/// </summary>
		public const string PathsFile = "GameData/Paths/Paths.xml";

		public const string ItemSpritesName = "ItemSprites";
		public const string EffectSpritesName = "EffectSprites";

		protected override void Awake()
		{
			base.Awake();
			if (!IsSingleton)
			{
				return;
			}

			DontDestroyOnLoad(gameObject);

			Expose();
			LoadSettings();
			StartGame();
		}

		protected override void OnDestroy()
		{
			if (IsSingleton)
			{
				Dispose();
			}
			base.OnDestroy();
		}

		private void OnApplicationQuit()
		{
			if (mProfiles != null)
			{
				mProfiles.SaveToCloud();
			}
			if (mItemSprites != null)
			{
				mItemSprites.Dispose();
			}
			if (mEffectSprites != null)
			{
				mEffectSprites.Dispose();
			}
		}

		/// <summary>
		///     Загрузка настроек, путей ресурсов и баланса
		/// </summary>
		protected void LoadSettings()
		{
			Version.Load(Paths.Get("Version"));

			if (DLog.isDebug)
			{
				Debug.Log(String.Format("Start game: {0} Game version: {1}", DateTime.Now.ToString(CultureInfo.InvariantCulture), Version));
			}

			//Пути для форм
			Engine.UI.FormManager.FormPath = Paths.Get("Forms");
			//Пути для курсоров
			CursorManager.ResourcePath = Paths.Get("Cursors");
			//Путь для префаба каретки
			CarrierManager.CarrrierPrefabPath = Paths.Get("Carrier");
			//Путь для файлов локализации
			Localization.ResourcePath = Paths.Get("Localization");
			//Пути до звуков
			int i = 0;
			while (true)
			{
				string aDirectory = Paths.Get(String.Format("Audio{0}", i));
				if (String.IsNullOrEmpty(aDirectory))
				{
					break;
				}
				mAudioLoader.AddDirectory(aDirectory);
				i++;
			}

			//Настройки игры
			GameSettings.LoadSettings();

			SoundManager.Volume = GameSettings.soundValue;
			UISoundManager.Volume = GameSettings.soundValue;
			MusicManager.Volume = GameSettings.musicValue;
			AmbientManager.Volume = GameSettings.ambientValue;

			//Язык локализации
			string aLanguage = GameSettings.language;
			if (String.IsNullOrEmpty(aLanguage))
			{
				aLanguage = GetSystemLanguage();
			}
			Localization.Language = aLanguage;

			PrefabPaths.Load(Paths.Get("Prefabs"), "Prefab");
			mTexturePaths.Load(Paths.Get("Textures"), "Texture");
			ScenePaths.Load(Paths.Get("Scenes"), "Scene");
			ItemSprites.Load(Paths.Get(ItemSpritesName));
			mEffectSprites.Load(Paths.Get(EffectSpritesName));

			//Инициализация баланса
			GameBalance.Load(null);
		}

		/// <summary>
		///     Связывает игровую сессию с профилями и системой и открывает логотип
		/// </summary>
		protected void StartGame()
		{
			GameSession.Expose();
			GameSession.SetProfiles(Profiles);
			GameSystem.SetGameSession(GameSession);
			DontDestroyOnLoad(GameSystem.SystemObject);
			Multiplayers.CreateObject();

			//Игра, начатая в сцене разработчика (первой сцене), открывает её с панелью разработчика; иначе логотип
			if (SceneManager.GetActiveScene().name == Locations.GetName(Location.DEV))
			{
				new DevelopMananager().Initialize();
			}
			else
			{
				SceneLoader.SwitchToScene(Location.Logo);
			}
		}

		/// <summary>
		///     Кадр игры
		/// </summary>
		protected virtual void Update()
		{
			float aDelta = Time.deltaTime;

			if (mCarrierManager != null) { mCarrierManager.Update(aDelta); }
			if (mFormManager != null) { mFormManager.Update(aDelta); }
			if (mCursorManager != null) { mCursorManager.Update(aDelta); }
			if (mCoroutineManager != null) { mCoroutineManager.Update(aDelta); }
			if (mTrackManager != null) { mTrackManager.Update(aDelta); }
			if (mContextTips != null) { mContextTips.Update(aDelta); }
			if (mMultiplayers != null) { mMultiplayers.Update(aDelta); }
			if (mGameSession != null) { mGameSession.Update(aDelta); }
		}

		/// <summary>
		///     Получение языка системы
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
