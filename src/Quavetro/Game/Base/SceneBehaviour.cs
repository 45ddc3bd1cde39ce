/*
 * Provides the shared lifecycle for scene MonoBehaviours. Its constructor pulls the scene loader,
 * scene camera and game session from DContainer, and any of them may stay null. Awake sets up wind
 * state in the session only when a subclass's HasWind returns true. StartWind and StopWind share
 * one looping wind sound player, which OnDestroy also stops before clearing the camera's Y offset.
 * DoorOpen and OnUpdateBuildings are hooks for scenes such as Workshop to override.
 */
using Quavetro.Game;
using Quavetro.Game.Base;
using Quavetro.Game.Effects;
using Quavetro.Game.Entities;
using Quavetro.Game.Session;
using Engine;
using Engine.Audio;
using UnityEngine;

namespace Quavetro.Game.Base
{
	public class SceneBehaviour : MonoBehaviour
	{
		private AudioPlayer mWindSoundPlayer;

		protected readonly SceneCamera mSceneCamera;
		protected readonly IGameSession mGameSession;
		protected readonly SceneLoader mSceneLoader;

		/// <summary>
		/// TryResolve leaves a field null when nothing is registered, so every member below checks
		/// these fields for null before use.
		/// </summary>
		public SceneBehaviour()
		{
			DContainer.TryResolve(out mSceneLoader);
			DContainer.TryResolve(out mSceneCamera);
            DContainer.TryResolve(out mGameSession);
		}
		protected virtual void Awake()
		{
			// HasWind returns false here, so the wind setup runs only in subclasses that override
			// it.
			if (HasWind())
			{
			    if (mGameSession != null)
			    {
			        Location aLocation = Kernel.SceneLoader.location;
			        // The first visit to a location initializes its wind; later visits only
			        // refresh the active scene.
			        if (!mGameSession.Scenes.IsSceneInitialized(aLocation))
			        {
			            mGameSession.Scenes.InitWind(aLocation);			            
			        }
			        else
			        {
			            mGameSession.Scenes.UpdateActiveScene();
			        }
			    }
			}
		}

		protected virtual void OnEnable()
		{

		}
		protected virtual void Start()
		{

		}
		protected virtual void OnDisable()
		{

		}
		
		/// <summary>
		/// Stops any wind loop so the sound does not outlive the scene, and resets the camera's Y
		/// offset that a scene may have shifted.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if (mWindSoundPlayer != null)
			{
				mWindSoundPlayer.Stop();
				mWindSoundPlayer = null;
			}
			
			if (mSceneCamera != null)
			{
				mSceneCamera.SetOffsetY (0);
			}
		}
		
		public virtual bool HasWind ()
		{
			return false;
		}
		/// <summary>
		/// The previous player is stopped first, so repeated calls never leave two overlapping wind
		/// loops.
		/// </summary>
		public virtual void StartWind ()
		{
			if (mWindSoundPlayer != null)
			{
				mWindSoundPlayer.Stop();
				mWindSoundPlayer = null;
			}
			mWindSoundPlayer = Kernel.SoundManager.Play("cold_wind", true, 1.0f, null, true);
		}
		public virtual void StopWind ()
		{
			if (mWindSoundPlayer != null)
			{
				mWindSoundPlayer.Stop();
				mWindSoundPlayer = null;
			}
		}
		public virtual void DoorOpen(GameDoorID door_id, bool open)
		{

		}
		public virtual void OnUpdateBuildings ()
		{
			
		}

		/// <summary>
		/// Switches to the ground location of the current one, and does nothing when no loader was
		/// resolved.
		/// </summary>
		public void TeleporToLand()
		{
			if (mSceneLoader != null)
			{
				mSceneLoader.SwitchToScene(Locations.GetGround(Kernel.SceneLoader.location));
			}
		}
	}
}
