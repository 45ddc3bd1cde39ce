using System;
using System.IO;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Chests;
using Quavetro.Game.UI.Forms;
using Tests.Castle;
using Tests.Support;

namespace Tests.Craft
{
	// The chests of the hero's workshop, reached by its door (scene objects and presses by input lines).
	[Collection("EngineHost")]
	public class ChestTests : IDisposable
	{
		private Location mWorkshop;

		public ChestTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Valkyrie);
			mWorkshop = Lands.GetWorkshop(Game.Player.HomeLand);
			Game.Feed(CastleScene.ToWorkshop);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// A pack carried by the pad's take-and-drop from one cell of the chest form to another
		private static void Move(string theFrom, string theTo)
		{
			Game.Feed("select Chest_0/" + theFrom, "wait 1", "action TakeAndDrop", "wait 2", "select Chest_0/" + theTo, "wait 1", "action TakeAndDrop", "wait 2");
		}

		// J46, J48: the big chest opened; food and wood put in, the food taken out; the chest closes as the hero walks away;
		// its content is saved with the world and read back at the next start
		[Fact]
		public void ChestOpensPacksMoveAndItsContentIsSaved()
		{
			Game.Player.Inventory.AddItemToBags("ID_10", 5);
			int aFood = Game.Player.Inventory.GetItemCount("ID_20");
			Game.Feed(CastleScene.BigChest);
			Game.Feed("action Use 0.3", "wait 120");
			Chest aChest = Kernel.FormManager.Get<ChestsForm>().Chest;
			Assert.Same(Kernel.GameSession.Chests.GetChest(mWorkshop, 0), aChest);
			Assert.False(aChest.Closed);

			Game.Feed("click Chest_0/mBagsView/Tabs/Food", "wait 2");
			Move("mBagsView/Bag2/Cell0", "mStorageComponent/Cell0");
			Assert.Equal(aFood, aChest.Storage.GetItemCount("ID_20"));
			Game.Feed("click Chest_0/mBagsView/Tabs/Resources", "wait 2");
			Move("mBagsView/Bag4/Cell0", "mStorageComponent/Cell1");
			Game.Feed("click Chest_0/mBagsView/Tabs/Food", "wait 2");
			Move("mStorageComponent/Cell0", "mBagsView/Bag2/Cell0");
			Assert.Equal(aFood, Game.Player.Inventory.GetItemCount("ID_20"));
			Assert.Equal(0, Game.Player.Inventory.GetItemCount("ID_10"));
			Game.Feed("action MoveLeft 3", "wait 200");
			Assert.True(aChest.Closed);

			string aDirectory = Kernel.Profiles.ActiveProfile.DirectoryPath;
			Game.ExitToMainMenu();
			Assert.True(File.Exists(Path.Combine(aDirectory, "Chests.txt")));
			Game.Boot(true);
			Game.StartSavedGame();
			Chest aLoaded = Kernel.GameSession.Chests.GetChest(mWorkshop, 0);
			Assert.Equal(5, aLoaded.Storage.GetItemCount("ID_10"));
			Assert.Equal(0, aLoaded.Storage.GetItemCount("ID_20"));
			Assert.Equal(aFood, Game.Player.Inventory.GetItemCount("ID_20"));
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J47: at the empty chest place the hero builds the chest from its recipe: the Build form, 2 s of crafting,
		// the ingredients taken, the chest created, the craftsman's experience gained
		[Fact]
		public void ChestPlaceBuildsTheChest()
		{
			Game.Player.Inventory.AddItemToBags("ID_525", 3);
			int aExperience = Game.Player.Experience.GetSkillExperience(SkillType.Craftsman);
			Game.Feed(CastleScene.ChestPlace);
			ChestPlace aPlace = UnityEngine.Object.FindObjectOfType<ChestPlace>();
			Assert.False(aPlace.Chest.Created);

			Game.Feed("action Use 0.3", "wait 120", "click buildButton", "wait 60");
			Assert.False(aPlace.Chest.Created);
			Game.Feed("wait 200");
			Assert.True(aPlace.Chest.Created);
			Assert.Equal(1, Game.Player.Inventory.GetItemCount("ID_525"));
			Assert.True(Game.Player.Experience.GetSkillExperience(SkillType.Craftsman) > aExperience);
			Assert.False(aPlace.craftPointer.gameObject.activeSelf);
			Assert.True(aPlace.chest.gameObject.activeSelf);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J48, J49: the new world's workshop has its chests (the big one and the locked safe built); the safe's valve opens
		// its door and the chest form; the skeleton room's handle shows the letter, which tells the safe's code
		[Fact]
		public void SafeOpensWithItsValveAndTheLetterTellsItsCode()
		{
			Group aGroup = Kernel.GameSession.Chests.GetGroup(mWorkshop);
			Assert.Equal((int)Group.WorkshopChest.Count, aGroup.Count);
			Chest aSafe = aGroup.GetChest((ushort)Group.WorkshopChest.Safe);
			Assert.True(aSafe.Created && aSafe.Locked);
			Assert.True(aGroup.GetChest((ushort)Group.WorkshopChest.Big).Created);

			Game.Feed(CastleScene.SafeAndSkeletonRooms);
			Game.Feed("action Use 0.3", "wait 180");
			Assert.Contains("Safe door open", Game.Log);
			Assert.Same(aSafe, Kernel.FormManager.Get<ChestsForm>().Chest);
			Assert.False(aSafe.Closed);

			Game.Feed("action MoveLeft 3", "wait 200");
			Game.Feed(CastleScene.Use);
			Game.Feed("wait 120");
			Game.Feed(CastleScene.Use);
			MessageDialog aLetter = Kernel.FormManager.Get<MessageDialog>();
			Assert.Contains(aSafe.Code[0].ToString() + aSafe.Code[1], aLetter.Text);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
