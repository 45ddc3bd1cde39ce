using System;
using Xunit;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;
	using Plant = Quavetro.Game.Flora.Plant;

	// J69: at the tree of x -30, grown over its hours, the held Make key takes up the hero's cleaver for his blows; let go, he takes up
	// his sword again (the bush's Use key and the tree's fall: tests/World/FloraTests.cs).
	[Collection("EngineHost")]
	public class GatherTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void MakeKeyTakesUpTheCleaverAtATree()
		{
			Player aHero = Hero.Start();
			Plant aTree = null;
			foreach (Plant aPlant in Kernel.GameSession.Flora.Get(aHero.Location))
			{
				aTree = aPlant.Position.x == -30.0f ? aPlant : aTree;
			}
			Tests.World.World.Hours(12);
			int aHp = aTree.Hp;

			Game.Feed("action MoveLeft 7.5", "wait 500", "action Make 2");
			Game.Until(() => aTree.Hp < aHp, "the cleaver's blow", 200);
			Assert.Equal("ID_602", aHero.Equipment.Weapon.Id);
			Game.Feed("wait 120");
			Assert.Equal("ID_600", aHero.Equipment.Weapon.Id);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
