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

		// The rock nearest to the hero among those in the scene
		private static Rock NearestRock(Dungeon theDungeon)
		{
			Rock aNearest = null;
			foreach (Rock aRock in theDungeon.Rocks)
			{
				if (aRock.Behaviour != null && (aNearest == null || Vector2.Distance(aRock.Position, Game.Player.Position) < Vector2.Distance(aNearest.Position, Game.Player.Position)))
				{
					aNearest = aRock;
				}
			}
			return aNearest;
		}

		// The hero walks to the next elevator down and takes it, until he is on the floor
		private static void DownTo(Dungeon theDungeon, int theFloor)
		{
			DungeonScene aScene = theDungeon.Behaviour.scene;
			for (int i = 0; i < theDungeon.Height && aScene.GetActorFloor(null) < theFloor; i++)
			{
				DungeonDoor aDoor = null;
				foreach (DungeonDoor aNext in UnityEngine.Object.FindObjectsOfType<DungeonDoor>())
				{
					if (aNext.AvailableDown && aNext.TileY >= aScene.GetActorFloor(null) && (aDoor == null || aNext.TileY < aDoor.TileY))
					{
						aDoor = aNext;
					}
				}
				Game.Player.Position = aDoor.transform.position;
				Assert.True(aScene.MoveElevator(aDoor, true));
				Game.Until(() => aScene.GetActorFloor(null) == aDoor.TileY + 1, "the next floor");
				Game.Frames(10);
			}
		}

		// The start door's way up: out to the workshop above
		private static void LeaveDungeon(Dungeon theDungeon)
		{
			DungeonDoor aStart = Array.Find(UnityEngine.Object.FindObjectsOfType<DungeonDoor>(), theDoor => theDoor.Created && theDoor.AvailableUp);
			theDungeon.Behaviour.scene.GеtOutOfDungeon(aStart);
			Game.LoadScene(Locations.GetSceneName(Locations.GetWorkshop(Game.Player.HomeLocation)), true);
		}

		// A passage of the map (a dug run of cells of a floor) over the cell
		private static bool Covers(MapMesh theMap, Image thePassage, Vector2i theCell)
		{
			Vector2 aCell = Game.Field<Vector2>(theMap, "mCellSize");
			RectTransform aMap = (RectTransform)theMap.transform;
			RectTransform aPassage = thePassage.rectTransform;
			float aLeft = aPassage.anchoredPosition.x - aPassage.sizeDelta.x * 0.5f + aMap.pivot.x * aMap.sizeDelta.x;
			int aRow = (int)Math.Floor(((1.0f - aMap.pivot.y) * aMap.sizeDelta.y - aPassage.anchoredPosition.y) / aCell.y);
			float aX = (theCell.x + 0.5f) * aCell.x;
			return aRow == theCell.y && aLeft < aX && aX < aLeft + aPassage.sizeDelta.x;
		}

		// The hero digs the rock with his blows
		private static void Dig(Rock theRock)
		{
			for (int i = 0; i < 200 && theRock.Hp > 0; i++)
			{
				Game.Player.Hit(theRock);
				Game.Frames(1);
			}
			Assert.Equal(0, theRock.Hp);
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

		// J107: the hero enters the dungeon: its tiles, doors and rocks are built around his floor, the far floors are not
		[Fact]
		public void HeroEntersTheDungeon()
		{
			World.Start();
			Dungeon aDungeon = World.EnterDungeon();

			Assert.Equal(aDungeon.Location, Game.Player.Location);
			Assert.Same(aDungeon.Behaviour, Kernel.GameSession.Dungeons.Behaviour);
			int aFloor = Game.Player.Floor;
			Assert.NotNull(GameObject.Find(string.Format("0_{0}", aFloor)));
			Assert.Null(GameObject.Find(string.Format("0_{0}", aFloor + 3)));
			Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<DungeonDoor>());
			Assert.NotNull(NearestRock(aDungeon));
		}

		// J109: a rock dug by the hero falls: its ore into his bags, Miner experience, the rock gone from the dungeon
		[Fact]
		public void DugRockGivesItsOre()
		{
			World.Start();
			Dungeon aDungeon = World.EnterDungeon();
			Rock aRock = NearestRock(aDungeon);
			int aOre = Game.Player.GetItemCount("ID_525") + Game.Player.GetItemCount("ID_526");

			Dig(aRock);

			Assert.Equal(aOre + 1, Game.Player.GetItemCount("ID_525") + Game.Player.GetItemCount("ID_526"));
			Assert.InRange(Game.Player.Experience.GetSkillExperience(SkillType.Miner), 2, 4);
			Assert.Null(aDungeon.GetRock(aRock.TilePos));
			Game.Until(() => aRock.Behaviour == null, "the rock's fall");
		}

		// J108: the elevator of a door takes the hero a floor down; the start door takes him out to the workshop above
		[Fact]
		public void ElevatorMovesTheHeroBetweenFloors()
		{
			World.Start();
			Dungeon aDungeon = World.EnterDungeon();
			DungeonScene aScene = aDungeon.Behaviour.scene;
			DungeonDoor aDoor = Array.Find(UnityEngine.Object.FindObjectsOfType<DungeonDoor>(), theDoor => theDoor.AvailableDown);
			Game.Player.Position = aDoor.transform.position;
			int aFloor = aScene.GetActorFloor(null);

			// up into the doorway, then down
			EngineHost.Feed("action MoveUp");
			Game.Frames(90);
			EngineHost.Feed("action MoveDown");
			Game.Frames(240);

			Assert.Equal(aFloor + 1, aScene.GetActorFloor(null));
			Assert.Equal(aFloor + 1, aDungeon.GetFloor(Game.Player.Position));

			LeaveDungeon(aDungeon);
			Assert.Equal(Locations.GetWorkshop(Game.Player.HomeLocation), Game.Player.Location);
		}

		// J110: a lamp the hero uses lights his tile; his steps leave traces
		[Fact]
		public void LampLightsTheHerosTile()
		{
			World.Start();
			Dungeon aDungeon = World.EnterDungeon();
			Game.Player.GivePrize("ID_301", 1, 0);
			Cell aLamp = Game.Player.Find<Item>(theItem => theItem.Id == "ID_301");
			Vector2i aTile = aDungeon.GetTilePos2X(Game.Player.Position);

			Assert.True(Game.Player.UseCell(aLamp));

			Assert.Equal("Lamp_ID_301", aDungeon.GetLightSource(aTile.x, aTile.y));
			Assert.NotNull(GameObject.Find("Lamp_ID_301"));
			Assert.Equal(0, Game.Player.GetItemCount("ID_301"));
		}

		// J111, J93: the cave's boss keeps its chest locked; killed, he unlocks it with his loot; the hero opens the chest
		[Fact]
		public void KilledBossOpensTheCaveChest()
		{
			World.Start();
			Dungeon aDungeon = World.EnterDungeon();
			Quavetro.Game.Fauna.Creature aBoss = null;
			foreach (Quavetro.Game.Fauna.Troop aTroop in Kernel.GameSession.Fauna.GetGroup(aDungeon.Location))
			{
				if (aTroop.Count > 0 && aTroop.GetCreature(0).Boss)
				{
					aBoss = aTroop.GetCreature(0);
				}
			}
			Game.Until(() => aBoss.Instatiated, "the boss in the scene");
			DownTo(aDungeon, aBoss.DungeonFloor - 2);
			Chest aChest = Kernel.GameSession.Chests.GetChest(aDungeon.Location, aBoss.ChestId);
			Assert.True(aChest.Locked);

			for (int i = 0; i < 100 && !aBoss.Dead; i++)
			{
				Game.Player.Hit(aBoss);
				Game.Frames(2);
			}

			Assert.True(aBoss.Dead);
			Assert.False(aChest.Locked);
			Assert.Equal(1, aChest.Storage.GetItemCount("ID_601"));
			CaveChest aCaveChest = null;
			foreach (Vector2i aTile in aDungeon.Caves)
			{
				GameObject aCave;
				if (aDungeon.Behaviour.TryGetCaveObject(aTile.x, aTile.y, out aCave) && aCave.GetComponent<CaveBehaviour>().chest.Chest == aChest)
				{
					aCaveChest = aCave.GetComponent<CaveBehaviour>().chest;
				}
			}
			Assert.True(aCaveChest.chest.PostAction());
			Game.Frames(2);
			Assert.Same(aChest, Kernel.FormManager.Get<Quavetro.Game.UI.Forms.ChestsForm>().Chest);
		}

		// J112: the dungeon map the HUD opens shows the cells the hero dug out
		[Fact]
		public void DungeonMapShowsTheDugCells()
		{
			World.Start();
			// the map form's prefab: the scroll view's content is the map
			GameObject aPrefab = Resources.Load<GameObject>(Engine.UI.FormManager.FormPath + "/" + Quavetro.Game.UI.Forms.DungeonMapForm.PrefabName);
			ScrollRect aScroll = aPrefab.AddComponent<Quavetro.Game.UI.Forms.DungeonMapForm>().GetComponentInChildren<ScrollRect>();
			GameObject aContent = new GameObject("Content", typeof(RectTransform));
			aContent.transform.SetParent(aScroll.transform);
			aContent.AddComponent<MapMesh>();
			aScroll.content = (RectTransform)aContent.transform;
			Dungeon aDungeon = World.EnterDungeon();
			Rock aRock = NearestRock(aDungeon);
			Dig(aRock);

			Kernel.FormManager.Get<Quavetro.Game.UI.Forms.GameForm>().PressDungeonMapButton();
			Game.Frames(2);

			MapMesh aMap = Kernel.FormManager.Get<Quavetro.Game.UI.Forms.DungeonMapForm>().GetComponentInChildren<MapMesh>();
			Assert.Contains(aMap.GetComponentsInChildren<Image>(), thePassage => Covers(aMap, thePassage, aRock.TilePos));
		}

		// J105: the dungeon is saved with the world (its dug rocks, lamps and traces) and loads back the same
		[Fact]
		public void DungeonIsSavedWithTheWorldAndLoadsBack()
		{
			World.Start();
			Dungeon aDungeon = World.EnterDungeon();
			Rock aRock = NearestRock(aDungeon);
			Dig(aRock);
			Game.Player.GivePrize("ID_301", 1, 0);
			Assert.True(Game.Player.UseCell(Game.Player.Find<Item>(theItem => theItem.Id == "ID_301")));
			Vector2i aLamp = aDungeon.GetTilePos2X(Game.Player.Position);
			aDungeon.Behaviour.LeaveTrace(new Vector2i(1, 1));
			int aRocks = aDungeon.Rocks.Count;
			LeaveDungeon(aDungeon);

			Game.ExitToMainMenu();
			Game.StartSavedGame();
			aDungeon = World.EnterDungeon();

			Assert.Equal(aRocks, aDungeon.Rocks.Count);
			Assert.Null(aDungeon.GetRock(aRock.TilePos));
			Assert.Equal("Lamp_ID_301", aDungeon.GetLightSource(aLamp.x, aLamp.y));
			Assert.True(aDungeon.GetTrace(1, 1));
			Assert.NotNull(GameObject.Find("Trace_1_1"));
		}

		// J106: after its period of hours an earthquake, warned an hour before, refills the rocks and sends the hero in a dungeon home
		[Fact]
		public void EarthquakeRefillsTheRocksAndSendsTheHeroHome()
		{
			World.Start();
			Dungeon aDungeon = World.EnterDungeon();
			Rock aRock = NearestRock(aDungeon);
			Dig(aRock);
			DungeonManager aDungeons = Kernel.GameSession.Dungeons;

			aDungeons.HourUpdate(aDungeons.EarthQuakePeriod - 1);
			Assert.True(aDungeons.IsEarthQuakeWarning);
			aDungeons.HourUpdate(1);
			Assert.False(aDungeons.IsEarthQuakeWarning);
			Game.Frames(10);

			Assert.NotNull(aDungeon.GetRock(aRock.TilePos));
			Game.LoadScene(Locations.GetSceneName(Game.Player.HomeLocation), true);
			Assert.Equal(Game.Player.HomeLocation, Game.Player.Location);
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

		// J98: the generator's firefly swarms light the dungeon: their fireflies fly about inside the swarm's area
		[Fact]
		public void FirefliesFlyInTheirSwarm()
		{
			World.Start();
			World.EnterDungeon();
			// one of the dungeon's light sources (the generator places them at random)
			Kernel.GameSession.Dungeons.Behaviour.CreateLightSource(1, 1, "FireflySwarm");
			Quavetro.Game.Fauna.FireflySwarmBehaviour aSwarm = UnityEngine.Object.FindObjectOfType<Quavetro.Game.Fauna.FireflySwarmBehaviour>();
			Quavetro.Game.Fauna.FireflyBehaviour[] aFireflies = aSwarm.GetComponentsInChildren<Quavetro.Game.Fauna.FireflyBehaviour>();
			Assert.InRange(aFireflies.Length, Kernel.GameBalance.FaunaOther.FireflySwarm.Count.Min, Kernel.GameBalance.FaunaOther.FireflySwarm.Count.Max);
			Vector3 aStart = aFireflies[0].transform.position;

			Game.Frames(60);

			Assert.NotEqual(aStart, aFireflies[0].transform.position);
			Assert.True(aSwarm.GetComponent<Collider2D>().OverlapPoint(aFireflies[0].transform.position));
		}
	}
}
