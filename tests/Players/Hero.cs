using System.Reflection;
using UnityEngine;
using Spine;
using Spine.Unity;
using Quavetro.Game.Actors;
using Quavetro.Game.Bot;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Players
{
	using Animation = Spine.Animation;

	// The pawns as the game's designers made them: the hero's "Player" prefab and the bots' "PlayerComputer"
	// (body, mover, animator with its Spine animation names, skeleton whose exported strikes fire "hit";
	// the hero's controller and behaviour, the bot's scene AI); then a new game with the hero in his first location.
	public static class Hero
	{
		// The strikes whose exported animation fires "hit" halfway
		private static readonly ActorAnimator.AnimationId[] sStrikes =
		{
			ActorAnimator.AnimationId.attackTopDown, ActorAnimator.AnimationId.attackDownTop, ActorAnimator.AnimationId.trustInAttack,
			ActorAnimator.AnimationId.footFrontKick, ActorAnimator.AnimationId.shieldKick, ActorAnimator.AnimationId.headKick,
			ActorAnimator.AnimationId.footballKick, ActorAnimator.AnimationId.axeKickOneHand, ActorAnimator.AnimationId.axeKickTwoHand,
			ActorAnimator.AnimationId.pickAxeBlowWall, ActorAnimator.AnimationId.pickAxeBlowFloor
		};

		public static Player Player
		{
			get { return Game.Player; }
		}

		public static PlayerController Controller
		{
			get { return Game.Player.Behaviour.Controller; }
		}

		/// <summary>Boot, the hero's prefab (and theOtherPrefabs), a new game in his first location.</summary>
		public static Player Start(ActorClass theClass = ActorClass.Warrior, System.Action theOtherPrefabs = null, System.Action<WorldSettingsDialog> theWorldSettings = null)
		{
			Game.Boot();
			Prefab();
			SoulPrefab();
			BotPrefab();
			if (theOtherPrefabs != null)
			{
				theOtherPrefabs();
			}
			Game.StartNewGame(theClass, theWorldSettings);
			return Game.Player;
		}

		public static GameObject Prefab()
		{
			GameObject aPrefab = Game.Prefab("Player");
			Pawn(aPrefab);
			Part<PlayerController>(aPrefab);
			Part<PlayerBehaviour>(aPrefab);
			return aPrefab;
		}

		/// <summary>The hero's soul after death: mover, controller and behaviour, a skeleton of its idle and run.</summary>
		public static GameObject SoulPrefab()
		{
			GameObject aPrefab = Game.Prefab("PlayerSoul");
			if (aPrefab.GetComponent<SoulBehaviour>() == null)
			{
				aPrefab.AddComponent<Rigidbody2D>();
				Child(aPrefab, "Skeleton").AddComponent<SkeletonAnimation>();
				SoulBehaviour aSoul = aPrefab.AddComponent<SoulBehaviour>();
				aSoul.SoulMover = aPrefab.AddComponent<SoulMover>();
				aSoul.controller = aPrefab.AddComponent<SoulController>();
				aSoul.nameIdleAnimation = "idle";
				aSoul.nameRunAnimation = "run";
			}
			return aPrefab;
		}

		/// <summary>The bots' prefab: the pawn's body with the scene AI, its trigger, bound and handler.</summary>
		public static GameObject BotPrefab()
		{
			GameObject aPrefab = Game.Prefab("PlayerComputer");
			Pawn(aPrefab);
			if (aPrefab.GetComponent<BotBehaviour>() == null)
			{
				GameObject aTrigger = Child(aPrefab, "Trigger");
				aTrigger.AddComponent<CircleCollider2D>();
				aTrigger.AddComponent<BotTrigger>();
				Child(aPrefab, "Bound").AddComponent<BotBound>();
				Child(aPrefab, "Handler").AddComponent<BotHandler>();
				aPrefab.AddComponent<Quavetro.Game.Bot.BotAi>();
				aPrefab.AddComponent<BotBehaviour>();
			}
			return aPrefab;
		}

		// A pawn's body (the parts its prefab lacks): collider, health, mover, the animator with its Spine
		// animation names and the skeleton whose exported strikes fire "hit"
		private static void Pawn(GameObject thePrefab)
		{
			thePrefab.tag = "Pawn";
			Part<Rigidbody2D>(thePrefab);
			if (thePrefab.GetComponent<Collider2D>() == null)
			{
				thePrefab.AddComponent<BoxCollider2D>();
			}
			Part<HpOwner>(thePrefab);
			if (thePrefab.GetComponent<ActorMover>() == null)
			{
				thePrefab.AddComponent<PlayerMover>();
			}
			ActorAnimator aAnimator = Part<ActorAnimator>(thePrefab);
			foreach (FieldInfo aField in typeof(ActorAnimator).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			{
				SpineAnimation aName = aField.GetCustomAttribute<SpineAnimation>();
				if (aName != null)
				{
					aField.SetValue(aAnimator, AnimationName(aName.dataField));
				}
			}

			SkeletonAnimation aSkeleton = thePrefab.GetComponentInChildren<SkeletonAnimation>(true);
			if (aSkeleton == null)
			{
				aSkeleton = Child(thePrefab, "Skeleton").AddComponent<SkeletonAnimation>();
			}
			if (aSkeleton.skeletonDataAsset != null)
			{
				return;
			}
			SkeletonDataAsset aAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			SkeletonData aData = aAsset.GetSkeletonData(true);
			string[] aNames = aAnimator.InitializeAnimationNames();
			foreach (ActorAnimator.AnimationId aStrike in sStrikes)
			{
				EventTimeline aEvents = new EventTimeline(1);
				aEvents.SetFrame(0, new Spine.Event(0.5f, new EventData("hit")));
				ExposedList<Timeline> aTimelines = new ExposedList<Timeline>();
				aTimelines.Add(aEvents);
				aData.Animations.Add(new Animation(aNames[(int)aStrike], aTimelines, SkeletonData.DefaultAnimationDuration));
			}
			aSkeleton.skeletonDataAsset = aAsset;
		}

		private static T Part<T>(GameObject theObject) where T : Component
		{
			T aPart = theObject.GetComponent<T>();
			return aPart != null ? aPart : theObject.AddComponent<T>();
		}

		private static GameObject Child(GameObject theParent, string theName)
		{
			GameObject aChild = new GameObject(theName);
			aChild.transform.SetParent(theParent.transform, false);
			return aChild;
		}

		// "Fighting Idle" -> "fighting_idle"
		private static string AnimationName(string theTitle)
		{
			return theTitle.Replace(' ', '_').ToLowerInvariant();
		}
	}
}
