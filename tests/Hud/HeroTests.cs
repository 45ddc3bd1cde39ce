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
using Assets.Scripts.Quavetro.Game.ContexTip;

namespace Tests.Hud
{
	// The hero screen of a started game: its sheets, the inventory and the carrier's drag and drop (section 4 of the jobs).
	[Collection("EngineHost")]
	public class HeroTests : IDisposable
	{
		public HeroTests()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
		}

		public void Dispose()
		{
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
				aGrid = Game.Field<UnityEngine.UI.GridLayoutGroup>(Hero, "mSheetGrid").GetComponent<RectTransform>();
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

		// J35, J32: the inventory sheet shows the hero's packs; the context tip shows the equip key, and the context
		// actions of the selected cell equip a pack and sort a bag
		[Fact]
		public void InventorySheetShowsPacksAndItsContextActionsEquipAndSort()
		{
			HeroForm.Show(Game.Player, HeroForm.Sheet.Inventory);
			Game.Frames(2);
			ContextAction[] aActions = Hero.GetComponent<ContextActions>().Actions;
			InventoryActions aInventory = Hero.GetComponent<InventoryActions>();
			Game.Field<ContextActionEvent>(aActions[0], "mActionEvent").AddListener(aInventory.ItemEquip);
			Game.Field<ContextActionEvent>(aActions[1], "mActionEvent").AddListener(aInventory.SortByIndex);

			EquipmentView aEquipment = Hero.GetComponentInChildren<EquipmentView>();
			CellView aSword = aEquipment.GetCellView((int)EquipmentSlot.MeleeWeapon);
			Assert.Equal("ID_600", aSword.ItemId);

			Game.Player.Inventory.AddItemToBags("ID_601", 1);
			BagView aWeapons = Hero.GetComponentsInChildren<BagView>(true)[0];
			Game.Frames(1);
			EventSystem.current.SetSelectedGameObject(aWeapons.GetCellView(0).gameObject);
			Game.Frames(2);
			string aTips = Hero.GetComponent<ContextTipPanel>().TipsText.Text;
			Assert.Contains("EQUIP", aTips);
			Assert.Contains("[", aTips);

			EngineHost.Feed("action Equip");
			Game.Frames(2);
			Assert.Equal("ID_601", Game.Player.Equipment.GetSlotItemId(EquipmentSlot.RangedWeapon));
			Assert.Equal("ID_601", aEquipment.GetCellView((int)EquipmentSlot.RangedWeapon).ItemId);

			// A gap in the food bag closes when it is sorted
			Quavetro.Game.Storages.Storage aFood = Game.Player.Inventory.GetStorage(Inventory.StorageType.FoodBag);
			aFood.GetCell(3).CreatePack("ID_100", 2);
			aFood.GetCell(0).RemovePack();
			Hero.GetComponentInChildren<BagsView>().SelectBag(2);
			Game.Frames(1);
			EventSystem.current.SetSelectedGameObject(Hero.GetComponentsInChildren<BagView>(true)[2].GetCellView(1).gameObject);
			Game.Frames(1);
			EngineHost.Feed("action Sort");
			Game.Frames(2);
			Assert.Equal("ID_100", aFood.GetCell(0).ItemId);
			Assert.True(aFood.GetCell(3).IsEmpty);
		}

		// J37: selecting a slot shows the item tooltip with the pack's name, rarity and price; leaving it hides it
		[Fact]
		public void ItemTooltipShowsThePackOfTheSelectedSlot()
		{
			HeroForm.Show(Game.Player, HeroForm.Sheet.Inventory);
			Game.Frames(2);
			PackTooltip aTooltip = Hero.GetComponent<PackTooltipRef>().Tooltip;
			CellView aSword = Hero.GetComponentInChildren<EquipmentView>().GetCellView((int)EquipmentSlot.MeleeWeapon);
			EventSystem.current.SetSelectedGameObject(aSword.gameObject);
			Game.Frames(2);

			Assert.Same(aSword.Pack, aTooltip.Pack);
			Assert.Equal(aSword.Pack.GetItemName(), Game.Field<Engine.UI.TextLabel>(aTooltip, "mNameLabel").Text);
			Assert.NotEmpty(Game.Field<Engine.UI.TextLabel>(aTooltip, "mRarityLabel").Text);
			string aDescription = Game.Field<Engine.UI.TextLabel>(aTooltip, "mDescriptionLabel").Text;
			Assert.Contains(">" + Game.Player.GetSellItemCost(aSword.Item) + "<", aDescription);
			Assert.True(aTooltip.gameObject.activeSelf);

			EventSystem.current.SetSelectedGameObject(null);
			Game.Until(() => !aTooltip.gameObject.activeSelf, "the tooltip faded out", 120);
		}

		// J39: the journal sheet lists the hero's tasks; a shown task is completed with its Complete button
		[Fact]
		public void JournalListsATaskAndCompletesIt()
		{
			Quavetro.Game.Journals.Record aRecord = Game.Player.Journal.CreateRecord("ID_8001", (Quavetro.Game.Stories.StoryTeller)null);
			Game.Player.Inventory.AddItemToBags("ID_20", 5);
			Game.Player.Inventory.AddItemToBags("ID_600", 1);
			int aFood = Game.Player.Inventory.GetItemCount("ID_20");
			HeroForm.Show(Game.Player, HeroForm.Sheet.Journal);
			Game.Frames(2);
			JournalPanel aJournal = Hero.GetComponentInChildren<JournalPanel>();
			JournalRecord aView = aJournal.Get(0);
			Assert.Same(aRecord, aView.Record);
			Assert.True(aView.gameObject.activeSelf);

			aJournal.ShowJournalRecord(aView);
			Game.Field<JournalMessage>(aJournal, "mJournalMessage").PressComplete();
			Assert.Equal(Quavetro.Game.Journals.RequestState.Complete, aRecord.State);
			Assert.True(Game.Player.Inventory.GetItemCount("ID_20") < aFood);
		}

		// J38: the skills sheet shows a bar a skill as long as its level and the selected skill's experience
		[Fact]
		public void SkillsSheetShowsTheHerosSkills()
		{
			Game.Player.Experience.AddSkillExperience(SkillType.Warrior, 1000);
			int aLevel = Game.Player.Experience.GetSkillLevel(SkillType.Warrior);
			Assert.True(aLevel > 0);
			HeroForm.Show(Game.Player, HeroForm.Sheet.Skills);
			Game.Frames(2);
			SkillPanel aSkills = Hero.GetComponentInChildren<SkillPanel>();
			RectTransform aProgress = (RectTransform)aSkills.transform.Find("Skill" + (int)SkillType.Warrior + "/Progress");
			Assert.Equal(aLevel / 10.0f * 826.0f, aProgress.sizeDelta.x, 2);
			Assert.Equal("Experience: " + Game.Player.Experience.GetSkillExperience(SkillType.Warrior) + " / " + Game.Player.Experience.GetSkillNextLevelExperience(SkillType.Warrior),
				Game.Field<TMPro.TextMeshProUGUI>(aSkills, "labelExperience").text);
			Assert.StartsWith("Level", Game.Field<TMPro.TextMeshProUGUI>(aSkills, "labelName").text);
		}

		// J40: the diplomacy sheet shows the four lands' teams, the one with more portal fragments first
		[Fact]
		public void DiplomacySheetOrdersTheTeamsByFragments()
		{
			Quavetro.Game.Teams.Team aTeam = Game.Player.Team;
			aTeam.ActivatePortalFragment("ID_950", false);
			HeroForm.Show(Game.Player, HeroForm.Sheet.Diplomaty);
			Game.Frames(2);
			DiplomacyTeam[] aTeams = Hero.GetComponentsInChildren<DiplomacyTeam>(true);
			Assert.Equal(4, aTeams.Length);
			DiplomacyTeam aFirst = aTeams[0].transform.parent.GetChild(0).GetComponent<DiplomacyTeam>();
			Assert.Same(aTeam, aFirst.Team);
			Assert.Equal(Game.Player.HomeLand, aFirst.Location);
			Assert.NotNull(aFirst.FindPlayer(Game.Player));
			Assert.Contains(": 1", aFirst.transform.Find("TeamPortalFragments").GetComponent<Engine.UI.TextLabel>().Text);
		}
	}
}
