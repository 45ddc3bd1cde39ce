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

		// J76, J75: a greenhouse built on the hero's land by its site's button gives its landlord Farmer experience (the level reached plays
		// "get_exp_1") and costs him money (logged, "coins" plays); he is his land's landlord, a free land has none
		[Fact]
		public void BuildingGivesTheLandlordSkillExperienceAndCostsMoney()
		{
			Player aHero = Hero.Start(ActorClass.Valkyrie);
			aHero.Inventory.AddItemToBags("ID_10", 20);
			aHero.Experience.SetSkillExperience(SkillType.Farmer, aHero.Experience.GetSkillNextLevelExperience(SkillType.Farmer) - 1);
			int aExperience = aHero.Experience.GetSkillExperience(SkillType.Farmer);
			Game.Feed(CastleScene.Minibuilding);
			Game.Feed(CastleScene.Use);
			Game.Feed("click Minibuilding/Greenhouse", "wait 2", "click mBuildPanel/mBuildButton", "wait 200");
			Building aBuilding = UnityEngine.Object.FindObjectOfType<BuildingBehaviour>().Building;

			Assert.Equal(aExperience + aBuilding.LevelData.Recipe.Experience.GetValue(), aHero.Experience.GetSkillExperience(SkillType.Farmer));
			Assert.Equal(1, aHero.Experience.GetSkillLevel(SkillType.Farmer));
			Assert.True(Played("get_exp_1"));
			Assert.Contains("OnPlayerMoneyChanged player " + aHero.Name + " " + aHero.Money, Game.Log);
			Assert.True(Played("coins"));
			Assert.True(Kernel.GameSession.Actors.IsLandlord(aHero.HomeLand));
			Assert.False(Kernel.GameSession.Actors.IsLandlord(Quavetro.Game.Base.Lands.Get(1)));
		}

		// J81: the food taken to the first hot slot and eaten by its hot key starts its effect (the shipped balance's EAT_20, satiety
		// over 5 s); the 1 s ticks raise the satiety over its duration, then it ends
		[Fact]
		public void FoodEffectRaisesSatietyOverItsDuration()
		{
			Player aHero = Hero.Start(ActorClass.Valkyrie);
			Quavetro.Game.Settings.Effect aData = Kernel.GameBalance.Effects.Get("EAT_20");
			aHero.Satiety = 10;
			Game.Feed("action Inventory", "wait 2", "click Tabs/Food", "wait 2", "select Bag2/Cell0", "wait 1", "action Equip", "wait 2", "click Hero/Close", "wait 2", "action HotKey1", "wait 2");
			Assert.NotNull(aHero.Effects.FindLast(aData.Id));

			Game.Frames(aData.Duration * 60 + 60);
			Assert.True(aHero.Satiety > 10);
			Assert.Null(aHero.Effects.FindLast(aData.Id));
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
