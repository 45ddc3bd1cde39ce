using System;
using Xunit;
using Engine.Audio;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	// J60, J61, J64, J70, J78: the MoveUp key at the scene's door takes the hero through it up to the workshop; there the move
	// actions reach the controller's loop: he walks right with his steps heard, then left.
	[Collection("EngineHost")]
	public class MoveTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void HeroGoesThroughADoorAndWalksBothWays()
		{
			Player aHero = Hero.Start();
			Game.Feed("place Door 2 0 WorkshopDoor", "set GameObject.tag = door", "set GameObject.layer = 9", "set BoxCollider2D", "set Door.UpLocation = WorkshopSiberia", "wait 2", "action MoveUp");
			Game.LoadScene(Locations.GetSceneName(Location.WorkshopSiberia), true);
			Assert.Equal(Location.WorkshopSiberia, aHero.Location);
			float aStart = aHero.Position.x;

			Game.Feed("action MoveRight 0.5", "wait 10");
			Assert.Equal(ActorAnimator.AnimationId.Walk, aHero.Behaviour.Animator.CurrentAnimationId);
			Game.Feed("wait 80");
			Assert.True(aHero.Position.x > aStart + 0.5f);
			string aStep = aHero.Behaviour.Animator.GetStepSoundName();
			Assert.True(Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioPlayer>(), thePlayer => thePlayer.AudioClip != null && thePlayer.AudioClip.name == aStep));
			float aRight = aHero.Position.x;
			Game.Feed("action MoveLeft 0.3", "wait 60");
			Assert.True(aHero.Position.x < aRight);
			Assert.True(aHero.Behaviour.Mover.IsFactingLeft);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
