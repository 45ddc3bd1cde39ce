using System;
using System.Linq;
using Xunit;
using Engine;
using Quavetro.Game.Actors;
using Quavetro.Game.Items;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Tests.Support;

namespace Tests.Actors
{
	using Kernel = Quavetro.Game.Kernel;

	// Issue 8: the hero of a new game and the actor rules (hits, hunger, levelling, characteristics; J80, J81).
	[Collection("EngineHost")]
	public class ActorTests : IDisposable
	{
		private readonly Quavetro.Game.Players.Player mHero;
		private readonly Quavetro.Game.Settings.Actor mData;

		public ActorTests()
		{
			Tests.Players.Hero.Start(ActorClass.Warrior);
			mHero = Game.Player;
			mData = Kernel.GameBalance.Actors.Get("Warrior");
		}

		public void Dispose()
		{
			Game.Shutdown();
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

			// a skeleton's blow
			Tests.Players.CombatTests.Spawn("ID_2002", mHero.Position.x + 1.5f);
			Game.Until(() => mHero.Hp < aHpMax, "the skeleton's blow", 600);
			Assert.Equal("GetHit", DContainer.Resolve<RawActionStatistic>().Get("GetHit").Last().Type);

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

		// J80: the helmet and the shield bought in the shop and worn by the hero screen (tests/Craft/ShopTests.cs) take their
		// armour (3 and 1) off a skeleton's blow; the blow wears the helmet
		[Fact]
		public void WeaponAddsDamageAndArmourTakesItFromHits()
		{
			// The start sword is the active weapon
			Assert.Equal(mData.Characteristics.GetIntValue(CharacteristicType.Damage) + mHero.GetActiveWeapon().Charactersitics.GetIntValue(CharacteristicType.Damage), mHero.GetDamage());

			Assert.Equal(0, mHero.GetArmorValue());
			Game.Feed(Tests.Craft.ShopTests.Outfit);
			Assert.Equal(4, mHero.GetArmorValue());
			Quavetro.Game.Packs.Pack aHelmet = mHero.Armors.GetPack(Quavetro.Game.Inventories.ArmorSlot.Hemlet);
			int aDurability = aHelmet.Durability;

			// A skeleton's blow: its damage less the armour
			Quavetro.Game.Fauna.Creature aFoe = Tests.Players.CombatTests.Spawn("ID_2002", mHero.Position.x + 1.5f);
			int aHp = mHero.Hp;
			Game.Until(() => mHero.Hp < aHp, "the skeleton's blow", 600);
			Assert.Equal(aHp - (aFoe.Characteristics.GetIntValue(CharacteristicType.Damage) - 4), mHero.Hp);
			Assert.Equal(aDurability - 1, aHelmet.Durability);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
