using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Craft;
using Quavetro.Game.UI.Forms;
using Tests.Players;
using Tests.Support;

namespace Tests.Castle
{
	using Kernel = Quavetro.Game.Kernel;
	using Workshop = Quavetro.Game.Buildings.Workshop;

	// J58: a workshop room is upgraded from the hero's bags (form, time bar, level); then it produces at its craft place.
	[Collection("EngineHost")]
	public class WorkshopTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void WorkshopIsUpgradedAndProduces()
		{
			Player aHero = Hero.Start(Quavetro.Game.Actors.ActorClass.Warrior);
			JoineryBehaviour aJoinery = CastleScene.PlaceWorkshop<JoineryBehaviour>(3.0f);
			Workshop aWorkshop = aJoinery.Workshop;
			Assert.Equal(0, aWorkshop.Level);
			Recipe aRecipe = aWorkshop.Data[0];
			aHero.Inventory.AddItemToBags(aRecipe[0].ItemId, aRecipe[0].ItemCount);

			WorkshopForm aForm = CastleScene.Use<WorkshopForm>();
			Assert.Same(aRecipe, aForm.Recipe);
			aForm.PressBuild();
			Game.Until(() => aWorkshop.Level == 1, "the upgrade's time bar", 200);
			Assert.Contains("Run timer", Game.Log);
			Assert.Equal(0, aHero.Inventory.GetItemCount(aRecipe[0].ItemId));

			// the room's action button: its craft place at the room's level
			aHero.Inventory.AddItemToBags("ID_36", 2);
			aHero.Inventory.AddItemToBags("ID_10", 3);
			Assert.True(Game.Field<Quavetro.Game.Base.InteractiveElement>(aJoinery, "mActionButton").DoPostAction());
			Game.Frames(2);
			CraftForm aCraft = Kernel.FormManager.Get<CraftForm>();
			Assert.Same(aCraft.gameObject, Kernel.FormManager.TopForm);
			Assert.Equal(1, aCraft.Level);
			foreach (CraftRecipeListItem aItem in aCraft.GetComponentsInChildren<CraftRecipeListItem>())
			{
				if (aItem.Recipe != null && aItem.Recipe.Id == "ID_600")
				{
					aCraft.SelectRecipe(aItem);
				}
			}
			Game.Frames(1);
			int aSwords = aHero.Inventory.GetItemCount("ID_600");
			aCraft.PressCraft();
			Game.Frames(2);
			Assert.Equal(aSwords + 1, aHero.Inventory.GetItemCount("ID_600"));
		}
	}
}
