using System;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Castle
{
	using Kernel = Quavetro.Game.Kernel;
	using Workshop = Quavetro.Game.Buildings.Workshop;

	// J58, J54: the joinery upgraded from the bags by its button (the Workshop form, the time bar, the level); its action
	// button opens the craft form at the room's level (scene objects and presses by input lines).
	[Collection("EngineHost")]
	public class WorkshopTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void WorkshopIsUpgradedAndItsActionButtonCrafts()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Valkyrie);
			Game.Feed(CastleScene.Joinery);
			Workshop aWorkshop = UnityEngine.Object.FindObjectOfType<JoineryBehaviour>().Workshop;
			Recipe aRecipe = aWorkshop.Data[0];
			Game.Player.Inventory.AddItemToBags(aRecipe[0].ItemId, aRecipe[0].ItemCount);

			Game.Feed(CastleScene.Use);
			Game.Feed("click buildButton", "wait 30");
			Assert.Contains("Run timer", Game.Log);
			Assert.True(UnityEngine.Object.FindObjectOfType<LoadingBar>().isRun);
			Assert.Equal(0, aWorkshop.Level);
			Game.Feed("wait 100");
			Assert.Equal(1, aWorkshop.Level);
			Assert.Equal(0, Game.Player.Inventory.GetItemCount(aRecipe[0].ItemId));

			Game.Feed("action MoveLeft 1.5", "wait 100");
			Game.Feed(CastleScene.Use);
			Assert.Same(Kernel.FormManager.Get<CraftForm>().gameObject, Kernel.FormManager.TopForm);
			Assert.Equal(1, Kernel.FormManager.Get<CraftForm>().Level);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
