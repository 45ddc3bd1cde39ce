using Quavetro.Game.Actors;
using Tests.Support;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// The world tests' start: a new game in the hero's first location (Siberia, the hero at x 0; the creatures, plants' levels,
	// dungeon pieces and the hero's body are their plain descriptions under src/Assets/Resources/Prefabs), and the input lines
	// of the scenes' objects and the hero's ways that the world jobs share (README "World jobs").
	public static class World
	{
		/** Left to the wolf pack of x -20 (it comes at the hero and bites), the Attack key held on it. */
		public static readonly string[] WolfFight = { "action MoveLeft 3.5", "wait 480", "action Attack 10" };

		/** In Siberia's workshop (up Siberia's door, tests/Castle/CastleScene.cs ToWorkshop), its dungeon door at x 2 down into the
		    land's dungeon (CDSiberia): the dungeon scene's object holds its settings (the hero shown at the start door, x 0 of the
		    first floor, coming from the workshop). */
		public static readonly string[] Down =
		{
			"place Workshop 0 0 WorkshopScene", "set dungeonDoor: Door", "set dungeonDoor: GameObject.tag = door", "set dungeonDoor: GameObject.layer = 9",
			"set dungeonDoor: BoxCollider2D", "set dungeonDoor: Transform.localPosition = 2, 0", "wait 5", "action MoveRight 0.6", "wait 60", "action MoveUp", "wait 300",
			"place DungeonScene 0 0 DungeonScene", "set SceneSettings", "set SceneSettings.showGamePerson = true", "set SceneSettings.startPlayerPosition[1] = 0, 0",
			"set SceneSettings.ruleName[0] = WorkshopSiberia", "set SceneSettings.ruleResult[0] = 0", "wait 300"
		};

		/** From the first floor's start door west to its elevator (seed 1), into it and down a floor. */
		public static readonly string[] Elevator = { "action MoveLeft 5.1", "wait 400", "action MoveUp", "wait 90", "action MoveDown", "wait 240" };

		public static void Start()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
		}

		/// <summary>From the start in Siberia, (or its workshop) the hero goes down into its dungeon by the lines of the workshop's door (Down).</summary>
		public static Quavetro.Game.Dungeons.Dungeon EnterDungeon(bool theInWorkshop = false)
		{
			if (!theInWorkshop)
			{
				Game.Feed(Tests.Castle.CastleScene.ToWorkshop);
			}
			Game.Feed(Down);
			Game.Until(() => !Kernel.SceneLoader.IsBusy, "the dungeon loaded", 3000);
			return Kernel.GameSession.Dungeons.GetDungeon(Game.Player.Location);
		}

		/// <summary>Game hours pass, one by one (the state where play would take long).</summary>
		public static void Hours(int theHours)
		{
			for (int i = 0; i < theHours; i++)
			{
				Kernel.GameSession.GameTimer.Update(Kernel.GameSession.GameTimer.HourLength);
				Game.Frames(3);
			}
		}

		/// <summary>After the boot, the starting state of a test that the lands' fauna would disturb (the scenes' start points are
		/// not written: the hero appears on a wolf pack's spawn point): the new world's lands and dungeons get no troops (but theKeptTroop).</summary>
		public static void WithoutFauna(string theKeptTroop = null)
		{
			foreach (Quavetro.Game.Settings.FaunaGroup aGroup in Kernel.GameBalance.Fauna)
			{
				aGroup.Troops.RemoveAll(theTroop => theTroop != theKeptTroop);
			}
		}
	}
}
