using System;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	// J67: the Use key at a chair: the hero walks up and sits down (a fixed state); a move key stands him up.
	[Collection("EngineHost")]
	public class SitTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void HeroSitsOnAChairAndStandsUp()
		{
			Player aHero = Hero.Start();
			Game.Feed("place ChairTrigger 2.5 0 Chair", "set GameObject.tag = use", "set GameObject.layer = 9", "set BoxCollider2D", "wait 2");

			Game.Feed("action Use 0.3");
			Game.Until(() => aHero.Behaviour.Controller.Sitting, "the hero sitting", 300);
			Game.Frames(30);
			Assert.Equal(PlayerController.State.Sitting, aHero.Behaviour.Controller.FixedState);
			Assert.Equal(ActorAnimator.AnimationId.sit, aHero.Behaviour.Animator.CurrentAnimationId);

			Game.Feed("action MoveRight 0.5");
			Game.Until(() => !aHero.Behaviour.Controller.Sitting, "the hero standing up", 300);
		}
	}
}
