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

	// J66: the hero with a bow and arrows attacks a creature: the bow shot's Spine events (the pawn's export) show the
	// arrow, then let it fly from the skeleton's "gun_l" bone: a bullet runs to the target.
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
			Player aHero = Hero.Start();
			aHero.Inventory.AddItemToBags("ID_601", 1);
			aHero.Inventory.AddItemToBags("ID_700", 10);
			Assert.True(aHero.UseCell(aHero.Find<Item>(theItem => theItem.Id == "ID_601")));
			Assert.True(aHero.UseCell(aHero.Find<Item>(theItem => theItem.Id == "ID_700")));
			Creature aSkeleton = Kernel.GameSession.Fauna.CreateTemporaryTroop(aHero.Location, new Vector2(aHero.Position.x + 3.0f, 0), "ID_2002", 1, Quavetro.Game.Fauna.FaunaManager.TempTroopID).GetCreature(0);
			Game.Until(() => aSkeleton.Instatiated, "the skeleton in the scene");

			EngineHost.Feed("action Attack 2");
			Game.Until(BulletRuns, "the arrow's flight", 300);

			Assert.Equal(ActorAnimator.AnimationId.bowAttack, aHero.Behaviour.Animator.CurrentAnimationId);
			Assert.Same(aSkeleton.GameObject, aHero.Behaviour.Controller.Target);
		}
	}
}
