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
	

		// J74, J83, J86: the bot raids the hero's land after its attack period (the shipped 190-210 game hours, passed quickened): it comes in
		// at the land's edge as the bots' prefab, wearing the helmet of its evolution's third key, its scene AI walks it to the hero and strikes him;
		// walking at it, his held Attack kills it (ID_6009) before its blows kill him (its helmet takes 3 off each of his), and its death's drawn
		// armour slot is the helmet's: the helmet lies on the ground.
		[Fact]
		public void RaidingBotWalksInStrikesTheHeroAndDiesByHisBlows()
		{
			BotPlayer aBot = StartWithBot();
			Player aHero = Game.Player;
			int aHp = aHero.Hp;

			Time.timeScale = 50.0f;
			Game.Until(() => aBot.Behaviour != null, "the raid", 20000);
			Time.timeScale = 1.0f;
			Assert.Contains("Instantiate bot " + aBot.Name, Game.Log);
			Assert.True(Mathf.Abs(aBot.Position.x) > 190.0f);
			Assert.Equal("ID_800", aBot.Armors.GetPack(Quavetro.Game.Inventories.ArmorSlot.Hemlet).ItemId);

			Game.Until(() => Mathf.Abs(aBot.Position.x - aHero.Position.x) < 30.0f, "the bot walking in", 3600);
			Game.Feed(aBot.Position.x < aHero.Position.x ? "action MoveLeft 5" : "action MoveRight 5");
			Game.Feed("action Attack 20");
			Game.Until(() => aHero.Hp < aHp, "the bot's blow", 900);
			Assert.Same(aHero.GameObject, aBot.Behaviour.Ai.Target);
			Game.Until(() => aBot.Hp <= 0, "the hero's blows", 1200);
			Game.Until(() => Game.Log.Contains("Add to achievment ID_6009"), "the bot's death", 300);
			Assert.Null(aBot.Armors.GetPack(Quavetro.Game.Inventories.ArmorSlot.Hemlet));
			Assert.Contains(Kernel.GameSession.Loots.GetGroup(aBot.Location), theLoot => theLoot.Pack != null && theLoot.Pack.ItemId == "ID_800");
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
