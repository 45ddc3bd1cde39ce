using System;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.UI.Craft;
using Quavetro.Game.UI.Forms;
using Tests.Castle;
using Tests.Support;

namespace Tests.Craft
{
	// Crafting at the kitchen's boiler (scene objects and presses by input lines): the recipes' items in the order of the
	// shipped balance (ID_600 sword, ID_100 food, ID_701 arrows, ID_800 above the station's level).
	[Collection("EngineHost")]
	public class CraftTests : IDisposable
	{
		public CraftTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Valkyrie);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static CraftForm Form
		{
			get { return Kernel.FormManager.Get<CraftForm>(); }
		}

		// J44: at the boiler the sword and then the food are crafted: their ingredients leave the bags, the products arrive
		[Fact]
		public void StationCraftsTwoRecipesOneAfterTheOther()
		{
			Game.Player.Inventory.AddItemToBags("ID_36", 2);
			Game.Player.Inventory.AddItemToBags("ID_10", 5);
			int aFood = Game.Player.Inventory.GetItemCount("ID_20");
			Game.Feed(CastleScene.Kitchen);
			Game.Feed("action Use 0.5", "wait 120", "click mEtalon(Clone)#0", "wait 2", "click mCreateButton", "wait 60",
				"click mEtalon(Clone)#1", "wait 2", "click mCreateButton", "wait 60");

			Assert.Equal(0, Game.Player.Inventory.GetItemCount("ID_36"));
			Assert.Equal(2, Game.Player.Inventory.GetItemCount("ID_10"));
			Assert.Equal(1, Game.Player.Inventory.GetItemCount("ID_600"));
			Assert.Equal(aFood - 1, Game.Player.Inventory.GetItemCount("ID_20"));
			Assert.Equal(1, Game.Player.Inventory.GetItemCount("ID_100"));
			Assert.Contains("Craft ID_600", Game.Log);
			Assert.Contains("Craft ID_100", Game.Log);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J43: a recipe whose ingredients are missing is disabled, one above the station's level locked: the create button
		// is hidden for both and nothing is crafted
		[Fact]
		public void RecipesAreLockedOrDisabledAndNotCrafted()
		{
			Game.Feed(CastleScene.Kitchen);
			Game.Feed("action Use 0.5", "wait 120", "click mEtalon(Clone)#0", "wait 2");
			Assert.Same(Form.gameObject, Kernel.FormManager.TopForm);
			CraftRecipeListItem aSword = Array.Find(Form.GetComponentsInChildren<CraftRecipeListItem>(), theItem => theItem.Recipe.Id == "ID_600");
			CraftRecipeListItem aHelmet = Array.Find(Form.GetComponentsInChildren<CraftRecipeListItem>(), theItem => theItem.Recipe.Id == "ID_800");
			Assert.False(aSword.Enabled);
			Assert.True(aSword.transform.Find("Disable").gameObject.activeSelf);
			Assert.False(Form.transform.Find("mCreateButton").gameObject.activeSelf);

			Game.Feed("click mEtalon(Clone)#3", "wait 2", "click mCreateButton", "wait 2");
			Assert.True(aHelmet.IsLocked);
			Assert.True(aHelmet.transform.Find("Lock").gameObject.activeSelf);
			Assert.Equal(0, Game.Player.Inventory.GetItemCount("ID_600") + Game.Player.Inventory.GetItemCount("ID_800"));
			Assert.DoesNotContain("Craft ", Game.Log);
		}
	}
}
