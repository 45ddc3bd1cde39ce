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
		// The top land's scene object as the scene holds it: its settings, its doors, the closed marks hidden, the snow
		public static readonly string[] TopLand =
		{
			"place SceneSettings 0 0 Scene", "set SceneSettings.showGamePerson = true", "set TopLandScene",
			"set caveClosed: GameObject.active = false", "set graveClosed: GameObject.active = false", "set portalClosed: GameObject.active = false",
			"set Snow: ParticleSystem", "set StrongSnow: ParticleSystem", "set TopLandScene.snow = Snow", "set TopLandScene.strongSnow = StrongSnow",
		};

		public SceneSetupTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior, null, TopLand);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// J7: on his own land the hero's doors lead to the grave, the witch cave and his workshop; the closed marks stay hidden
		[Fact]
		public void OwnerDoorsOfHisTopLand()
		{
			Game.Frames(10);
			TopLandScene aScene = UnityEngine.Object.FindObjectOfType<TopLandScene>();
			Land aHome = Game.Player.HomeLand;
			Assert.Equal(Lands.GetGrave(aHome), aScene.grave.UpLocation);
			Assert.Equal(Lands.GetWorkshop(aHome), aScene.castleDour.UpLocation);
			Assert.True(aScene.witchcave.gameObject.activeSelf);
			Assert.False(aScene.caveClosed.gameObject.activeSelf);
			Assert.False(aScene.graveClosed.gameObject.activeSelf);
		}

		// J8: the wind comes after the balance's pause with its sound and strong snow, and calms after its time
		[Fact]
		public void WindBlowsAndCalmsOnATopLand()
		{
			TopLandScene aScene = UnityEngine.Object.FindObjectOfType<TopLandScene>();
			Assert.True(aScene.snow[0].isPlaying);
			Assert.False(aScene.strongSnow[0].isPlaying);

			Game.Until(() => aScene.strongSnow[0].isPlaying, "the wind", 60 * Kernel.GameBalance.Different.WindPauseMax + 60);
			Assert.False(aScene.snow[0].isPlaying);
			Assert.True(Kernel.GameSystem.SceneSettings.isStrongWind);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioPlayer>(), thePlayer => thePlayer.IsActive && thePlayer.AudioClip != null && thePlayer.AudioClip.name == "cold_wind");

			Game.Until(() => aScene.snow[0].isPlaying, "the calm", 60 * Kernel.GameBalance.Different.WindActiveMax + 60);
			Assert.False(Kernel.GameSystem.SceneSettings.isStrongWind);
		}
	}
}
