using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Base;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;

	// J70: the MoveUp key at a door: the hero walks to it, the door opens and leads him to the location behind it.
	[Collection("EngineHost")]
	public class DoorTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void HeroOpensADoorAndGoesThrough()
		{
			Player aHero = Hero.Start();
			// the scene's door up to the land's workshop
			GameObject aObject = new GameObject("Door");
			aObject.SetActive(false);
			aObject.tag = "door";
			aObject.layer = 9;
			aObject.transform.position = new Vector3(2.0f, 0.0f, 0.0f);
			aObject.AddComponent<BoxCollider2D>();
			Door aDoor = aObject.AddComponent<Door>();
			aObject.SetActive(true);
			Location aWorkshop = Lands.GetWorkshop(aHero.HomeLand);
			aDoor.UpLocation = aWorkshop;
			Game.Frames(2);

			EngineHost.Feed("action MoveUp");
			Game.Until(() => Kernel.SceneLoader.NextLocation == aWorkshop || Kernel.SceneLoader.location == aWorkshop, "the way up", 300);
			Assert.True(Mathf.Abs(aHero.Position.x - 2.0f) <= aDoor.ActionRange + 0.01f);
			Assert.Contains("LoadScene " + aWorkshop, Game.Log);
		}
	}
}
