using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Tests.Support;
using Creature = Quavetro.Game.Fauna.Creature;
using Troop = Quavetro.Game.Fauna.Troop;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;

	// J65, J80: the Attack key takes the creature in range as the target; the strike's "hit" event hurts it.
	[Collection("EngineHost")]
	public class CombatTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// A creature of a temporary troop near the hero
		private static Creature Spawn(string theCreatureId, float theX)
		{
			Troop aTroop = Kernel.GameSession.Fauna.CreateTemporaryTroop(Game.Player.Location, new Vector2(theX, 0), theCreatureId, 1, FaunaManager.TempTroopID);
			Creature aCreature = aTroop.GetCreature(0);
			Game.Until(() => aCreature.Instatiated, theCreatureId + " in the scene");
			return aCreature;
		}

		[Fact]
		public void HeroAttacksACreatureAndHurtsIt()
		{
			Player aHero = Hero.Start();
			Creature aSkeleton = Spawn("ID_2002", 0.8f);
			int aHp = aSkeleton.Hp;

			EngineHost.Feed("action Attack 2");
			Game.Until(() => aSkeleton.Hp < aHp, "the hero's blow", 300);

			Assert.Same(aSkeleton.GameObject, aHero.Behaviour.Controller.Target);
			Assert.Contains(aHero.Behaviour.Animator.CurrentAnimationId, ActorAnimator.SwordAttackAnimations);
		}
	}
}
