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
			Game.Feed("action MoveRight 4", "wait 300");
			Assert.InRange(aCamera.position.x, aStart + 0.1f, aStart + 10.0f);

			// a scene's element on the door layer, with its collider, under the pointer
			Vector3 aPosition = new Vector3(aCamera.position.x + 1.0f, aCamera.position.y, 0.0f);
			Game.Feed("place ActiveElement " + aPosition.x + " " + aPosition.y + " Element", "set GameObject.layer = " + LayerMask.NameToLayer("door"), "set BoxCollider2D");
			ActiveElement aElement = GameObject.Find("Element").GetComponent<ActiveElement>();
			int aEnters = 0;
			int aPresses = 0;
			aElement.PointerEnterEvent += () => aEnters++;
			aElement.ButtonDownEvent += () => aPresses++;
			Vector3 aScreen = aSceneCamera.Camera.WorldToScreenPoint(aPosition);
			Game.Feed("mouse " + aScreen.x + " " + aScreen.y, "wait 2");
			Assert.Equal(1, aEnters);

			Game.Feed("action Mouse0", "wait 2");
			Assert.Equal(1, aPresses);
		}
	}
}
