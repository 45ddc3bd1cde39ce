/*
 * Coordinates scene loading, forms and the game session. The constructor hooks the scene loader's
 * fade and loading events and the form manager's activate and deactivate events. SetGameSession
 * creates the [GameSystem] object, whose children come and go as the session starts and stops.
 * During a load: fade-out cancels the carrier manager and then unloads unused sounds. Loading then
 * hides forms and starts the scene's tracks, and the body stage loads profiles and updates the
 * camera. The final stage resets input categories, clears audio clips and activates the forms for
 * the new location. IsSystemPause drives Time.timeScale.
 */
using System;

using UnityEngine;

using Engine.Components;
using Engine.Audio;
using Engine.UI;
using Engine.UI.Forms;
using Engine.Attributes;
using Engine.Carrier;

using Quavetro.Game.Entities;
using Quavetro.Game.Components;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Session;
using Quavetro.Game.Scenes;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;

using GameSettings = Quavetro.Game.Utils.GameSettings;
using LoadingTextureScreen = Quavetro.Game.Gui.LoadingTextureScreen;

namespace Quavetro.Game.Utils
{
	public class GameSystem
	{
		public GameObject SystemObject;
		private GameObject mGameSessionObject;
		private bool	   isSystemPause = false;
		public bool		   mProfilesLoaded = false;
		public SceneSettings SceneSettings;
		
		private IGameSession mGameSession = null;
		
		private readonly SceneLoader mSceneLoader = null;
		private readonly SceneCamera mSceneCamera = null;
		private readonly Manager mCarrierManager = null;
		private readonly FormManager mFormManager = null;
		private readonly AudioClipLoader mAudioClipLoader = null;
		
		public bool IsSystemPause
		{
			get { return isSystemPause; }
			// True sets Time.timeScale to 0 and false to 1, so any other time scale set elsewhere
			// is overwritten.
			set {
				isSystemPause = value;
				if (isSystemPause)
				{
					Time.timeScale = 0f;
				}
				else
				{
					Time.timeScale = 1f;
				}
			}
		}
		
		/// <summary>
		/// Handlers are attached only for a non-null loader or form manager. The handlers then use
		/// mCarrierManager and mAudioClipLoader directly, so those are expected to be set.
		/// </summary>
		public GameSystem(SceneLoader theSceneLoader, SceneCamera theSceneCamera, FormManager theFormManager, Manager theCarrierManager, AudioClipLoader theAudioClipLoader)
		{
			mSceneLoader = theSceneLoader;
			mSceneCamera = theSceneCamera;
			mFormManager = theFormManager;
			mCarrierManager = theCarrierManager;
			mAudioClipLoader = theAudioClipLoader;

			if (mSceneLoader != null)
			{
				mSceneLoader.FadeOutBegin += OnFadeOutBegin;
				mSceneLoader.FadeOutEnd += OnFadeOutEnd;
				mSceneLoader.LoadingBegin += OnLoadingBegin;
				mSceneLoader.LoadingBodyEnd += OnLoadingBodyEnd;
				mSceneLoader.LoadingEnd += OnLoadingEnd;
			}
			if (mFormManager != null)
			{
				mFormManager.ActivateEvent += OnActivateForm;
				mFormManager.DeactivateEvent += OnDeactivateForm;
			}
		}
		
		// set session...
		public void SetGameSession(IGameSession theGameSession)
		{
			mGameSession = theGameSession;

			// Every call creates a new [GameSystem] object, and the session object is later
			// parented under it.
			SystemObject = new GameObject("[GameSystem]"); //create new object
			SystemObject.AddComponent<Main>();

			if (mGameSession != null)
			{
					mGameSession.StartEvent += OnGameSessionStart;
					mGameSession.StopEvent += OnGameSessionStop;
			}
		}

		#region add handlers

		private void OnFadeOutBegin(SceneLoader theLoader)
		{
			mCarrierManager.Cancel();
		}
		
		private void OnFadeOutEnd(SceneLoader theLoader)
		{
			Kernel.SoundManager.UnloadUnused();
		}
		
		private void OnLoadingBegin(SceneLoader theLoader)
		{
			if (mFormManager != null)
			{
				mFormManager.DeactivateAll();
			}
			// The dungeon check reads Kernel.SceneLoader's location, while the track scene name
			// comes from the loader passed in.
			if (Locations.IsDungeon(Kernel.SceneLoader.location))
			{
				LoadingTextureScreen.Show();
			}
			
			string sceneName = Locations.GetSceneName(theLoader.location);
			if (Kernel.TrackManager != null)
			{
				Kernel.TrackManager.StartSceneTracks(sceneName);
			}
		}
		
		private void OnLoadingBodyEnd(SceneLoader theLoader)
		{
			// mProfilesLoaded is public and never reset here, so the stats request and cloud
			// profile load run on the first main-menu load only.
			if (theLoader.location == Location.MainMenu && !mProfilesLoaded)
			{
				mProfilesLoaded = true; // Заглушка на два вызова функции при загрузке главного меню
				if (SteamManager.Initialized)
				{
					Steamworks.SteamUserStats.RequestCurrentStats();
				}
				Kernel.Profiles.LoadFromCloud();
			}
			if (mSceneCamera != null)
			{
				mSceneCamera.UpdateActiveArea();
				ImageEffect sceneCameraEffect = mSceneCamera.GetComponent<ImageEffect>();
				if (sceneCameraEffect != null)
				{
					sceneCameraEffect.enabled = Locations.IsDungeon(theLoader.location); // Enabled only on dungeons
				}
			}
		}
		
		private void OnLoadingEnd(SceneLoader theLoader)
		{
			LoadingTextureScreen.Hide();
			// Drops disable counts left from the previous scene, so they cannot block
			// EnableCategory in the new one.
			Kernel.InputModule.ResetCategories();
			mAudioClipLoader.Clear();

			FormManager aFormManager = mFormManager;
			if (aFormManager != null)
			{
				// The pool is cleared for every location, and MainMenu clears it once more before
				// activating its form.
				aFormManager.ClearPool();
				switch (theLoader.location)
				{
				case Location.Logo:
					aFormManager.Activate("Logo");
					break;
				case Location.MainMenu:
					aFormManager.ClearPool();
					aFormManager.Activate("MainMenuNew");
					break;
				case Location.MainMap:
					aFormManager.Activate("MainMap");
					break;
				case Location.Asgard:
					aFormManager.Activate("Asgard");
					break;
				default:
					// Other locations show forms only while the session runs. An uncached Hero
					// form is activated and at once deactivated, leaving it hidden. Game is then
					// activated, with Shop on top for Location.Shop.
					if (mGameSession != null && mGameSession.Run)
					{
						if (!aFormManager.IsFormInCache("Hero"))
						{
							Form heroForm = aFormManager.Activate("Hero");
							if (heroForm != null)
							{
								aFormManager.Deactivate(heroForm.gameObject);
							}
						}
						aFormManager.Activate("Game");
						if (theLoader.location == Location.Shop)
						{
							aFormManager.Activate("Shop");
						}
					}
					break;
				}
			}
		}
		
		private void OnActivateForm(FormManager theManager, Form theForm)
		{
			// Opening a Dialog or Basic form cancels the carrier manager; other form types leave
			// it running.
			switch (theForm.Type)
			{
			case FormType.Dialog:
			case FormType.Basic:
				mCarrierManager.Cancel();
				break;
			}
		}
		
		private void OnDeactivateForm(FormManager theManager, Form theForm)
		{
			switch (theForm.Type)
			{
			case FormType.Dialog:
			case FormType.Basic:
				mCarrierManager.Cancel();
				break;
			}
		}
		
		private void OnGameSessionStart(IGameSession theSession)
		{
			// Parents the new instance under SystemObject, so SetGameSession must have created
			// that object first.
			mGameSessionObject = Utility.CreateInstance("GameSession", SystemObject);
			mGameSessionObject.name = "GameSession";
		}

		private void OnGameSessionStop(IGameSession theSession)
		{
			if (mGameSessionObject != null)
			{
				UnityEngine.Object.Destroy(mGameSessionObject);
			}
		}

		public void EscapePause()
		{
			// Acts on Kernel.GameSystem rather than this instance. It resumes music, ambient and
			// sound before clearing the pause, and does nothing when not paused.
			if (Kernel.GameSystem.IsSystemPause)
			{
				if (Kernel.MusicManager != null)
				{
					Kernel.MusicManager.Continue();
				}
				if (Kernel.AmbientManager != null)
				{
					Kernel.AmbientManager.Continue();
				}
				if (Kernel.SoundManager != null)
				{
					Kernel.SoundManager.Continue();
				}
				Kernel.GameSystem.IsSystemPause = false;
			}
		}
		
		#endregion

		#region create cameras
		/// <summary>
		/// Returns null when the prefab is missing or lacks a SceneCamera component.
		/// DontDestroyOnLoad keeps the camera alive across scene loads.
		/// </summary>
		public static SceneCamera CreateCamera(string thePrefabPath)
		{
			GameObject prefab = Resources.Load<GameObject>(thePrefabPath);
			
			if (prefab == null)
			{
				Debug.Log("Invalid GameCamera Prefab");
				return null;
			}
			
			GameObject obj = UnityEngine.Object.Instantiate<GameObject>(prefab);
			
			if (obj == null)
			{
				Debug.Log("Can't instantiate GameCamera Prefab");
				return null;
			}
			
			obj.name = "SceneCamera";
			UnityEngine.Object.DontDestroyOnLoad(obj);
			
			return obj.GetComponent<SceneCamera>();
		}
		#endregion
		
		// [Gui - System]
		public const string stringSpearator = "<nd>";
	}
}
