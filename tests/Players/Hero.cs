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

	// The pawns' skeletons as the designers exported them (the prefabs "Player" and "PlayerComputer" are their plain
	// descriptions under src/Assets/Resources/Prefabs; the Spine data is art): the strikes fire "hit"; then a new game
	// with the hero in his first location.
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
			Skeleton(aPrefab);
			return aPrefab;
		}

		/// <summary>The bots' prefab.</summary>
		public static GameObject BotPrefab()
		{
			GameObject aPrefab = Game.Prefab("PlayerComputer");
			Skeleton(aPrefab);
			return aPrefab;
		}

		// The pawn's skeleton data: its exported strikes fire "hit" halfway
		private static void Skeleton(GameObject thePrefab)
		{
			SkeletonAnimation aSkeleton = thePrefab.GetComponentInChildren<SkeletonAnimation>(true);
			if (aSkeleton.skeletonDataAsset != null)
			{
				return;
			}
			SkeletonDataAsset aAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			SkeletonData aData = aAsset.GetSkeletonData(true);
			string[] aNames = thePrefab.GetComponent<ActorAnimator>().InitializeAnimationNames();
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
	}
}
