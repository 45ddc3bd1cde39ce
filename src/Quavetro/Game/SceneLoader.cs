/*
 * Runs one scene switch at a time as a chain: SwitchToScene marks the loader busy and starts a
 * fade to black, and OnFadeOutEnd moves location into prevLocation, takes NextLocation and loads
 * that scene by name. The loaded scene must call SceneBodyLoaded, which goes straight on to
 * SceneLoaded for non-dungeon locations, while dungeon scenes call SceneLoaded themselves.
 * SceneLoaded starts the fade back in, and only the end of that fade clears the busy flag, so a
 * switch asked for anywhere in the chain is refused. Each stage raises its own event.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Effects;
using Quavetro.Game.Entities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Quavetro.Game
{
	public class SceneLoader
	{
		public delegate void EventHandler(SceneLoader theLoader);
		
		private bool mIsBusy = false;
		
		private EventHandler mFadeOutBegin;
		private EventHandler mFadeOutEnd;
		private EventHandler mFadeInEnd;
		private EventHandler mLoadingBegin;
		private EventHandler mLoadingBodyEnd;
		private EventHandler mLoadingEnd;
		
		public Location prevLocation;
		public Location location;
		public Location NextLocation;
		public bool sceneLoaded;

		public bool IsBusy { get { return mIsBusy; } }
		public Land CurrentLand { get { return Locations.GetLand(location); } }
		
		/// <summary>
		/// Removing before adding keeps each handler stored once, so subscribing the same handler
		/// twice still gives one call per stage.
		/// </summary>
		public event EventHandler FadeOutBegin { add { mFadeOutBegin -= value; mFadeOutBegin += value; } remove { mFadeOutBegin -= value; } }
		public event EventHandler FadeOutEnd { add { mFadeOutEnd -= value; mFadeOutEnd += value; } remove { mFadeOutEnd -= value; } }
		public event EventHandler FadeInEnd { add { mFadeInEnd -= value; mFadeInEnd += value; } remove { mFadeInEnd -= value; } }
		public event EventHandler LoadingBegin { add { mLoadingBegin -= value; mLoadingBegin += value; } remove { mLoadingBegin -= value; } }
		public event EventHandler LoadingBodyEnd { add { mLoadingBodyEnd -= value; mLoadingBodyEnd += value; } remove { mLoadingBodyEnd -= value; } }
		public event EventHandler LoadingEnd { add { mLoadingEnd -= value; mLoadingEnd += value; } remove { mLoadingEnd -= value; } }
		
		/// <summary>
		/// Returns false and leaves every field as it was while a switch is running; on true the
		/// fade-out has already been started.
		/// </summary>
		public bool SwitchToScene(Location next)
		{
			if (IsBusy)
			{
				Debug.Log("Can't switch to the scene '" + next + "'. Loader is Busy!");
				return false;				
			}

			Debug.Log("LoadScene " + next);
			mIsBusy = true;
			NextLocation = next;

			SceneFadeOut();
			return true;
		}

		private void SceneFadeOut()
		{
			CameraFade.StartAlphaFade(Color.black, false, 1, 0.2f, OnFadeOutEnd);

			if (mFadeOutBegin != null)
			{
				mFadeOutBegin(this);
			}

		}
		private void OnFadeOutEnd()
		{
			if (mFadeOutEnd != null)
			{
				mFadeOutEnd(this);
			}

			prevLocation = location;
			location = NextLocation;
			// Cleared once taken, so NextLocation holds a target only between SwitchToScene and
			// the end of the fade-out.
			NextLocation = Location.Unknown;

			string aSceneName = Locations.GetSceneName(location);
			
			// Reset before LoadingBegin fires, so handlers see the new location with sceneLoaded
			// false until SceneLoaded runs.
			sceneLoaded = false;
			
			if (mLoadingBegin != null)
			{
				mLoadingBegin(this);
			}

			SceneManager.LoadScene(aSceneName);
		}
		
		//*	Метод будет вызван, когда сцена успешно загрузиться и можно будет заполнить ее игровыми элементами
		public void SceneBodyLoaded()
		{
			if (mLoadingBodyEnd != null)
			{
				mLoadingBodyEnd(this);
			}
			
			if (!Locations.IsDungeon(location))
			{
				SceneLoaded();
			}
		}
		
		public void SceneLoaded()
		{
			sceneLoaded = true;

			CameraFade.StartAlphaFade(Color.black, true, 1, 0.3f, OnFadeInEnd);

			if (mLoadingEnd != null)
			{
				mLoadingEnd(this);
			}
		}
		
		private void OnFadeInEnd()
		{
			mIsBusy = false;

			if (mFadeInEnd != null)
			{
				mFadeInEnd(this);
			}
		}
	}
}
