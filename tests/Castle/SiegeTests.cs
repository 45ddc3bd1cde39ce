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
	// land, the landlord out of its sight: its destroyer behaviour takes the built citadel as its target and hits it, and the land
	// is under siege.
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
			aHero.Inventory.AddItemToBags("ID_10", 10);
			Game.Feed(CastleScene.Castle);
			Game.Feed(CastleScene.Use);
			Game.Feed("click Castle/Citadel", "wait 2", "click mBuildPanel/mBuildButton", "wait 200", "action MoveLeft 8", "wait 500");
			BuildingGroup aLand = Kernel.GameSession.Buildings.GetGroup(aHero.HomeLand);
			Assert.Equal(1, aLand.Castle.Citadel.Level);
			int aHp = aLand.Castle.Hp;
			Assert.False(aLand.UnderSiege);

			// the raid's start: the bot comes to the hero's location
			aBot.MoveToLocation(aHero.Location);
			aBot.Position = new Vector2(8.0f, 0.0f);
			Game.Until(() => aBot.Behaviour != null, "the bot in the scene");
			Game.Until(() => aLand.Castle.Hp < aHp, "the bot's blow at the castle", 900);
			Assert.Same(aLand.Castle.Citadel.GameObject, aBot.Behaviour.Ai.Target);
			Assert.True(aLand.UnderSiege);
		}
	}
}
