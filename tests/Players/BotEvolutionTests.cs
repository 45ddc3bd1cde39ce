using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Bot;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;

	// J86: a started bot plays its mind's evolution timeline over the game hours; each key reached gives
	// the bot what it holds (the test balance's bot: 100 money at hour 1, 50 Warrior XP at hour 2, the helmet worn at hour 3).
	[Collection("EngineHost")]
	public class BotEvolutionTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void StartedBotGetsItsTimelineKeysOverTheHours()
		{
			Hero.Start(ActorClass.Warrior, "click Totem1/ModeSelector", "wait 2");
			BotPlayer aBot = (BotPlayer)Kernel.GameSession.Actors.Bots[0];
			int aMoney = aBot.Money;
			int aXp = aBot.Experience.GetSkillExperience(SkillType.Warrior);

			Time.timeScale = 100.0f;
			Game.Until(() => aBot.Money == aMoney + 100, "the Money key", 200);
			Assert.Equal(aXp, aBot.Experience.GetSkillExperience(SkillType.Warrior));
			Game.Until(() => aBot.Experience.GetSkillExperience(SkillType.Warrior) == aXp + 50, "the Experience key", 200);
			Assert.True(aBot.EvolutionTime >= 2.0);
			Game.Until(() => aBot.Armors.GetPack(Quavetro.Game.Inventories.ArmorSlot.Hemlet) != null, "the Inventory key", 200);
			Assert.Equal("ID_800", aBot.Armors.GetPack(Quavetro.Game.Inventories.ArmorSlot.Hemlet).ItemId);
		}
	}
}
