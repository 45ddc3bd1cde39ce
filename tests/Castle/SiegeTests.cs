using System;
using System.IO;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Bot;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Quavetro.Game.UI.Forms;
using Tests.Players;
using Tests.Support;

namespace Tests.Castle
{
	using Kernel = Quavetro.Game.Kernel;

	// J50, J84: the new world's buildings are saved with it; a bot (a land left to the AI in the world settings) raids the hero's
	// land after its attack period (the shipped 190-210 game hours, passed quickened) and, the landlord away on the world map,
	// its off-screen AI takes his citadel as its target and hits it: the castle's Hp goes down and the land is under siege, its
	// marker shown on the map's button of the land.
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

			Game.Feed("action Teleport", "wait 5", "click YesNoDialog/Yes", "wait 300", "place SceneSettings 0 0", "wait 100");
			Assert.Null(aBot.Behaviour);
			GameObject aMarker = Kernel.FormManager.Get<MainMapForm>().transform.Find("Siberia/AttackMarker").gameObject;
			Assert.False(aMarker.activeSelf);
			Game.Until(() => aLand.Castle.Hp < aHp, "the bot's blow at the castle", 9000);
			Assert.Same(aLand.Castle.Citadel, aBot.Ai.Target);
			Assert.True(aLand.UnderSiege);
			Assert.True(aMarker.activeSelf);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
