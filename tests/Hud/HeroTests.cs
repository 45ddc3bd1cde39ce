using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using Quavetro.Game.Storages;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Hero;
using Tests.Support;

namespace Tests.Hud
{
	// The hero screen of a started game: its sheets, the inventory and the carrier's drag and drop (section 4 of the jobs).
	[Collection("EngineHost")]
	public class HeroTests : IDisposable
	{
		public HeroTests()
		{
			Game.Boot();
			Prefabs.Hud();
			Prefabs.Hero();
			Game.StartNewGame(ActorClass.Warrior);
		}

		public void Dispose()
		{
			System.IO.File.WriteAllText("/tmp/hud-game.log", Game.Log);
			Game.Shutdown();
		}

		private static HeroForm Hero
		{
			get { return Kernel.FormManager.Get<HeroForm>(); }
		}

		// Selects a cell (as the pointer or the gamepad does) and presses an action of the carrier
		private static void Press(CellView theCell, string theAction)
		{
			EventSystem.current.SetSelectedGameObject(theCell.gameObject);
			Game.Frames(1);
			EngineHost.Feed("action " + theAction);
			Game.Frames(2);
		}

		private static Rewired.ControllerMap GameMap()
		{
			return Rewired.ReInput.players.GetPlayer(0).controllers.maps.GetFirstMapInCategory(Rewired.ControllerType.Keyboard, 0, "Game");
		}

		// J34: the HUD's keys open the hero screen on their sheet, which slides in; game input is off until it closes
		[Fact]
		public void HeroScreenOpensOnEachSheet()
		{
			string[] aKeys = { "Journal", "Skills", "Inventory" };
			HeroForm.Sheet[] aSheets = { HeroForm.Sheet.Journal, HeroForm.Sheet.Skills, HeroForm.Sheet.Inventory };
			RectTransform aGrid = null;
			for (int i = 0; i < aKeys.Length; i++)
			{
				EngineHost.Feed("action " + aKeys[i]);
				Game.Frames(60);
				Assert.Same(Hero.gameObject, Kernel.FormManager.TopForm);
				aGrid = Prefabs.Get<UnityEngine.UI.GridLayoutGroup>(Hero, "mSheetGrid").GetComponent<RectTransform>();
				Assert.Equal((int)aSheets[i], Hero.SheetIndex);
				Assert.InRange(aGrid.anchoredPosition.x, -(int)aSheets[i] * Hero.SheetWidth - 1.0f, -(int)aSheets[i] * Hero.SheetWidth + 1.0f);

				// The game's input map is off while it shows
				Assert.False(GameMap().enabled);

				Hero.PressClose();
				Game.Frames(2);
				Assert.Same(Kernel.FormManager.Get<GameForm>().gameObject, Kernel.FormManager.TopForm);
				Assert.True(GameMap().enabled);
			}

			HeroForm.Show(Game.Player, HeroForm.Sheet.Diplomaty);
			Assert.Equal((int)HeroForm.Sheet.Diplomaty, Hero.SheetIndex);
			Hero.SelectSheet((int)HeroForm.Sheet.Tutorial);
			Assert.Equal((int)HeroForm.Sheet.Tutorial, Hero.SheetIndex);
		}

		// J36 (and issue 11): a pack is carried from a bag to an equipment slot and back; a drop the slot's filter
		// refuses does nothing, and cancelling returns the pack to its cell
		[Fact]
		public void PackIsDraggedBetweenBagAndEquipmentAndACancelReturnsIt()
		{
			Game.Player.Inventory.AddItemToBags("ID_601", 1);
			HeroForm.Show(Game.Player, HeroForm.Sheet.Inventory);
			Game.Frames(2);
			CellView aBagCell = Hero.GetComponentsInChildren<BagView>(true)[0].GetCellView(0);
			EquipmentView aEquipment = Hero.GetComponentInChildren<EquipmentView>();
			CellView aRangedSlot = aEquipment.GetCellView((int)EquipmentSlot.RangedWeapon);
			Assert.Equal("ID_601", aBagCell.ItemId);
			Assert.True(aRangedSlot.IsEmpty);

			Press(aBagCell, "TakeAndDrop");
			Assert.False(Kernel.CarrierManager.Inactive);
			Assert.True(aBagCell.IsEmpty);
			Press(aRangedSlot, "TakeAndDrop");
			Assert.True(Kernel.CarrierManager.Inactive);
			Assert.Equal("ID_601", aRangedSlot.ItemId);
			Assert.Equal("ID_601", Game.Player.Equipment.GetSlotItemId(EquipmentSlot.RangedWeapon));

			Press(aRangedSlot, "TakeAndDrop");
			Press(aBagCell, "TakeAndDrop");
			Assert.Equal("ID_601", aBagCell.ItemId);
			Assert.True(aRangedSlot.IsEmpty);

			// A hot slot takes food and potions only: the bow stays carried, then the cancel puts it back
			CellView aHotSlot = aEquipment.GetCellView((int)EquipmentSlot.Slot1);
			Press(aBagCell, "TakeAndDrop");
			Press(aHotSlot, "TakeAndDrop");
			Assert.False(Kernel.CarrierManager.Inactive);
			Assert.True(aHotSlot.IsEmpty);
			EngineHost.Feed("action UICancel");
			Game.Frames(2);
			Assert.True(Kernel.CarrierManager.Inactive);
			Assert.Equal("ID_601", aBagCell.ItemId);
			Assert.Equal(1, Game.Player.Inventory.GetItemCount("ID_601"));
		}
	}
}
