using System;
using System.Linq;
using Xunit;
using Engine;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Items;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Tests.Support;

namespace Tests.Actors
{
	using Kernel = Quavetro.Game.Kernel;

	// Issue 8: the hero of a new game and the actor rules (hit and death, levelling, characteristics).
	[Collection("EngineHost")]
	public class ActorTests : IDisposable
	{
		private readonly Quavetro.Game.Players.Player mHero;
		private readonly Quavetro.Game.Settings.Actor mData;

		public ActorTests()
		{
			Game.Boot();
			Tests.World.World.WithoutFauna();
			Game.StartNewGame(ActorClass.Warrior);
			mHero = Game.Player;
			mData = Kernel.GameBalance.Actors.Get("Warrior");
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static RawActionStatistic.Action LastAction()
		{
			return DContainer.Resolve<RawActionStatistic>().Actions.Last();
		}

		private static void HitByCreature(Quavetro.Game.Actors.Actor theTarget, int theDamage)
		{
			Hit aHit = HitPool.AllocateHit(theDamage, EntityType.Creature);
			Kernel.GameSession.Hit(theTarget, aHit);
			HitPool.FreeHit(aHit);
		}

		[Fact]
		public void NewHeroHasTheBalanceStartValuesTakesAHitAndLevelsUp()
		{
			int aHpMax = mData.Characteristics.GetIntValue(CharacteristicType.HpMax);
			Assert.Equal(aHpMax, mHero.HpMax);
			Assert.Equal(aHpMax, mHero.Hp);
			Assert.Equal(mData.StartMoney, mHero.Money);
			foreach (ItemPack aPack in mData.StartItems)
			{
				Assert.Equal(aPack.ItemCount, mHero.GetItemCount(aPack.ItemId));
			}

			HitByCreature(mHero, 30);
			Assert.Equal(aHpMax - 30, mHero.Hp);
			Assert.Equal("GetHit", LastAction().Type);
			Assert.Same(mHero, LastAction().Object);

			mHero.Experience.AddSkillExperience(SkillType.Warrior, mHero.Experience.GetSkillNextLevelExperience(SkillType.Warrior));
			Assert.Equal(1, mHero.Experience.GetSkillLevel(SkillType.Warrior));
			Assert.Equal(1, mHero.Experience.Level);
		}

		// J81: with no satiety left, hunger puts the balance's weak-on-hunger effect on the hero
		[Fact]
		public void HungerWeakensTheHero()
		{
			int aDamage = mHero.GetDamage();
			mHero.Satiety = 0;
			Game.Frames(120);
			Assert.NotNull(mHero.Effects.FindLast(Kernel.GameBalance.Different.WeakOnHungerEffectName));
			Assert.True(mHero.GetDamage() < aDamage);
		}

		[Fact]
		public void LethalHitKillsTheHeroWhoPaysTheDeathCostAndComesBack()
		{
			HitByCreature(mHero, mHero.Hp + 50);
			Assert.Equal(0, mHero.Hp);
			Assert.True(mHero.Dying);
			Assert.True(mHero.Alive);

			// The death animation ends in Die; a tenth of the money is lost
			Game.Until(() => mHero.Dead, "hero dead");
			Assert.Equal("Die", DContainer.Resolve<RawActionStatistic>().Get("Die").Last().Type);
			Assert.Equal(mData.StartMoney - mData.StartMoney * Quavetro.Game.Actors.Actor.BaseDeathCost / 100, mHero.Money);
			Assert.False(mHero.GetHit(HitPool.AllocateHit(5)));

			Assert.True(mHero.Resuscitate());
			Assert.False(mHero.Dead);
			Assert.Equal(mHero.HpMax, mHero.Hp);
		}

		[Fact]
		public void SkillLevelsFollowTheirExperienceAndRaiseTheHeroLevelAndHpMax()
		{
			int aFirst = mData.SkillLevels.GetByIndex(0)[SkillType.Warrior];
			int aHpMax = mHero.HpMax;
			mHero.Experience.AddSkillExperience(SkillType.Warrior, aFirst - 1);
			Assert.Equal(0, mHero.Experience.GetSkillLevel(SkillType.Warrior));
			mHero.Experience.AddSkillExperience(SkillType.Warrior, 1);
			Assert.Equal(1, mHero.Experience.GetSkillLevel(SkillType.Warrior));

			// Four skill points: the next hero level, whose characteristics add to HpMax
			mHero.Experience.AddSkillExperience(SkillType.Warrior, mData.SkillLevels.GetByIndex(3)[SkillType.Warrior] - aFirst);
			Assert.Equal(4, mHero.Experience.SkillPoints);
			Assert.Equal(mData.GetLevel(4), mHero.Experience.Level);
			Assert.Equal(2, mHero.Experience.Level);
			Assert.True(mHero.HpMax > aHpMax);
		}

		[Fact]
		public void WeaponAddsDamageAndArmourTakesItFromHits()
		{
			// The start sword is the active weapon
			Assert.Equal(mData.Characteristics.GetIntValue(CharacteristicType.Damage) + mHero.GetActiveWeapon().Charactersitics.GetIntValue(CharacteristicType.Damage), mHero.GetDamage());

			mHero.GivePrize("ID_800", 1, 0);
			Assert.Equal(0, mHero.GetArmorValue());
			Assert.True(mHero.UseCell(mHero.Find<Item>(i => i.Id == "ID_800")));
			Assert.Equal(3, mHero.GetArmorValue());

			// A foe's hit: its damage less the armour
			Quavetro.Game.Bot.BotPlayer aFoe = Kernel.GameSession.Actors.AddBot("Foe", Land.Stone, ActorClass.Warrior);
			aFoe.UpdateCharacteristics();
			int aHp = mHero.Hp;
			Assert.True(aFoe.Hit(mHero));
			Assert.Equal(aHp - (aFoe.GetDamage() - 3), mHero.Hp);
		}
	}
}
