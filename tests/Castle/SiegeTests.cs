using System;
using System.IO;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Bot;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Tests.Players;
using Tests.Support;

namespace Tests.Castle
{
	using Kernel = Quavetro.Game.Kernel;

	// J50, J84: the new world's buildings are saved with it; a bot (a land left to the AI in the world settings) raids the hero's
	// land after its attack period (the shipped 190-210 game hours, passed quickened) and, the landlord away up in his workshop,
	// its off-screen AI takes his citadel as its target and hits it: the castle's Hp goes down and the land is under siege.
	[Collection("EngineHost")]
	public class SiegeTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void RaidingBotHitsTheCastleAndPutsTheLandUnderSiege()
		{
			Player aHero = Hero.Start(ActorClass.Warrior, "click Totem1/ModeSelector", "wait 2");
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, "Buildings.txt")));
			BotPlayer aBot = (BotPlayer)Kernel.GameSession.Actors.Bots[0];
			BuildingGroup aLand = Kernel.GameSession.Buildings.GetGroup(aHero.HomeLand);
			int aHp = aLand.Castle.Hp;

			Time.timeScale = 50.0f;
			Game.Until(() => aBot.Behaviour != null, "the raid", 20000);
			Time.timeScale = 1.0f;
			Assert.False(aLand.UnderSiege);

			Game.Feed(CastleScene.ToWorkshop);
			Assert.Null(aBot.Behaviour);
			Game.Until(() => aLand.Castle.Hp < aHp, "the bot's blow at the castle", 9000);
			Assert.Same(aLand.Castle.Citadel, aBot.Ai.Target);
			Assert.True(aLand.UnderSiege);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
