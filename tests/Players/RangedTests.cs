using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Entities;
using Quavetro.Game.Items;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;
	using Creature = Quavetro.Game.Fauna.Creature;

	// J66: the Valkyrie takes up her bow (the ChangeWeapon key) and attacks a creature: the bow shot's Spine events (the pawn's export) show the
	// arrow, then let it fly from the skeleton's "gun_l" bone: a bullet runs to the target and hurts it.
	[Collection("EngineHost")]
	public class RangedTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		private static bool BulletRuns()
		{
			return Array.Exists(UnityEngine.Object.FindObjectsOfType<BulletBehaviour>(), theBullet => theBullet.gameObject.activeInHierarchy && Game.Field<bool>(theBullet, "mRun"));
		}

		[Fact]
		public void BowShotLetsAnArrowFly()
		{
			Player aHero = Hero.Start(ActorClass.Valkyrie);
			Creature aSkeleton = CombatTests.Spawn("ID_2002", aHero.Position.x + 3.0f);
			int aHp = aSkeleton.Hp;
			int aArrows = aHero.GetItemCount("ID_700");

			Game.Feed("action ChangeWeapon", "wait 2", "action Attack 2");
			Game.Until(BulletRuns, "the arrow's flight", 300);

			Assert.Equal(ActorAnimator.AnimationId.bowAttack, aHero.Behaviour.Animator.CurrentAnimationId);
			Assert.Same(aSkeleton.GameObject, aHero.Behaviour.Controller.Target);
			Game.Until(() => aSkeleton.Hp < aHp, "the arrow's hit", 300);
			Assert.True(aHero.GetItemCount("ID_700") < aArrows);
		}
	}
}
