using System;
using UnityEngine;
using Xunit;
using Engine.Audio;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.UI.ScenePopupIcons;
using Tests.Players;
using Tests.Support;

namespace Tests.Castle
{
	using Kernel = Quavetro.Game.Kernel;
	using Building = Quavetro.Game.Buildings.Building;

	// A minibuilding's site on the hero's land: its view, time bar and hint icons.
	[Collection("EngineHost")]
	public class BuildingViewTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		private static bool Played(string theClip)
		{
			return Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioPlayer>(), thePlayer => thePlayer.AudioClip != null && thePlayer.AudioClip.name == theClip);
		}

		// J53: the built minibuilding's site hides its stones (the prefab of its level and state is not in Prefabs.xml:
		// no view is drawn); a hit on the site takes the building's Hp
		[Fact]
		public void BuiltMinibuildingHidesItsStonesAndTakesHits()
		{
			Hero.Start();
			BuildingBehaviour aSite = CastleScene.PlaceMinibuilding(BuildingSide.Left, 3.0f);
			Building aBuilding = aSite.Building;

			aBuilding.CreateBuilding(BuildingType.GreenHouse);
			Game.Frames(2);

			Assert.Null(aSite.BuildingObject);
			Assert.False(aSite.stone.gameObject.activeSelf);

			int aHp = aBuilding.Hp;
			Hit aHit = HitPool.AllocateHit(5, EntityType.Creature);
			Assert.True(aSite.GetHit(aHit));
			HitPool.FreeHit(aHit);
			Assert.Equal(aHp - 5, aBuilding.Hp);
		}

		// J54: an accepted build runs the site's time bar (time in hundredths of a second); at its end "end_build" plays
		[Fact]
		public void BuildTimerRunsTheBarThenEnds()
		{
			Hero.Start();
			BuildingBehaviour aSite = CastleScene.PlaceMinibuilding(BuildingSide.Left, 3.0f);

			aSite.button.ShowCraftAnimation(50, 1);
			Game.Frames(2);
			Assert.True(aSite.button.timeBar.isRun);

			Game.Until(() => !aSite.button.timeBar.isRun, "the bar's end", 120);
			Assert.True(Played("end_build"));
		}

		// J59: with hints on, a damaged minibuilding of the hero's land shows its repair icon, not the take one
		[Fact]
		public void DamagedMinibuildingShowsTheRepairHint()
		{
			Hero.Start();
			BuildingBehaviour aSite = CastleScene.PlaceMinibuilding(BuildingSide.Left, 3.0f);
			aSite.Building.CreateBuilding(BuildingType.GreenHouse);
			Kernel.GameSettings.ShowHints = true;

			GameObject aIcons = new GameObject("PopupIcons");
			aIcons.SetActive(false);
			aIcons.transform.SetParent(aSite.transform, false);
			SpriteHint aRepair = new SpriteHint { Type = HintType.Repair, Sprite = new GameObject("Repair").AddComponent<SpriteRenderer>() };
			SpriteHint aTake = new SpriteHint { Type = HintType.Take, Sprite = new GameObject("Take").AddComponent<SpriteRenderer>() };
			BuildingPopupIcons aPopup = aIcons.AddComponent<BuildingPopupIcons>();
			Game.SetField(aPopup, "buildingBehaviour", aSite);
			Game.SetField(aPopup, "spriteHits", new SpriteHint[] { aRepair, aTake });
			aIcons.SetActive(true);

			aSite.Building.Hp = aSite.Building.HpMax / 2;
			Game.Frames(2);

			Assert.True(aRepair.Sprite.gameObject.activeSelf);
			Assert.False(aTake.Sprite.gameObject.activeSelf);
		}

		// J56: the armed castle's tower fires at an aggressive creature in its range (the shipped weapon's: 10 hundredths of a unit): the bullet flies, the creature is hit,
		// the active ammunition cell loses one
		[Fact]
		public void ArmedCastleFiresAtACreatureInRange()
		{
			Player aHero = Hero.Start();
			CastleBehaviour aBehaviour = CastleScene.Place(3.0f);
			Quavetro.Game.Buildings.Castle aCastle = aBehaviour.Castle;
			aCastle.UpCitadelLevel(aHero);
			aCastle.UpWallLevel(aHero);
			aCastle.UpTowerLevel(aHero);
			Quavetro.Game.Settings.ItemRecipe aRecipe = Kernel.GameBalance.Recipes.Get(aCastle.LeftTower.LevelData.WeaponAmmmoId1);
			aCastle.AmmunitionCell1.CreatePack(aRecipe.Id, aRecipe.ProductCount);
			int aAmmo = aCastle.AmmunitionCell1.ItemCount;

			float aX = aBehaviour.transform.Find("[CastleWeaponLeft]").position.x;
			Quavetro.Game.Fauna.Creature aSkeleton = Kernel.GameSession.Fauna.CreateTemporaryTroop(aHero.Location, new Vector2(aX, 0), "ID_2002", 1, Quavetro.Game.Fauna.FaunaManager.TempTroopID).GetCreature(0);
			int aHp = aSkeleton.Hp;

			Game.Until(() => aSkeleton.Hp < aHp, "the tower's shot", 300);
			Assert.True(aSkeleton.Instatiated);
			Assert.Equal(aAmmo - 1, aCastle.AmmunitionCell1.ItemCount);
		}
	}
}
