using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Castle;
using Quavetro.Game.UI.Forms;
using Tests.Players;
using Tests.Support;

namespace Tests.Castle
{
	// J55: the castle's button opens the castle form; a part is built, repaired, armed from the hero's bags.
	[Collection("EngineHost")]
	public class CastleTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		private static void Give(Recipe theRecipe)
		{
			foreach (Ingredient aIngredient in theRecipe)
			{
				Hero.Player.Inventory.AddItemToBags(aIngredient.ItemId, aIngredient.ItemCount);
			}
		}

		[Fact]
		public void CastlePartIsBuiltWithTheRecipeTakenFromTheHero()
		{
			Player aHero = Hero.Start();
			Quavetro.Game.Buildings.Castle aCastle = CastleScene.Place(3.0f).Castle;
			Recipe aRecipe = aCastle.Data.GetLevelRecipe(CastlePartType.Citadel, 1);
			Give(aRecipe);
			int aMoney = aHero.Money;

			CastleForm aForm = CastleScene.Open();
			aForm.SelectMenuItem(aForm.GetMenuItem(CastleForm.MenuItems.Citadel));
			Game.Frames(1);
			Assert.Equal(CastlePartType.Citadel, aForm.BuildPanel.PartType);
			aForm.PressBuild();
			Game.Until(() => aHero.Behaviour.Animator.CurrentAnimationId == Quavetro.Game.Actors.ActorAnimator.AnimationId.collect, "building animation");

			Assert.Equal(CastlePartMaterial.Wood, aCastle.Citadel.Material);
			Assert.Equal(1, aCastle.Citadel.Level);
			Assert.Equal(0, aHero.Inventory.GetItemCount(aRecipe[0].ItemId));
			Assert.Equal(aMoney - aRecipe.Cost, aHero.Money);
			Assert.Contains("Add to achievment ID_6022", Game.Log);
		}

		[Fact]
		public void BuildWithoutTheResourcesIsRefused()
		{
			Hero.Start();
			CastleScene.Place(3.0f);

			CastleForm aForm = CastleScene.Open();
			aForm.SelectMenuItem(aForm.GetMenuItem(CastleForm.MenuItems.Citadel));
			Game.Frames(1);

			GameObject aBuildButton = Game.Field<UnityEngine.UI.Button>(aForm.BuildPanel, "mBuildButton").gameObject;
			Assert.False(aBuildButton.activeSelf);
		}

		[Fact]
		public void DamagedCastleIsRepaired()
		{
			Player aHero = Hero.Start();
			Quavetro.Game.Buildings.Castle aCastle = CastleScene.Place(3.0f).Castle;
			aCastle.UpCitadelLevel(aHero);
			aCastle.Hp = aCastle.HpMax / 2;
			Recipe aRecipe = aCastle.GetRepairRecipe();
			Assert.NotEmpty(aRecipe);
			Give(aRecipe);

			CastleForm aForm = CastleScene.Open();
			Assert.True(aForm.GetMenuItem(CastleForm.MenuItems.Repair).gameObject.activeSelf);
			aForm.SelectMenuItem(aForm.GetMenuItem(CastleForm.MenuItems.Repair));
			aForm.PressRepair();
			Game.Frames(2);

			Assert.Equal(aCastle.HpMax, aCastle.Hp);
			Assert.Equal(0, aHero.Inventory.GetItemCount(aRecipe[0].ItemId));
		}

		[Fact]
		public void AmmunitionIsCraftedIntoTheCastleCells()
		{
			Player aHero = Hero.Start();
			Quavetro.Game.Buildings.Castle aCastle = CastleScene.Place(3.0f).Castle;
			aCastle.UpCitadelLevel(aHero);
			aCastle.UpWallLevel(aHero);
			aCastle.UpTowerLevel(aHero);
			Assert.Equal("ID_950", aCastle.WeaponCell.ItemId);
			ItemRecipe aRecipe = Quavetro.Game.Kernel.GameBalance.Recipes.Get(aCastle.LeftTower.LevelData.WeaponAmmmoId1);
			Give(aRecipe);

			CastleForm aForm = CastleScene.Open();
			aForm.SelectMenuItem(aForm.GetMenuItem(CastleForm.MenuItems.Ammunition1));
			CastleAmmunitionPanel aPanel = Game.Field<CastleAmmunitionPanel>(aForm, "mAmmunitionPanel");
			Assert.NotNull(aPanel);
			aPanel.PressCraft();

			Assert.Equal(aRecipe.Id, aCastle.AmmunitionCell1.ItemId);
			Assert.Equal(aRecipe.ProductCount, aCastle.AmmunitionCell1.ItemCount);
			Assert.Equal(0, aHero.Inventory.GetItemCount(aRecipe[0].ItemId));
		}
	

		// J57: a built part shows as its prefab (material, level, state) with its health owner and trigger
		[Fact]
		public void BuiltCitadelShowsItsPrefab()
		{
			Player aHero = Hero.Start();
			CastleBehaviour aBehaviour = CastleScene.Place(3.0f);
			Quavetro.Game.Buildings.Castle aCastle = aBehaviour.Castle;
			Assert.Null(aCastle.Citadel.GameObject);

			aCastle.UpCitadelLevel(aHero);
			aBehaviour.UpdateParts();
			Game.Frames(2);

			GameObject aCitadel = aCastle.Citadel.GameObject;
			Assert.Equal("WC_1_100", aCitadel.name);
			Assert.Equal("Buildings", aCitadel.tag);
			Assert.Same(aBehaviour.transform, aCitadel.transform.parent);
			Assert.NotNull(aCitadel.GetComponent<CastleTrigger>());
			Assert.Equal(aCastle.HpMax, aCitadel.GetComponent<Quavetro.Game.Rpgs.HpOwner>().HpMax);
		}
	}
}
