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

	// Audio: sounds of scene objects from pooled players (clips are blank: nothing is heard); the scenes' music: tests/Kernel/TravelTests.cs
	[Collection("EngineHost")]
	public class AudioTests : IDisposable
	{
		public AudioTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Assert.DoesNotContain("[Exception]", Game.Log);
			Game.Shutdown();
		}

		// The player of the manager's container (Music, Ambient, Sounds) that took the clip last
		private static AudioPlayer Player(string theManager, string theClip)
		{
			return Array.Find(UnityEngine.Object.FindObjectsOfType<AudioPlayer>(), thePlayer => thePlayer.transform.parent.name == theManager && thePlayer.AudioClip != null && thePlayer.AudioClip.name == theClip);
		}

		// J148, J146: a scene object (placed as the scene holds it) loops its sound from a pooled player until the scene is left
		[Fact]
		public void SceneObjectLoopsItsSoundUntilTheSceneIsLeft()
		{
			Game.Feed("place SceneObjectSound 7 0 Waterfall", "set SceneObjectSound.soundName = waterfall", "wait 120");
			AudioPlayer aPlayer = Player("Sounds", "waterfall");
			Assert.True(aPlayer.IsActive);

			Game.Feed("action Teleport", "wait 5", "click YesNoDialog/Yes");
			Game.LoadScene("MainMap");
			Assert.False(aPlayer.IsActive);
		}
	}
}
