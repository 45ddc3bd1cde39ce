using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Quavetro.Game.Statistics;
using Tests.Support;
using Creature = Quavetro.Game.Fauna.Creature;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;

	// J65, J71, J80: the held Attack key takes the creature in range as the target (the skeleton biting from 1.4, beyond the sword's
	// reach: he steps up to it); each strike's "hit" event hurts it until it dies;
	// each blow wears the sword and costs satiety, the kill is counted.
	[Collection("EngineHost")]
	public class CombatTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// A creature of a temporary troop near the hero (the game's spawning; the start state of a fight)
		public static Creature Spawn(string theCreatureId, float theX)
		{
			Troop aTroop = Kernel.GameSession.Fauna.CreateTemporaryTroop(Game.Player.Location, new Vector2(theX, 0), theCreatureId, 1, FaunaManager.TempTroopID);
			Creature aCreature = aTroop.GetCreature(0);
			Game.Until(() => aCreature.Instatiated, theCreatureId + " in the scene");
			return aCreature;
		}

		[Fact]
		public void HeroStrikesACreatureUntilItDies()
		{
			Player aHero = Hero.Start();
			Creature aSkeleton = Spawn("ID_2002", 1.4f);
			int aHp = aSkeleton.Hp;
			Quavetro.Game.Packs.Pack aSword = aHero.GetActiveWeaponPack();
			int aDurability = aSword.Durability;
			float aSatiety = (float)aHero.SatietyFloat;
			int aKilled = aHero.Statistic.GetStat(ActorStatistic.StatId.CreaturesKilled);

			Game.Feed("action Attack 2");
			Game.Until(() => aSkeleton.Hp < aHp, "the hero's blow", 300);
			Assert.Same(aSkeleton.GameObject, aHero.Behaviour.Controller.Target);
			Assert.Contains(aHero.Behaviour.Animator.CurrentAnimationId, ActorAnimator.SwordAttackAnimations);
			Game.Feed("action Attack 20");
			Game.Until(() => aSkeleton.Hp <= 0, "the creature's death", 1200);

			Assert.True(aSword.Durability < aDurability);
			Assert.True((float)aHero.SatietyFloat < aSatiety);
			Assert.Equal(aKilled + 1, aHero.Statistic.GetStat(ActorStatistic.StatId.CreaturesKilled));
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J65, J71: the shield bought in the shop and worn by the hero screen (tests/Craft/ShopTests.cs); back in his land a wolf's
		// bite wears it only while the Defence key holds it up
		[Fact]
		public void RaisedShieldTakesTheBlow()
		{
			Player aHero = Hero.Start();
			Game.Feed(Tests.Craft.ShopTests.Outfit);
			Quavetro.Game.Packs.Pack aShield = aHero.Armors.GetPack(Quavetro.Game.Inventories.ArmorSlot.Shield);
			int aDurability = aShield.Durability;

			Spawn("ID_2001", aHero.Position.x + 1.5f);
			int aHp = aHero.Hp;
			Game.Until(() => aHero.Hp < aHp, "a blow on the lowered shield", 600);
			Assert.Equal(aDurability, aShield.Durability);

			Game.Feed("action Defence 20");
			Game.Until(() => Hero.Controller.ShieldActivated, "the shield up", 300);
			Game.Until(() => aShield.Durability < aDurability, "a blow on the raised shield", 600);
			Assert.Equal(aDurability - 1, aShield.Durability);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
