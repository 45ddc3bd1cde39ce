using System;
using UnityEngine;
using Xunit;
using Engine.Audio;
using Quavetro.Game.Audio;
using Quavetro.Game.Base;
using Tests.Support;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Audio: the scene's music and ambient tracks, sounds of scene objects from pooled players (clips are blank: nothing is heard)
	[Collection("EngineHost")]
	public class AudioTests : IDisposable
	{
		public AudioTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// The player of the manager's container (Music, Ambient, Sounds) that took the clip last
		private static AudioPlayer Player(string theManager, string theClip)
		{
			return Array.Find(UnityEngine.Object.FindObjectsOfType<AudioPlayer>(), thePlayer => thePlayer.transform.parent.name == theManager && thePlayer.AudioClip != null && thePlayer.AudioClip.name == theClip);
		}

		// J147: the loading scene starts its balance tracks: the land's theme and its wind; another land, its own theme
		[Fact]
		public void MusicFollowsTheScene()
		{
			Assert.NotNull(Player("Music", "ThemeSiberia"));
			Assert.NotNull(Player("Ambient", "Wind"));

			Kernel.SceneLoader.SwitchToScene(Location.Stone);
			Game.LoadScene(Locations.GetSceneName(Location.Stone), true);

			Assert.NotNull(Player("Music", "ThemeStone"));
		}

		// J148, J146: a scene object loops its sound at its place until it is destroyed; the player goes back to the pool and serves the next sound
		[Fact]
		public void SceneObjectLoopsItsSoundUntilDestroyed()
		{
			GameObject aObject = new GameObject("Waterfall");
			aObject.SetActive(false);
			aObject.transform.position = new Vector3(7.0f, 0.0f, 0.0f);
			SceneObjectSound aSound = aObject.AddComponent<SceneObjectSound>();
			aSound.soundName = "waterfall";
			aObject.SetActive(true);
			Game.Frames(120);

			AudioPlayer aPlayer = Player("Sounds", "waterfall");
			Assert.True(aPlayer.IsActive);

			UnityEngine.Object.Destroy(aObject);
			Game.Frames(30);
			Assert.False(aPlayer.IsActive);
			Assert.Same(aPlayer, Kernel.SoundManager.Play("door_open"));
		}
	}
}
