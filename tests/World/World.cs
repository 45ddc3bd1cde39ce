using UnityEngine;
using UnityEngine.SceneManagement;
using Quavetro.Game.Base;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Scenes;
using Quavetro.Game.Actors;
using Tests.Support;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// The world tests' start: a new game in the hero's first location (the creatures, plants' levels, dungeon pieces,
	// the trap and the hero's body are their plain descriptions under src/Assets/Resources/Prefabs).
	public static class World
	{
		public static void Start()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
		}

		/// <summary>The hero goes down into the dungeon of his land, its scene object (the dungeon scene's settings: the hero at the portal tile) placed</summary>
		public static Dungeon EnterDungeon()
		{
			Location aLocation = Locations.GetCenterDungeon(Game.Player.HomeLocation);
			Kernel.SceneLoader.SwitchToScene(aLocation);
			Game.Until(() => SceneManager.GetActiveScene().name == Locations.GetSceneName(aLocation), "the dungeon scene");
			GameObject aScene = new GameObject("DungeonScene");
			aScene.SetActive(false);
			aScene.AddComponent<DungeonScene>();
			SceneSettings aSettings = aScene.AddComponent<SceneSettings>();
			aSettings.showGamePerson = true;
			aSettings.startPlayerPosition = new Vector2[2];
			aSettings.ruleName = new string[] { Locations.GetName(Game.Player.HomeLocation) };
			aSettings.ruleResult = new int[] { 1 };
			aScene.SetActive(true);
			Game.Until(() => !Kernel.SceneLoader.IsBusy, "the dungeon loaded", 3000);
			return Kernel.GameSession.Dungeons.GetDungeon(aLocation);
		}

		/// <summary>After the boot, the starting state of a test that the lands' fauna would disturb (the scenes' start points are
		/// not written: the hero appears on a wolf pack's spawn point): the new world's lands and dungeons get no troops.</summary>
		public static void WithoutFauna()
		{
			foreach (Quavetro.Game.Settings.FaunaGroup aGroup in Kernel.GameBalance.Fauna)
			{
				aGroup.Troops.Clear();
			}
		}
	}
}
