using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Castle
{
	using Kernel = Quavetro.Game.Kernel;

	// The castle of the hero's land, used by its button (scene objects and presses by input lines).
	[Collection("EngineHost")]
	public class CastleTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// The castle's button, the part's menu item and the build panel's button
		private static void Build(string thePart)
		{
			Game.Feed(CastleScene.Use);
			Game.Feed("click Castle/" + thePart, "wait 2", "click mBuildPanel/mBuildButton", "wait 200");
		}

		// J55, J57: citadel, wall and tower built from the bags (money, the part views by place, material, level and state under the
		// castle); on the horde night (the state it starts from) the horde's skeleton passes the hero and hits the castle till its
		// repair hint shows (the citadel's view of that state), the hero kills it and repairs the castle; ammunition crafted into the castle's cell
		[Fact]
		public void CastleIsBuiltHitRepairedAndArmed()
		{
			Game.Boot();
			Tests.World.World.WithoutFauna("ID_4000");
			Game.StartNewGame(ActorClass.Warrior);
			Player aHero = Game.Player;
			aHero.Inventory.AddItemToBags("ID_10", 30);
			Game.Feed(CastleScene.Castle);
			CastleBehaviour aBehaviour = UnityEngine.Object.FindObjectOfType<CastleBehaviour>();
			Quavetro.Game.Buildings.Castle aCastle = aBehaviour.Castle;

			Build("Citadel");
			Assert.Equal(1, aCastle.Citadel.Level);
			Assert.Equal(27, aHero.Inventory.GetItemCount("ID_10"));
			Assert.Equal(90, aHero.Money);
			Assert.Contains("Add to achievment ID_6022", Game.Log);
			GameObject aCitadel = aCastle.Citadel.GameObject;
			Assert.Equal("WC_1_100", aCitadel.name);
			Assert.Equal("Buildings", aCitadel.tag);
			Assert.NotNull(aCitadel.GetComponent<CastleTrigger>());

			Build("Wall");
			Build("Tower");
			Assert.Equal("WWL_1_100", aCastle.LeftWall.GameObject.name);
			Assert.Equal("WTL_1_100", aCastle.LeftTower.GameObject.name);

			Tests.World.GameLogicTests.To(Kernel.GameBalance.Different.HordePeriod, Kernel.GameSession.GameTimer.DayHourCount);
			Game.Feed("action MoveLeft 1.2", "wait 200");
			GameObject aHint = aBehaviour.transform.Find("Icons/Repair").gameObject;
			Game.Until(() => aHint.activeSelf, "the skeleton's blows at the castle", 6000);
			Assert.Equal("WC_1_90", aCastle.Citadel.GameObject.name);
			Game.Feed("action MoveRight 2", "wait 200", "action Attack 10");
			Game.Until(() => Kernel.GameSession.Statistics.KillCount(aHero.HomeLand, Quavetro.Game.Settings.CreatureType.Skeleton) == 1, "the skeleton killed", 1200);

			// the siege over (no blow for 10 s), the repair
			Game.Feed("wait 600");
			Game.Feed(CastleScene.Use);
			Game.Feed("click Castle/Repair", "wait 2", "click mRepairPanel/mBuildButton", "wait 200");
			Assert.Equal(aCastle.HpMax, aCastle.Hp);
			Assert.False(aHint.activeSelf);

			int aWood = aHero.Inventory.GetItemCount("ID_10");
			Game.Feed(CastleScene.Use);
			Game.Feed("click Castle/Ammunition1", "wait 2", "click mAmmunitionPanel/mCraftButton", "wait 2");
			Assert.Equal(aCastle.LeftTower.LevelData.WeaponAmmmoId1, aCastle.AmmunitionCell1.ItemId);
			Assert.True(aHero.Inventory.GetItemCount("ID_10") < aWood);
			// J57: the panel's note (shown while the materials are short) in words
			Quavetro.Game.UI.Castle.CastleAmmunitionPanel aPanel = Game.Field<Quavetro.Game.UI.Castle.CastleAmmunitionPanel>(Kernel.FormManager.Get<Quavetro.Game.UI.Forms.CastleForm>(), "mAmmunitionPanel");
			Assert.Equal("Not enough materials for the ammunition.", Game.Field<Engine.UI.TextLabel>(aPanel, "mTextLabel").Text);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J56, J70: the citadel is built with the hero's timed "collect" action; with its tower armed, a creature raiding the land
		// within the tower's range is shot at, an ammunition spent a shot (the land's wolves kept out: their pack of x 20 wanders into range)
		[Fact]
		public void CastleDefenceFiresAtARaider()
		{
			Tests.Players.Hero.Start(ActorClass.Valkyrie);
			Game.Player.Inventory.AddItemToBags("ID_10", 30);
			Game.Feed(CastleScene.Castle);
			Quavetro.Game.Buildings.Castle aCastle = UnityEngine.Object.FindObjectOfType<CastleBehaviour>().Castle;
			Game.Feed(CastleScene.Use);
			Game.Feed("click Castle/Citadel", "wait 2", "click mBuildPanel/mBuildButton", "wait 30");
			Assert.Equal(Quavetro.Game.Actors.ActorAnimator.AnimationId.collect, Game.Player.Behaviour.Animator.CurrentAnimationId);
			Game.Feed("wait 170");
			Build("Wall");
			Build("Tower");
			Game.Feed(CastleScene.Use);
			Game.Feed("click Castle/Ammunition1", "wait 2", "click mAmmunitionPanel/mCraftButton", "wait 2", "action MoveLeft 3", "wait 200");
			int aAmmunition = aCastle.AmmunitionCell1.ItemCount;

			Tests.Players.CombatTests.Spawn("ID_2002", 5.0f);
			Game.Until(() => aCastle.AmmunitionCell1.ItemCount < aAmmunition, "the tower's shot", 600);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
