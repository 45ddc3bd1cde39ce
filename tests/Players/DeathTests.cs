using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;

	// J72: the hero dies (a creature's blow): the death penalty, the scene is loaded again with his body and his soul;
	// the player walks the soul back to the body and the hero is revived.
	[Collection("EngineHost")]
	public class DeathTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void DeadHerosSoulWalksBackAndRevivesHim()
		{
			Player aHero = Hero.Start();
			Game.Feed("action MoveRight 0.6", "wait 60");
			float aBody = aHero.Position.x;
			int aMoney = aHero.Money;

			// near death, a skeleton's blow kills him
			aHero.Hp = 1;
			CombatTests.Spawn("ID_2002", aBody + 1.5f);
			Game.Until(() => aHero.Dead, "the deathbed", 900);
			Assert.Equal(ActorAnimator.AnimationId.deathEnd, aHero.Behaviour.Animator.CurrentAnimationId);
			Game.Until(() => aHero.Behaviour == null, "the scene reloaded");
			Game.LoadScene(Quavetro.Game.Base.Locations.GetSceneName(aHero.Location), true);
			Assert.True(aMoney > aHero.Money);
			Assert.NotNull(aHero.Soul);
			Assert.Equal(aBody, aHero.Position.x, 0.1f);
			Assert.True(aHero.Soul.transform.position.x < aBody - 0.5f);

			Game.Feed("action MoveRight 2");
			Game.Until(() => aHero.Soul == null, "the soul at the body", 300);
			Assert.True(aHero.Alive);
			Assert.Equal(aHero.HpMax, aHero.Hp);
			Game.Until(() => Game.Log.Contains("Soul destroyed"), "the soul faded out", 120);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
