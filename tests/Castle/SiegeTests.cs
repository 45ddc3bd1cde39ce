using System;
using System.IO;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Bot;
using Quavetro.Game.Buildings;
using Tests.Players;
using Tests.Support;

namespace Tests.Castle
{
	using Kernel = Quavetro.Game.Kernel;

	// J50: the new world's buildings are saved with it; a blow at a castle puts its land under siege for ten seconds.
	[Collection("EngineHost")]
	public class SiegeTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void HitCastleIsUnderSiegeForTenSeconds()
		{
			Hero.Start(ActorClass.Warrior, "click Totem1/ModeSelector", "wait 2");
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, "Buildings.txt")));
			BotPlayer aBot = (BotPlayer)Kernel.GameSession.Actors.Bots[0];
			BuildingGroup aLand = Kernel.GameSession.Buildings.GetGroup(Game.Player.HomeLand);
			int aHp = aLand.Castle.Hp;

			aBot.Hit(aLand.Castle);

			Assert.True(aLand.Castle.Hp < aHp);
			Assert.True(aLand.UnderSiege);
			Game.Frames(9 * 60);
			Assert.True(aLand.UnderSiege);
			Game.Frames(2 * 60);
			Assert.False(aLand.UnderSiege);
		}
	}
}
