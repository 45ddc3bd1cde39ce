using UnityEngine;
using UnityEngine.SceneManagement;
using Quavetro.Game.Base;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Entities;
using Quavetro.Game.Scenes;
using Quavetro.Game.Traps;
using Quavetro.Game.Actors;
using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Spine.Unity;
using Tests.Support;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// The world tests' start: the prefabs of the creatures, plants' levels, dungeon pieces, the trap and the hero's body
	// (the one the creatures hit, tagged "Pawn") as the game's designers made them, then a new game in the hero's first location.
	public static class World
	{
		public static void Start()
		{
			Game.Boot();
			Creature("Wolf");
			Creature("Skeleton");
			Creature("Spider");
			Creature("Rabbit");
			Creature("SpiderBoss");
			Creature("Beggar", true);
			foreach (string aPlant in new string[] { "Tree_1", "Tree_2", "TreeWizen_1", "TreeWizen_2", "Bush_1", "Bush_2", "BushWizen_1", "BushWizen_2" })
			{
				PlantLevel(aPlant);
			}
			DungeonPrefabs();
			Game.Prefab("Loot_ID_401").AddComponent<TrapBehaviour>();
			// the hero's body the creatures find and hit (the rest of his prefab: Game)
			GameObject aHero = Game.Prefab("Player");
			aHero.tag = "Pawn";
			aHero.AddComponent<HpOwner>();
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

		// The dungeon's prefabs that hold components: doors, rocks, caves with their chest, firefly swarms (an area) and their fireflies
		private static void DungeonPrefabs()
		{
			GameObject aDoor = Game.Prefab("DOUR_1");
			aDoor.AddComponent<BoxCollider2D>();
			aDoor.AddComponent<DungeonDoor>();
			aDoor.transform.Find("mClosedDoor").gameObject.AddComponent<SpriteRenderer>();
			aDoor.transform.Find("mOpenedDoor").gameObject.AddComponent<SpriteRenderer>();
			GameObject aRock = Game.Prefab("Rock");
			aRock.AddComponent<BoxCollider2D>();
			aRock.AddComponent<RockBehaviour>();
			for (int i = 1; i <= 3; i++)
			{
				Game.Prefab("Cave_" + i).AddComponent<CaveBehaviour>();
			}
			GameObject aSwarm = Game.Prefab("FireflySwarm");
			aSwarm.AddComponent<BoxCollider2D>().size = new Vector2(4.0f, 3.0f);
			aSwarm.AddComponent<FireflySwarmBehaviour>();
			Game.Prefab("[E]Firefly").AddComponent<Mover2>();
			Game.Prefab("[E]Firefly").AddComponent<FireflyBehaviour>();
		}

		/// <summary>The prefab of a plant's level: a collider and its Spine skeleton.</summary>
		public static GameObject PlantLevel(string theName)
		{
			GameObject aPrefab = Game.Prefab(theName);
			aPrefab.AddComponent<BoxCollider2D>();
			GameObject aSkeleton = new GameObject("Skeleton");
			aSkeleton.transform.SetParent(aPrefab.transform);
			aSkeleton.AddComponent<SkeletonAnimation>().skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			return aPrefab;
		}

		/// <summary>The "[E]" prefab of a creature (an NPC's: its behaviour and talk trigger): body, behaviour, hit body, a Spine skeleton with its bound and trigger, the animations its AI plays.</summary>
		public static GameObject Creature(string theName, bool theNpc = false)
		{
			GameObject aPrefab = Game.Prefab("[E]" + theName);
			aPrefab.AddComponent<Rigidbody2D>();
			aPrefab.AddComponent<BoxCollider2D>();
			CreatureBehaviour aBehaviour = theNpc ? aPrefab.AddComponent<NpcBehaviour>() : aPrefab.AddComponent<CreatureBehaviour>();
			aPrefab.AddComponent<HpOwner>();
			GameObject aSkeleton = new GameObject("Skeleton");
			aSkeleton.transform.SetParent(aPrefab.transform);
			SkeletonAnimation aAnimation = aSkeleton.AddComponent<SkeletonAnimation>();
			GameObject aBound = new GameObject("Bound");
			aBound.transform.SetParent(aSkeleton.transform);
			aBound.AddComponent<CreatureCollisionDetector>();
			GameObject aTrigger = new GameObject("Trigger");
			aTrigger.transform.SetParent(aSkeleton.transform);
			aTrigger.AddComponent<CircleCollider2D>();
			if (theNpc)
			{
				aTrigger.AddComponent<NpcTrigger>();
			}
			else
			{
				aTrigger.AddComponent<CreatureTrigger>();
			}
			aBehaviour.animator.anim = aAnimation;
			aBehaviour.animator.runAnimaton = new string[] { "run" };
			aBehaviour.animator.idleAnimaton = new string[] { "idle" };
			aBehaviour.animator.attackAnimation = new string[] { "attack" };
			aBehaviour.animator.hitAnimation = new string[] { "hit" };
			aBehaviour.animator.waitAnimation = "wait";
			aBehaviour.animator.dieAnimation = "death";
			return aPrefab;
		}
	}
}
