/*
 * Singleton behaviour that asks the scene camera, resolved from the container, to run its hover
 * and click listening every frame.
 */
using UnityEngine;

using Engine;
using Engine.Components;

using Quavetro.Game.Entities;

namespace Quavetro.Game.Utils
{
	public class Main : SingletonBehaviour<Main>
	{
		private SceneCamera mSceneCamera;
		
		protected override void Awake()
		{
		    base.Awake();
		    // Only the instance that holds the singleton resolves and later releases the camera,
		    // so a duplicate does nothing in Update.
		    if (IsSingleton)
		    {
				mSceneCamera = DContainer.Resolve<SceneCamera>();
		    }
		}

		protected override void OnDestroy()
		{
			if (IsSingleton)
			{
				mSceneCamera = null;
			}
			base.OnDestroy();
		}

		private void Update()
		{
			// When the first call returns false, it is made once more in the same frame.
			if (mSceneCamera != null && !mSceneCamera.ListenerHoverClickable())
			{
				mSceneCamera.ListenerHoverClickable();
			}
			
		}
	}
}
