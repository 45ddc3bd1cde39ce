using System;
using System.IO;
using System.Linq;
using Xunit;
using Quavetro.Game.Loots;
using Tests.Support;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Loot: a kill's drop rolled by its chances and the hero's own drops lie on the ground (their views the shipped
	// balance's loot names, Prefabs.xml) until the Pickup key takes them back
	[Collection("EngineHost")]
	public class LootTests : IDisposable
	{
		public void Dispose()
		{
			Assert.DoesNotContain("[Exception]", Game.Log);
			Game.Shutdown();
		}

		private static int OnGround(string theItemId)
		{
			LootGroup aGroup = Kernel.GameSession.Loots.GetGroup(Game.Player.Location);
			return aGroup == null ? 0 : aGroup.Count(theLoot => theLoot.Pack != null && theLoot.Pack.ItemId == theItemId && theLoot.Behaviour != null);
		}

		// J117: the wolf killed by the held Attack key drops its balance's drop (its pelt, chance 100, one), which the Pickup key takes
		[Fact]
		public void KilledWolfsPeltIsPickedUp()
		{
			World.Start();
			int aCount = Game.Player.GetItemCount("ID_36");
			Game.Feed(World.WolfFight);
			Game.Until(() => OnGround("ID_36") == 1, "the wolf's pelt on the ground", 900);

			Game.Feed("wait 100", "action Pickup 0.5", "wait 30");
			Assert.Equal(aCount + 1, Game.Player.GetItemCount("ID_36"));
			Assert.Equal(0, OnGround("ID_36"));
		}

		// J116: the berries and the lamp dropped from the hero screen lie on the ground ("LootContainer"), the Pickup key held (the hero
		// back from a step away, turned to them) takes the nearest and, repeated after its half second, the other; the saved Loot.txt holds neither
		[Fact]
		public void DroppedBerriesAndLampArePickedUp()
		{
			Tests.Players.Hero.Start();
			int aBerries = Game.Player.GetItemCount("ID_20");
			Game.Feed("action Inventory", "wait 2", "click Tabs/Food", "wait 2", "select Bag2/Cell0", "wait 1", "action Drop", "wait 2",
				"click Tabs/Consumables", "wait 2", "select Bag3/Cell0", "wait 1", "action Drop", "wait 2", "click Hero/Close", "wait 30");
			Assert.Equal(1, OnGround("ID_20"));
			Assert.Equal(1, OnGround("ID_301"));
			Assert.Equal(0, Game.Player.GetItemCount("ID_20") + Game.Player.GetItemCount("ID_301"));

			Game.Feed("wait 60", "action MoveRight 0.1", "wait 60", "action MoveLeft 0.1", "wait 60", "action Pickup 1", "wait 90");
			Assert.Equal(aBerries, Game.Player.GetItemCount("ID_20"));
			Assert.Equal(1, Game.Player.GetItemCount("ID_301"));
			string aFolder = Kernel.GameSession.DirectoryPath;
			Game.ExitToMainMenu();
			Assert.DoesNotContain("ID_", File.ReadAllText(Path.Combine(aFolder, LootManager.FileName)));
		}
	}
}
