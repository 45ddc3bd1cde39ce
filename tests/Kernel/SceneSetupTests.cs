using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Engine.Audio;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Scenes;
using Tests.Support;

namespace Tests.Boot
{
	using Kernel = Quavetro.Game.Kernel;

	// J7, J8: a land's ground scene as its designers made it: its doors, its wind.
	[Collection("EngineHost")]
	public class SceneSetupTests : IDisposable
	{
		public SceneSetupTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// The hero goes to the ground of theLand; the scene's object: its settings, the top land scene with its doors and snow
		private static TopLandScene EnterGround(Land theLand)
		{
			Location aLocation = Lands.GetGround(theLand);
			Kernel.SceneLoader.SwitchToScene(aLocation);
			Game.Until(() => SceneManager.GetActiveScene().name == Locations.GetSceneName(aLocation), "scene " + aLocation);
			GameObject aObject = new GameObject("Scene");
			aObject.SetActive(false);
			aObject.AddComponent<SceneSettings>().showGamePerson = true;
			TopLandScene aScene = aObject.AddComponent<TopLandScene>();
			aScene.shtolnjaDour = Part<Door>(aObject, "Shtolnja");
			aScene.castleDour = Part<Door>(aObject, "Castle");
			aScene.rightDungeon = Part<Door>(aObject, "RightDungeon");
			aScene.leftDungeon = Part<Door>(aObject, "LeftDungeon");
			aScene.witchcave = Part<Door>(aObject, "Witchcave");
			aScene.grave = Part<Door>(aObject, "Grave");
			aScene.oldPortal = Part<Door>(aObject, "OldPortal");
			aScene.caveClosed = Part<Transform>(aObject, "CaveClosed");
			aScene.graveClosed = Part<Transform>(aObject, "GraveClosed");
			aScene.portalClosed = Part<Transform>(aObject, "PortalClosed");
			aScene.caveClosed.gameObject.SetActive(false);
			aScene.graveClosed.gameObject.SetActive(false);
			aScene.portalClosed.gameObject.SetActive(false);
			aScene.snow = new ParticleSystem[] { Part<ParticleSystem>(aObject, "Snow") };
			aScene.strongSnow = new ParticleSystem[] { Part<ParticleSystem>(aObject, "StrongSnow") };
			aObject.SetActive(true);
			Game.Until(() => !Kernel.SceneLoader.IsBusy, "scene " + aLocation + " faded in");
			Game.Frames(10);
			return aScene;
		}

		private static T Part<T>(GameObject theParent, string theName) where T : Component
		{
			GameObject aObject = new GameObject(theName);
			aObject.transform.SetParent(theParent.transform);
			T aPart = aObject.GetComponent<T>();
			return aPart != null ? aPart : aObject.AddComponent<T>();
		}

		// J7: on his own land the hero's doors lead to the grave and the witch cave; on a stranger's they are closed up
		[Fact]
		public void OwnerOnlyDoorsOfATopLand()
		{
			Land aHome = Game.Player.HomeLand;
			TopLandScene aScene = EnterGround(aHome);
			Assert.Equal(Lands.GetGrave(aHome), aScene.grave.UpLocation);
			Assert.True(aScene.witchcave.gameObject.activeSelf);
			Assert.Equal(Lands.GetWorkshop(aHome), aScene.castleDour.UpLocation);

			Land aOther = aHome == Land.Forest ? Land.Stone : Land.Forest;
			aScene = EnterGround(aOther);
			Assert.False(aScene.grave.gameObject.activeSelf);
			Assert.False(aScene.witchcave.gameObject.activeSelf);
			Assert.True(aScene.graveClosed.gameObject.activeSelf);
			Assert.True(aScene.caveClosed.gameObject.activeSelf);
			Assert.Equal(Location.Unknown, aScene.grave.UpLocation);
		}

		// J8: the wind comes after its pause with its sound and strong snow, and calms after its time
		[Fact]
		public void WindBlowsAndCalmsOnATopLand()
		{
			// short pauses and gusts in the balance
			Kernel.GameBalance.Different.WindPauseMin = 3;
			Kernel.GameBalance.Different.WindPauseMax = 3;
			Kernel.GameBalance.Different.WindActiveMin = 1;
			Kernel.GameBalance.Different.WindActiveMax = 1;
			TopLandScene aScene = EnterGround(Game.Player.HomeLand);
			Assert.True(aScene.snow[0].isPlaying);
			Assert.False(aScene.strongSnow[0].isPlaying);

			Game.Until(() => aScene.strongSnow[0].isPlaying, "the wind", 240);
			Assert.False(aScene.snow[0].isPlaying);
			Assert.True(Kernel.GameSystem.SceneSettings.isStrongWind);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioPlayer>(), thePlayer => thePlayer.IsActive && thePlayer.AudioClip != null && thePlayer.AudioClip.name == "cold_wind");

			Game.Until(() => aScene.snow[0].isPlaying, "the calm", 180);
			Assert.False(Kernel.GameSystem.SceneSettings.isStrongWind);
		}
	}
}
