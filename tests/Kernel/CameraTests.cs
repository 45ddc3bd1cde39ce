using System;
using UnityEngine;
using Xunit;
using Engine;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Tests.Support;

namespace Tests.Boot
{
	using Kernel = Quavetro.Game.Kernel;

	// J6: the scene camera of each frame: it follows the hero; the pointer's hover and press reach the scene's elements.
	[Collection("EngineHost")]
	public class CameraTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J6
		[Fact]
		public void CameraFollowsTheHeroAndThePointerReachesAnElement()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
			SceneCamera aSceneCamera = DContainer.Resolve<SceneCamera>();
			Transform aCamera = aSceneCamera.transform;
			float aStart = aCamera.position.x;
			Game.Player.Position = new Vector2(aStart + 10.0f, Game.Player.Position.y);
			Game.Frames(60);
			Assert.InRange(aCamera.position.x, aStart + 0.1f, aStart + 10.0f);

			// a scene's element on the door layer under the pointer
			GameObject aObject = new GameObject("Element");
			aObject.SetActive(false);
			aObject.layer = LayerMask.NameToLayer("door");
			aObject.transform.position = new Vector3(aCamera.position.x + 1.0f, aCamera.position.y, 0.0f);
			aObject.AddComponent<BoxCollider2D>();
			ActiveElement aElement = aObject.AddComponent<ActiveElement>();
			aObject.SetActive(true);
			int aEnters = 0;
			int aPresses = 0;
			aElement.PointerEnterEvent += () => aEnters++;
			aElement.ButtonDownEvent += () => aPresses++;
			Vector3 aScreen = aSceneCamera.Camera.WorldToScreenPoint(aObject.transform.position);
			EngineHost.Feed("mouse " + aScreen.x + " " + aScreen.y);
			Game.Frames(2);
			Assert.Equal(1, aEnters);

			EngineHost.Feed("action Mouse0");
			Game.Frames(2);
			Assert.Equal(1, aPresses);
		}
	}
}
