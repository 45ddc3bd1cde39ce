using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Engine.Common;
using Quavetro.Game.Items;
using Quavetro.Game.Loots;
using Tests.Support;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Loot: groups of item chances rolled by chance and level; the loot on the ground, picked up or expired
	[Collection("EngineHost")]
	public class LootTests : IDisposable
	{
		public LootTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Assert.DoesNotContain("[Exception]", Game.Log);
			Game.Shutdown();
		}

		private static ItemChanceLevel Chance(string theItemId, int theChance, int theMin, int theMax, int theLevel)
		{
			ItemChanceLevel aChance = new ItemChanceLevel();
			aChance.ItemId = theItemId;
			aChance.Chance = theChance;
			aChance.ItemCount = new RangeI(theMin, theMax);
			aChance.Level = theLevel;
			return aChance;
		}

		private static List<Loot> Ground()
		{
			LootGroup aGroup = Kernel.GameSession.Loots.GetGroup(Game.Player.Location);
			return aGroup != null ? aGroup.Cast<Loot>().ToList() : new List<Loot>();
		}

		// J117: a loot group drops the items its chances roll, of the creature's level or of none, counts in their range
		[Fact]
		public void LootGroupRollsItsItems()
		{
			List<ItemChanceLevel> aGroup = new List<ItemChanceLevel>();
			aGroup.Add(Chance("ID_36", 100, 2, 3, ItemChanceLevel.LevelUnassigned));
			aGroup.Add(Chance("ID_10", 0, 1, 1, ItemChanceLevel.LevelUnassigned));
			aGroup.Add(Chance("ID_20", 100, 1, 1, 5));
			aGroup.Add(Chance("ID_525", 100, 4, 4, 2));

			Kernel.GameSession.Loots.Drop(2, Game.Player.Location, aGroup, new Vector2(3.0f, 0.0f));

			List<Loot> aLoots = Ground();
			Assert.Equal(2, aLoots.Count);
			Assert.InRange(aLoots.Single(theLoot => theLoot.Pack.ItemId == "ID_36").Pack.ItemCount, 2, 3);
			Assert.Equal(4, aLoots.Single(theLoot => theLoot.Pack.ItemId == "ID_525").Pack.ItemCount);

			LootPack aPack = new LootPack(aGroup.Cast<ItemChance>());
			Dictionary<string, int> aRolled = aPack.ToDictionary(thePair => thePair.Key, thePair => thePair.Value);
			Assert.False(aRolled.ContainsKey("ID_10"));
			Assert.Equal(3, aRolled.Count);
		}

		// J116: a pack of the first hot slot (selected) is dropped by the Drop key into the "LootContainer", picked up by the Pickup key (the hero turned to it)
		[Fact]
		public void DroppedLootIsPickedUp()
		{
			Quavetro.Game.Storages.Cell aSlot = Game.Player.Equipment.Storage.GetCell((int)Quavetro.Game.Inventories.EquipmentSlot.Slot1);
			aSlot.CreatePack("ID_36", 2);
			int aCount = Game.Player.GetItemCount("ID_36");
			Game.Feed("select mHotPanel/Cell5", "action Drop", "wait 2");
			List<Loot> aLoots = Ground();
			Assert.Equal("LootContainer", aLoots[0].Behaviour.transform.parent.name);
			Assert.Equal(aCount - 2, Game.Player.GetItemCount("ID_36"));

			Game.Feed("wait 60", "action MoveLeft 0.1", "wait 10", "action Pickup 0.5", "wait 30");
			Assert.Equal(aCount, Game.Player.GetItemCount("ID_36"));
			Assert.Empty(Ground());
		}
	}
}
