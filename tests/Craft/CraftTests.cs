using System;
using UnityEngine;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Craft;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Craft
{
	// Crafting at a station of a started game (section 5 of the jobs).
	[Collection("EngineHost")]
	public class CraftTests : IDisposable
	{
		private KitchenCaveBehaviour mKitchen;

		public CraftTests()
		{
			Game.Boot();
			Tests.World.World.WithoutFauna();
			Game.StartNewGame(ActorClass.Warrior);
			// The kitchen cave's boiler, where the scene has it: beside the hero, a used object
			mKitchen = Game.Place<KitchenCaveBehaviour>(Game.Player.Position.x, Game.Player.Position.y);
			mKitchen.boiler.gameObject.AddComponent<BoxCollider2D>();
			mKitchen.boiler.tag = "use";
			mKitchen.boiler.transform.position = new Vector3(Game.Player.Position.x + 1.0f, Game.Player.Position.y, 0.0f);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static CraftForm Form
		{
			get { return Kernel.FormManager.Get<CraftForm>(); }
		}

		// The form's list item of a recipe, selected as the pointer or the gamepad selects it
		private static CraftRecipeListItem Select(string theRecipeId)
		{
			foreach (CraftRecipeListItem aItem in Form.GetComponentsInChildren<CraftRecipeListItem>())
			{
				if (aItem.Recipe != null && aItem.Recipe.Id == theRecipeId)
				{
					Form.SelectRecipe(aItem);
					Game.Frames(1);
					return aItem;
				}
			}
			return null;
		}

		// The hero uses the boiler beside him (the Use key)
		private static void UseBoiler(KitchenCaveBehaviour theKitchen)
		{
			EngineHost.Feed("action Use 0.5");
			Game.Until(() => Form != null, "the craft form", 120);
		}

		// J44 (and issue 12): the hero uses the boiler, picks a recipe whose ingredients are in the bag and crafts it
		[Fact]
		public void StationCraftsARecipeFromTheBag()
		{
			Game.Player.Inventory.AddItemToBags("ID_36", 2);
			Game.Player.Inventory.AddItemToBags("ID_10", 5);
			UseBoiler(mKitchen);
			Assert.Same(Form.gameObject, Kernel.FormManager.TopForm);

			Assert.True(Select("ID_600").Enabled);
			int aSwords = Game.Player.Inventory.GetItemCount("ID_600");
			Form.PressCraft();
			Game.Frames(2);

			Assert.Equal(0, Game.Player.Inventory.GetItemCount("ID_36"));
			Assert.Equal(2, Game.Player.Inventory.GetItemCount("ID_10"));
			Assert.Equal(aSwords + 1, Game.Player.Inventory.GetItemCount("ID_600"));
			Assert.Contains("Craft ID_600", Game.Log);
		}

		// J43: a recipe whose ingredients are missing is disabled, one above the station's level locked:
		// neither crafts; an enabled one raises the form's craft event
		[Fact]
		public void RecipesAreLockedOrDisabledAndOnlyEnabledOnesCraft()
		{
			UseBoiler(mKitchen);
			ItemRecipe aCrafted = null;
			Form.CraftEvent += theRecipe => aCrafted = theRecipe;

			CraftRecipeListItem aSword = Select("ID_600");
			Assert.False(aSword.Enabled);
			Assert.False(aSword.IsLocked);
			Assert.True(aSword.transform.Find("Disable").gameObject.activeSelf);
			Form.PressCraft();
			Assert.Null(aCrafted);

			CraftRecipeListItem aHelmet = Select("ID_800");
			Assert.True(aHelmet.IsLocked);
			Assert.True(aHelmet.transform.Find("Lock").gameObject.activeSelf);
			Form.PressCraft();
			Assert.Null(aCrafted);
			Assert.Equal(0, Game.Player.Inventory.GetItemCount("ID_800"));

			int aFood = Game.Player.Inventory.GetItemCount("ID_20");
			Assert.True(Select("ID_100").Enabled);
			Form.PressCraft();
			Assert.Equal("ID_100", aCrafted.Id);
			Assert.Equal(aFood - 1, Game.Player.Inventory.GetItemCount("ID_20"));
		}
	}
}
