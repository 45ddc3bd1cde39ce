using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Engine.Geom2d;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Chests;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Entities;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Quavetro.Game.UI.DungeonMap;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Fauna;
using Tests.Support;
using Dungeon = Quavetro.Game.Dungeons.Dungeon;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Dungeons: generated with the world, the scene, digging, the elevator, lamps and traces, cave chests, the map, saving
	[Collection("EngineHost")]
	public class DungeonTests : IDisposable
	{
		public void Dispose()
		{
			Environment.SetEnvironmentVariable("QUAVETRO_SEED", null);
			Game.Shutdown();
		}

		private static string DungeonFile(Location theLocation)
		{
			return File.ReadAllText(Path.Combine(Kernel.GameSession.DirectoryPath, theLocation + ".txt"));
		}

		/** Walking on the first floor from the start door at x 0 through its rocks past the elevator's gap in them (seed 1: x -23..-18),
		    two steps back east to the rock west of the gap, the pick's Make held until it falls; two steps on into the gap, clear of
		    rocks now, the lamp of the first hot slot put there. */
		private static readonly string[] DigAndLamp = { "action MoveLeft 7.5", "wait 500", "action MoveRight 0.5", "wait 100", "action MoveRight 0.5", "wait 100",
			"action Make 14", "wait 900", "action MoveRight 0.5", "wait 100", "action MoveRight 0.5", "wait 100", "action HotKey1", "wait 5" };

		/** Back east to the start door ahead, into it and up to the workshop. */
		private static readonly string[] Out = { "action MoveRight 5", "wait 900", "action MoveUp", "wait 150", "action MoveUp", "wait 300", "place SceneSettings 0 0", "set SceneSettings.showGamePerson = true", "wait 100" };

		// J107, J108, J112, J98: down from the workshop the dungeon's near floors are built with their doors, rocks and fireflies;
		// the elevator door west of the start takes him a floor down and back up; the map's paid teleport takes him up to the land
		[Fact]
		public void HeroGoesDownByTheElevatorAndTeleportsUp()
		{
			World.Start();
			Dungeon aDungeon = World.EnterDungeon();
			Assert.Equal(aDungeon.Location, Game.Player.Location);
			Assert.Equal(1, Game.Player.Floor);
			Assert.NotNull(GameObject.Find("0_1"));
			Assert.Null(GameObject.Find("0_5"));
			FireflyBehaviour aFirefly = UnityEngine.Object.FindObjectOfType<FireflyBehaviour>();
			Vector3 aFlight = aFirefly.transform.position;

			Game.Feed(World.Elevator);
			Assert.Equal(2, Game.Player.Floor);
			Assert.NotEqual(aFlight, aFirefly.transform.position);
			Game.Feed("action MoveUp", "wait 240");
			Assert.Equal(1, Game.Player.Floor);

			int aMoney = Game.Player.Money;
			Game.Feed("action DungeonMap", "wait 5", "click DungeonMap/Castle", "wait 5", "click YesNoDialog/Yes");
			Game.LoadScene(Locations.GetSceneName(Location.Siberia), true);
			Assert.Equal(Location.Siberia, Game.Player.Location);
			Assert.True(Game.Player.Money < aMoney);
			Assert.DoesNotContain("Deathbed", Game.Log);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J109, J110, J112, J108, J105, J106: the hero with his starting pick, his starting lamp put into his first hot slot, digs a rock
		// (its ore, Miner experience), puts the lamp, his steps leave traces; the map key shows the explored floor; up the start door, the
		// world saved and continued loads the dungeon back the same; the earthquake after its period drops new rocks and sends him home
		[Fact]
		public void DugRockLampAndTracesAreSavedTillTheQuake()
		{
			Tests.Players.Hero.Start(ActorClass.Warrior);
			Game.Feed("action Inventory", "wait 2", "click Tabs/Consumables", "wait 2", "select Bag3/Cell0", "wait 1", "action Equip", "wait 2", "click Hero/Close");
			Dungeon aDungeon = World.EnterDungeon();
			int aRocks = aDungeon.Rocks.Count;
			Rock aRock = null;
			foreach (Rock aNext in aDungeon.Rocks)
			{
				aRock = aNext.TilePos.y == 1 && aNext.Position.x < -20.0f && (aRock == null || aNext.Position.x > aRock.Position.x) ? aNext : aRock;
			}

			Game.Feed(DigAndLamp);
			Assert.Null(aDungeon.GetRock(aRock.TilePos));
			Assert.Equal(1, Game.Player.GetItemCount("ID_525") + Game.Player.GetItemCount("ID_526"));
			Assert.InRange(Game.Player.Experience.GetSkillExperience(SkillType.Miner), 2, 4);
			Vector2i aLamp = aDungeon.GetTilePos2X(Game.Player.Position);
			Assert.Equal("Lamp_ID_301", aDungeon.GetLightSource(aLamp.x, aLamp.y));
			Assert.NotNull(GameObject.Find("Lamp_ID_301"));
			Vector2i aTrace = aDungeon.GetTilePos4X(new Vector2(-20.0f, 0.0f));
			Assert.True(aDungeon.GetTrace(aTrace.x, aTrace.y));
			Game.Feed("action DungeonMap", "wait 5");
			Assert.True(Kernel.FormManager.Get<DungeonMapForm>().GetComponentInChildren<MapMesh>().GetComponentsInChildren<Image>().Length > 2);
			Game.Feed("click DungeonMap/Close", "wait 5");
			Game.Feed(Out);

			Game.ExitToMainMenu();
			Game.StartSavedGame();
			aDungeon = World.EnterDungeon(true);
			Assert.Equal(aRocks - 1, aDungeon.Rocks.Count);
			Assert.Equal("Lamp_ID_301", aDungeon.GetLightSource(aLamp.x, aLamp.y));
			Assert.NotNull(GameObject.Find(string.Format("Trace_{0}_{1}", aTrace.y, aTrace.x)));

			World.Hours(Kernel.GameSession.Dungeons.EarthQuakePeriod);
			Assert.NotEqual(aRocks - 1, aDungeon.Rocks.Count);
			Game.LoadScene(Locations.GetSceneName(Game.Player.HomeLocation), true);
			Assert.Equal(Game.Player.HomeLocation, Game.Player.Location);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J111, J93, J108: the cave boss (the other creatures kept out) keeps the third floor's cave chest locked; the hero goes down
		// three elevators to him, kills him by the held Attack key: his loot goes into the chest, unlocked; back up a floor, the
		// Use key at the chest opens it
		[Fact]
		public void KilledBossOpensTheCaveChest()
		{
			Game.Boot();
			World.WithoutFauna("ID_6004");
			Game.StartNewGame(ActorClass.Warrior);
			Dungeon aDungeon = World.EnterDungeon();
			Chest aChest = Kernel.GameSession.Chests.GetChest(aDungeon.Location, aDungeon.Chests[new Vector2i(6, 3)]);
			Assert.True(aChest.Locked);

			Game.Feed("action MoveLeft 5", "wait 340", "action MoveUp", "wait 90", "action MoveDown", "wait 300", "action MoveLeft 14", "wait 900",
				"action MoveUp", "wait 90", "action MoveDown", "wait 300", "action MoveRight 5", "wait 340", "action MoveLeft 0.1", "wait 10",
				"action MoveUp", "wait 90", "action MoveDown", "wait 300", "action MoveRight 8", "wait 500", "action Attack 10",
				"wait 700");
			Assert.Equal(4, Game.Player.Floor);
			Assert.False(aChest.Locked);
			Assert.Equal(1, aChest.Storage.GetItemCount("ID_601"));
			Game.Feed("action MoveLeft 9.3", "wait 640", "action MoveRight 0.1", "wait 10", "action MoveUp", "wait 90", "action MoveUp", "wait 300",
				"action MoveRight 4.5", "wait 340", "action Use 1", "wait 200");
			Assert.Same(aChest, Kernel.FormManager.Get<ChestsForm>().Chest);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J104, J88: a new world generates its dungeons from the balance with their grids and locked cave chests; the same seed, the same dungeon
		[Fact]
		public void SameSeedGeneratesTheSameDungeon()
		{
			Environment.SetEnvironmentVariable("QUAVETRO_SEED", "7");
			World.Start();
			Location aLocation = Locations.GetCenterDungeon(Game.Player.HomeLocation);
			string aFirst = DungeonFile(aLocation);
			Dungeon aDungeon = Kernel.GameSession.Dungeons.GetDungeon(aLocation);
			Assert.Equal(Dungeon.Type.Dig, aDungeon.DungeonType);
			Assert.Equal(20, aDungeon.Width);
			Assert.Equal(12, aDungeon.Height);
			Assert.NotEmpty(aDungeon.Rocks);
			Assert.NotEmpty(aDungeon.Caves);
			foreach (Vector2i aCave in aDungeon.Caves)
			{
				Assert.True(Kernel.GameSession.Chests.GetChest(aLocation, aDungeon.Chests[aCave]).Locked);
			}
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, aLocation + "RespawnEnemyGrid.txt")));
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, aLocation + "FloraGrid.txt")));
			Assert.NotEmpty(Kernel.GameSession.Fauna.GetGroup(aLocation));

			Game.Shutdown();
			World.Start();
			Assert.Equal(aFirst, DungeonFile(aLocation));
		}

		// J113: the balance loads its stones with the stone grid of each land's location
		[Fact]
		public void BalanceLoadsTheStoneGrids()
		{
			Game.Boot();

			Assert.Equal(24, Kernel.GameBalance.Stones.Get("ID_4001").RespawnTime);
			Assert.Equal(2, Kernel.GameBalance.Stones.GetGrid(Location.Siberia).Count);
			Assert.Equal(new Vector2(10.0f, 0.0f), Kernel.GameBalance.Stones.GetGrid(Location.Forest).GetPoint(1).Position);
		}
	}
}
