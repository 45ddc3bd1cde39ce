using System;
using System.IO;
using UnityEngine;
using Xunit;
using Engine.Audio;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Teams;
using Tests.Castle;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;
	using Building = Quavetro.Game.Buildings.Building;

	// The hero's experience, money, effects and team as the game's own events drive them.
	[Collection("EngineHost")]
	public class ActorRuleTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// Whether a pooled player of the manager's container (Sounds, UISounds ...) took that clip
		private static bool Played(string theClip)
		{
			return Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioPlayer>(), thePlayer => thePlayer.AudioClip != null && thePlayer.AudioClip.name == theClip);
		}

		// J76, J75: a minibuilding built on the hero's land gives its landlord Farmer experience; the level reached plays "get_exp_1"
		[Fact]
		public void BuildingGivesTheLandlordSkillExperience()
		{
			Player aHero = Hero.Start();
			Building aBuilding = CastleScene.PlaceMinibuilding(BuildingSide.Left, 3.0f).Building;
			aHero.Experience.SetSkillExperience(SkillType.Farmer, aHero.Experience.GetSkillNextLevelExperience(SkillType.Farmer) - 1);
			int aExperience = aHero.Experience.GetSkillExperience(SkillType.Farmer);

			aBuilding.CreateBuilding(BuildingType.GreenHouse);
			Game.Frames(2);

			Assert.Equal(aExperience + aBuilding.LevelData.Recipe.Experience.GetValue(), aHero.Experience.GetSkillExperience(SkillType.Farmer));
			Assert.Equal(1, aHero.Experience.GetSkillLevel(SkillType.Farmer));
			Assert.True(Played("get_exp_1"));
		}

		// J75: the hero's money changes: logged, "coins" plays; he is his land's landlord, a free land has none
		[Fact]
		public void MoneyChangePlaysCoinsAndTheHeroIsLandlord()
		{
			Player aHero = Hero.Start();
			aHero.Money += 10;
			Game.Frames(2);

			Assert.Contains("OnPlayerMoneyChanged player " + aHero.Name + " " + aHero.Money, Game.Log);
			Assert.True(Played("coins"));
			Assert.True(Kernel.GameSession.Actors.IsLandlord(aHero.HomeLand));
			Assert.False(Kernel.GameSession.Actors.IsLandlord(Quavetro.Game.Base.Lands.Get(1)));
		}

		// J81: a hit carrying an effect starts it on the hero (the shipped balance has EAT_20, satiety over 5 s, and WEAK; no
		// bleed, poison, burn or stun); the 1 s ticks change the variable over its duration, then it ends
		[Fact]
		public void HitEffectChangesItsVariableOverItsDuration()
		{
			Player aHero = Hero.Start();
			Quavetro.Game.Settings.Effect aData = Kernel.GameBalance.Effects.Get("EAT_20");
			aHero.Satiety = 10;
			Hit aHit = HitPool.AllocateHit(0, EntityType.Creature);
			aHit.EffectType = EffectType.Common;
			aHit.EffectId = aData.Id;

			Kernel.GameSession.Hit(aHero, aHit);
			HitPool.FreeHit(aHit);
			Assert.NotNull(aHero.Effects.FindLast(aData.Id));

			Game.Frames(aData.Duration * 60 + 60);
			Assert.True(aHero.Satiety > 10);
			Assert.Null(aHero.Effects.FindLast(aData.Id));
		}

		// J71: the hero's blows wear his weapon and cost satiety; the killing blow counts the creature in his statistics
		[Fact]
		public void HitsWearTheHerosGearAndCountTheKill()
		{
			Player aHero = Hero.Start();
			Quavetro.Game.Fauna.Creature aSkeleton = Kernel.GameSession.Fauna.CreateTemporaryTroop(aHero.Location, new Vector2(aHero.Position.x + 0.8f, 0), "ID_2002", 1, Quavetro.Game.Fauna.FaunaManager.TempTroopID).GetCreature(0);
			Game.Until(() => aSkeleton.Instatiated, "the skeleton in the scene");
			Quavetro.Game.Packs.Pack aWeapon = aHero.GetActiveWeaponPack();
			int aDurability = aWeapon.Durability;
			float aSatiety = (float)aHero.SatietyFloat;
			int aKilled = aHero.Statistic.GetStat(Quavetro.Game.Statistics.ActorStatistic.StatId.CreaturesKilled);

			int aBlows = 0;
			while (aSkeleton.Hp > 0 && aBlows < 100)
			{
				aHero.Hit(aSkeleton);
				aBlows++;
			}

			Assert.Equal(aDurability - aBlows, aWeapon.Durability);
			Assert.True((float)aHero.SatietyFloat < aSatiety);
			Assert.Equal(aKilled + 1, aHero.Statistic.GetStat(Quavetro.Game.Statistics.ActorStatistic.StatId.CreaturesKilled));
		}

		// J82: the new world gives every banner a team with its story line, journal and prize storage, saved in "Teams.txt"
		[Fact]
		public void NewWorldGivesTheHerosBannerATeam()
		{
			Player aHero = Hero.Start();
			Team aTeam = Kernel.GameSession.Teams.Find(aHero.BannerColor);

			Assert.NotNull(aTeam);
			Assert.NotNull(aTeam.StoryLine);
			Assert.NotNull(aTeam.Journal);
			Assert.NotNull(aTeam.PrizeStorage);
			Assert.NotEmpty(Directory.GetFiles(Game.PersistentPath, TeamManager.FileName, SearchOption.AllDirectories));
		}
	}
}
