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

	// The world tests' start: the prefabs of the creatures as the game's designers made them (the plants' levels, dungeon
	// pieces, the trap and the hero's body are their plain descriptions under src/Assets/Resources/Prefabs), then a new
	// game in the hero's first location.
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

		/// <summary>The prefab of a plant's level.</summary>
		public static GameObject PlantLevel(string theName)
		{
			return Game.Prefab(theName);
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
