using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Loots;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	// J68, J77: the hero drops a pack behind him; he turns, and holding the Pickup key picks the nearest loot up.
	[Collection("EngineHost")]
	public class PickupTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void HeroPicksADroppedPackUp()
		{
			Player aHero = Hero.Start();
			Assert.True(aHero.Behaviour.DropItem("ID_10", 3));
			Game.Frames(2);
			Assert.Equal(0, aHero.Inventory.GetItemCount("ID_10"));
			LootBehaviour aLoot = UnityEngine.Object.FindObjectOfType<LootBehaviour>();
			Assert.NotNull(aLoot);

			// it lies behind him: he turns to it
			EngineHost.Feed("action MoveLeft 0.1");
			Game.Frames(10);
			Assert.True(aHero.Behaviour.Mover.IsFactingLeft);
			EngineHost.Feed("action Pickup 1");
			Game.Until(() => aHero.Inventory.GetItemCount("ID_10") == 3, "the pack picked up", 120);
			Assert.True(aLoot.IsFly);
		}
	}
}
