using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Bot;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;

	// J73, J85: a land left to the AI in the world settings gets a bot player, saved with the world; away from the hero the
	// off-screen AI moves it about its location over the frames.
	[Collection("EngineHost")]
	public class BotTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		private static BotPlayer StartWithBot()
		{
			Hero.Start(ActorClass.Warrior, "click Totem1/ModeSelector", "wait 2");
			Assert.Single(Kernel.GameSession.Actors.Bots);
			return (BotPlayer)Kernel.GameSession.Actors.Bots[0];
		}

		[Fact]
		public void OffScreenBotWalksAboutItsLand()
		{
			BotPlayer aBot = StartWithBot();
			Assert.Equal(Quavetro.Game.Base.Lands.Get(1), aBot.HomeLand);
			Assert.NotEqual(Game.Player.Location, aBot.Location);
			Assert.True(aBot.IsActive);
			Assert.NotNull(aBot.Mind);
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Kernel.GameSession.DirectoryPath, "Pawns.txt")));

			Vector2 aStart = aBot.Position;
			Game.Frames(300);

			Assert.True(aBot.Ai.Run);
			Assert.Null(aBot.Behaviour);
			Assert.NotEqual(aStart, aBot.Position);
		}
	

		// J74, J83: the bot raids the hero's land: it enters the scene as the bots' prefab and its scene AI
		// takes the hero as its target and strikes him.
		[Fact]
		public void RaidingBotEntersTheHerosSceneAndStrikesHim()
		{
			BotPlayer aBot = StartWithBot();
			Player aHero = Game.Player;
			int aHp = aHero.Hp;

			aBot.MoveToLocation(aHero.Location);
			aBot.Position = new Vector2(aHero.Position.x + 3.0f, 0.0f);
			Game.Until(() => aBot.Behaviour != null, "the bot in the scene");
			Assert.Contains("Instantiate bot " + aBot.Name, Game.Log);

			Game.Until(() => aHero.Hp < aHp, "the bot's blow", 900);
			Assert.Same(aHero.GameObject, aBot.Behaviour.Ai.Target);
		}
	}
}
