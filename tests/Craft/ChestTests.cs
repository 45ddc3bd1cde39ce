using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Chests;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Hero;
using Tests.Support;

namespace Tests.Craft
{
	// The chests of the hero's workshop in a started game.
	[Collection("EngineHost")]
	public class ChestTests : IDisposable
	{
		private Location mWorkshop;

		public ChestTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
			mWorkshop = Lands.GetWorkshop(Game.Player.HomeLand);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static void Press(CellView theCell, string theAction)
		{
			EventSystem.current.SetSelectedGameObject(theCell.gameObject);
			Game.Frames(1);
			EngineHost.Feed("action " + theAction);
			Game.Frames(2);
		}

		// The workshop scene with one of its chests, as the scene holds it
		private ChestBehaviour EnterWorkshop(ushort theChestId)
		{
			Kernel.SceneLoader.SwitchToScene(mWorkshop);
			Game.LoadScene(Locations.GetSceneName(mWorkshop), true);
			ChestBehaviour aChest = Game.Place<ChestBehaviour>(Game.Player.Position.x, Game.Player.Position.y);
			aChest.Initialize(mWorkshop, theChestId);
			aChest.UpdateState();
			return aChest;
		}

		// J46, J48 (and issue 12): the hero opens a chest, carries a pack from it to the bags and one from the
		// bags into it; the chest's content is saved with the world and loads with it
		[Fact]
		public void ChestOpensPacksMoveAndItsContentIsSaved()
		{
			ChestBehaviour aChest = EnterWorkshop((ushort)Group.WorkshopChest.Big);
			aChest.ChestStorage.AddItem("ID_525", 5);
			int aFood = Game.Player.Inventory.GetItemCount("ID_20");
			Assert.True(aFood > 0);

			aChest.chest.DoPostAction();
			Game.Frames(2);
			ChestsForm aForm = Kernel.FormManager.Get<ChestsForm>();
			Assert.Same(aForm.gameObject, Kernel.FormManager.TopForm);
			Assert.Same(aChest.Chest, aForm.Chest);
			Assert.False(aChest.Chest.Closed);
			StorageView aChestView = Game.Field<StorageView>(aForm, "mStorageComponent");
			BagView[] aBags = aForm.GetComponentsInChildren<BagView>(true);

			// The resource goes to the resources bag, which the bags view turns to when it is taken
			Press(aChestView.GetCellView(0), "TakeAndDrop");
			Press(aBags[4].GetCellView(0), "TakeAndDrop");
			Assert.Equal(5, Game.Player.Inventory.GetItemCount("ID_525"));
			Assert.Equal(0, aChest.ChestStorage.GetItemCount("ID_525"));

			aForm.GetComponentInChildren<BagsView>().SelectBag(2);
			Game.Frames(1);
			Press(aBags[2].GetCellView(0), "TakeAndDrop");
			Press(aChestView.GetCellView(1), "TakeAndDrop");
			Assert.Equal(aFood, aChest.ChestStorage.GetItemCount("ID_20"));

			aForm.DeactivateSelf();
			Game.Frames(2);
			Assert.True(aChest.Chest.Closed);

			string aDirectory = Kernel.Profiles.ActiveProfile.DirectoryPath;
			Game.ExitToMainMenu();
			Assert.True(File.Exists(Path.Combine(aDirectory, "Chests.txt")));
			Game.Boot(true);
			Game.StartSavedGame();
			Chest aLoaded = Kernel.GameSession.Chests.GetChest(mWorkshop, (ushort)Group.WorkshopChest.Big);
			Assert.Equal(aFood, aLoaded.Storage.GetItemCount("ID_20"));
			Assert.Equal(0, aLoaded.Storage.GetItemCount("ID_525"));
			Assert.Equal(5, Game.Player.Inventory.GetItemCount("ID_525"));
		}

		// J47: at an empty chest place the hero builds the chest from its recipe: the Build form, 2 s of crafting,
		// the ingredients taken, the chest created and the craftsman's experience gained
		[Fact]
		public void ChestPlaceBuildsTheChest()
		{
			ushort aId = (ushort)Group.WorkshopChest.Chest1;
			EnterWorkshop(aId);
			GameObject aObject = new GameObject("ChestPlace");
			aObject.SetActive(false);
			ChestPlace aPlace = aObject.AddComponent<ChestPlace>();
			aPlace.chest = new GameObject("Chest").AddComponent<Quavetro.Game.Entities.ChestObject>();
			aPlace.craftPointer = new GameObject("CraftPointer", typeof(BoxCollider2D)).AddComponent<Quavetro.Game.Base.ActiveElement>();
			aPlace.craftPointer.tag = "use";
			aPlace.craftPointer.transform.position = new Vector3(Game.Player.Position.x + 1.0f, Game.Player.Position.y, 0.0f);
			aPlace.recipeID = "ID_800";
			Game.SetField(aPlace, "mChestId", aId);
			aObject.SetActive(true);
			Game.Frames(2);
			Assert.False(aPlace.Chest.Created);
			Assert.True(aPlace.craftPointer.gameObject.activeSelf);

			Game.Player.Inventory.AddItemToBags("ID_525", 3);
			int aExperience = Game.Player.Experience.GetSkillExperience(SkillType.Craftsman);
			EngineHost.Feed("action Use 0.5");
			Game.Until(() => Kernel.FormManager.Get<BuildForm>() != null, "the Build form", 120);
			BuildForm aForm = Kernel.FormManager.Get<BuildForm>();
			Assert.Equal("ID_800", ((Quavetro.Game.Settings.ItemRecipe)aForm.Recipe).Id);
			aForm.PressBuild();
			Game.Frames(60);
			Assert.False(aPlace.Chest.Created);
			Game.Until(() => aPlace.Chest.Created, "the chest built", 300);
			Assert.Equal(1, Game.Player.Inventory.GetItemCount("ID_525"));
			Assert.True(Game.Player.Experience.GetSkillExperience(SkillType.Craftsman) > aExperience);
			Game.Frames(1);
			Assert.False(aPlace.craftPointer.gameObject.activeSelf);
			Assert.True(aPlace.chest.gameObject.activeSelf);
		}

		// J48, J49: a new world's workshop has its chests (the big one and the safe built, the safe locked with a
		// code); the skeleton room's letter gives the code; the safe's valve opens its door and the chest form
		[Fact]
		public void SafeOpensWithItsValveAndTheLetterTellsItsCode()
		{
			Group aGroup = Kernel.GameSession.Chests.GetGroup(mWorkshop);
			Assert.Equal((int)Group.WorkshopChest.Count, aGroup.Count);
			Chest aSafe = aGroup.GetChest((ushort)Group.WorkshopChest.Safe);
			Assert.True(aSafe.Created && aSafe.Locked);
			Assert.True(aGroup.GetChest((ushort)Group.WorkshopChest.Big).Created);
			Assert.False(aGroup.GetChest((ushort)Group.WorkshopChest.Chest1).Created);

			EnterWorkshop((ushort)Group.WorkshopChest.Big);
			SkeletonRoom aRoom = Game.Place<SkeletonRoom>(0.0f, 0.0f);
			string aCode;
			Assert.True(aRoom.EvalTag("SAFE_NUMBER", out aCode));
			Assert.Equal(aSafe.Code[0].ToString() + aSafe.Code[1], aCode);

			GameObject aObject = new GameObject("SafeRoom");
			aObject.SetActive(false);
			SafeRoom aRoomSafe = aObject.AddComponent<SafeRoom>();
			aRoomSafe.valve = new GameObject("Valve", typeof(BoxCollider2D), typeof(Quavetro.Game.Base.InteractiveElement)).transform;
			aRoomSafe.objDour = new GameObject("Door", typeof(BoxCollider2D), typeof(Quavetro.Game.Base.InteractiveElement)).transform;
			aRoomSafe.dour = new GameObject("DoorSprite").AddComponent<SpriteRenderer>();
			aRoomSafe.rotateTime = 0.5f;
			aRoomSafe.openTime = 0.5f;
			Game.SetField(aRoomSafe, "mChestId", (ushort)Group.WorkshopChest.Safe);
			aObject.SetActive(true);
			Assert.Same(aSafe, aRoomSafe.Chest);

			Assert.True(aRoomSafe.valveScript.DoPostAction());
			Game.Until(() => Kernel.FormManager.Get<ChestsForm>() != null, "the safe's chest form", 120);
			Assert.Same(aSafe, Kernel.FormManager.Get<ChestsForm>().Chest);
			Assert.False(aSafe.Closed);
			Assert.True(aRoomSafe.objDour.GetComponent<Collider2D>().enabled);
		}
	}
}
