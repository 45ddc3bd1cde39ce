using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	// J60, J61, J64: the Rewired actions reach the controller's loop, which moves the hero.
	[Collection("EngineHost")]
	public class MoveTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void HeroWalksRightWhileTheMoveKeyIsHeldAndStops()
		{
			Player aHero = Hero.Start();
			float aStart = aHero.Position.x;

			EngineHost.Feed("action MoveRight 0.5");
			Game.Frames(10);
			Assert.Equal(ActorAnimator.AnimationId.Walk, aHero.Behaviour.Animator.CurrentAnimationId);
			Game.Frames(60);

			Assert.True(aHero.Position.x > aStart + 0.5f);
			Assert.Equal(aHero.Position.x, aHero.Behaviour.transform.position.x);
			float aStop = aHero.Position.x;
			Game.Frames(30);
			Assert.Equal(aStop, aHero.Position.x);
			Assert.False(aHero.Behaviour.Mover.IsFactingLeft);
		}
	}
}
