using System;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Hero;
using Tests.Support;
using Assets.Scripts.Quavetro.Game.ContexTip;

namespace Tests.Hud
{
	// The hero screen of a started game, by the player's input lines: its sheets, the inventory and the carrier's drag and drop (section 4 of the jobs).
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
			// A job runs with no exception
			string aLog = Game.Log;
			Game.Shutdown();
			Assert.DoesNotContain("[Exception]", aLog);
		}

		private static HeroForm Hero
		{
			get { return Kernel.FormManager.Get<HeroForm>(); }
		}

		// The lines selecting a cell (as the pointer or the gamepad does) and pressing an action on it
		private static string[] Press(string theCell, string theAction)
		{
			return new[] { "select " + theCell, "wait 1", "action " + theAction, "wait 2" };
		}

		private static bool GameInput()
		{
			return Rewired.ReInput.players.GetPlayer(0).controllers.maps.GetFirstMapInCategory(Rewired.ControllerType.Keyboard, 0, "Game").enabled;
		}

		// J34, J40: the journal key opens the hero screen (game input off), its tabs switch the sheets (the diplomacy
		// sheet shows the four teams, the hero's first with its fragment), its close button closes it
		[Fact]
		public void HeroScreenOpensSwitchesSheetsByItsTabsAndCloses()
		{
			Game.Player.Team.ActivatePortalFragment("ID_950", false);
			Game.Feed("action Journal", "wait 60");
			Assert.Same(Hero.gameObject, Kernel.FormManager.TopForm);
			Assert.Equal((int)HeroForm.Sheet.Journal, Hero.SheetIndex);
			Assert.False(GameInput());

			Game.Feed("click mTabs/Skills", "wait 2");
			Assert.Equal((int)HeroForm.Sheet.Skills, Hero.SheetIndex);
			Game.Feed("click mTabs/Diplomacy", "wait 2");
			Assert.Equal((int)HeroForm.Sheet.Diplomaty, Hero.SheetIndex);
			DiplomacyTeam[] aTeams = Hero.GetComponentsInChildren<DiplomacyTeam>(true);
			Assert.Equal(4, aTeams.Length);
			DiplomacyTeam aFirst = aTeams[0].transform.parent.GetChild(0).GetComponent<DiplomacyTeam>();
			Assert.Same(Game.Player.Team, aFirst.Team);
			Assert.NotNull(aFirst.FindPlayer(Game.Player));
			Assert.Contains(": 1", aFirst.transform.Find("TeamPortalFragments").GetComponent<Engine.UI.TextLabel>().Text);

			Game.Feed("click Hero/Close", "wait 2");
			Assert.Same(Kernel.FormManager.Get<GameForm>().gameObject, Kernel.FormManager.TopForm);
			Assert.True(GameInput());
		}

		// J36: a pack is carried from a bag cell to the ranged slot; dropped on a hot slot (food only) it stays carried, and the cancel returns it
		[Fact]
		public void PackIsDraggedToASlotAndAWrongDropGoesBack()
		{
			Game.Player.Inventory.AddItemToBags("ID_601", 1);
			Game.Feed("action Inventory", "wait 2");
			Game.Feed(Press("Bag0/Cell0", "TakeAndDrop"));
			Assert.False(Kernel.CarrierManager.Inactive);
			Game.Feed(Press("mEquipmentView/Cell" + (int)EquipmentSlot.RangedWeapon, "TakeAndDrop"));
			Assert.True(Kernel.CarrierManager.Inactive);
			Assert.Equal("ID_601", Game.Player.Equipment.GetSlotItemId(EquipmentSlot.RangedWeapon));

			Game.Feed(Press("mEquipmentView/Cell" + (int)EquipmentSlot.RangedWeapon, "TakeAndDrop"));
			Game.Feed(Press("mEquipmentView/Cell" + (int)EquipmentSlot.Slot1, "TakeAndDrop"));
			Assert.False(Kernel.CarrierManager.Inactive);
			Game.Feed("action UICancel", "wait 2");
			Assert.True(Kernel.CarrierManager.Inactive);
			Assert.Equal("ID_601", Game.Player.Equipment.GetSlotItemId(EquipmentSlot.RangedWeapon));
		}

		// J36: the take-one key alone takes one item of a stack into the carrier
		[Fact]
		public void TakeOneKeyCarriesOneItemOfTheStack()
		{
			Game.Player.Inventory.AddItemToBags("ID_700", 5);
			Game.Feed("action Inventory", "wait 2");
			Game.Feed(Press("Bag0/Cell0", "TakeOne"));
			Assert.False(Kernel.CarrierManager.Inactive);
			Assert.Equal(4, Game.Player.Inventory.GetStorage(Inventory.StorageType.WeaponBag).GetCell(0).ItemCount);
		}

		// J35, J32: the context tip of a bag cell shows the equip key's glyph; the equip action equips a bow and an
		// armour from the bags, take off takes the bow off; sort closes a gap in the food bag (its tab chosen)
		[Fact]
		public void ContextActionsEquipTakeOffAndSort()
		{
			Game.Player.Inventory.AddItemToBags("ID_601", 1);
			Game.Player.Inventory.AddItemToBags("ID_800", 1);
			Quavetro.Game.Storages.Storage aFood = Game.Player.Inventory.GetStorage(Inventory.StorageType.FoodBag);
			aFood.GetCell(3).CreatePack("ID_100", 2);
			aFood.GetCell(0).RemovePack();
			// The keys of Rewired's default UI maps (RewiredManager.prefab): E equips, R takes off, T sorts
			Game.Feed("action Inventory", "wait 2", "select Bag0/Cell0", "wait 2");
			Assert.Contains("[E]</color> EQUIP", Hero.GetComponent<ContextTipPanel>().TipsText.Text);

			Game.Feed("key E", "wait 2", "click Tabs/Armors", "wait 2");
			Game.Feed("select Bag1/Cell0", "wait 1", "key E", "wait 2");
			Assert.Equal("ID_601", Game.Player.Equipment.GetSlotItemId(EquipmentSlot.RangedWeapon));
			Assert.Equal(0, Game.Player.Inventory.GetItemCount("ID_800"));
			Game.Feed("select mEquipmentView/Cell" + (int)EquipmentSlot.RangedWeapon, "wait 1", "key R", "wait 2");
			Assert.True(Game.Player.Equipment.Storage.GetCell((int)EquipmentSlot.RangedWeapon).IsEmpty);
			Assert.Equal(1, Game.Player.Inventory.GetItemCount("ID_601"));

			Game.Feed("click Tabs/Food", "wait 2");
			Game.Feed("select Bag2/Cell1", "wait 1", "key T", "wait 2");
			Assert.Equal("ID_100", aFood.GetCell(0).ItemId);
			Assert.True(aFood.GetCell(3).IsEmpty);
		}

		// J61, J32: a pad plugged in is announced, its buttons press the selected cell's actions (X takes the sword off,
		// A equips it again) and turn the tip's key into the pad's glyph; pulled out, the key is back. Plugged in again,
		// its Game buttons alone walk the hero (the cross's left) to the wolf of x -20 and kill it (X held)
		[Fact]
		public void PadConnectedPressesActionsAndShowsItsGlyphs()
		{
			Game.Feed("action Inventory", "wait 2", "pad connect", "wait 2", "select mEquipmentView/Cell0", "wait 1", "key JoystickButton2", "wait 2");
			Assert.Contains("A controller was connected! Name = Gamepad Id = 0 Type = Joystick", Game.Log);
			Assert.True(Game.Player.Equipment.Storage.GetCell((int)EquipmentSlot.MeleeWeapon).IsEmpty);
			Game.Feed("select Bag0/Cell0", "wait 1", "key JoystickButton0", "wait 2");
			Assert.Equal("ID_600", Game.Player.Equipment.GetSlotItemId(EquipmentSlot.MeleeWeapon));
			Assert.Contains("<sprite name=\"A\"></size> EQUIP", Hero.GetComponent<ContextTipPanel>().TipsText.Text);
			Game.Feed("pad disconnect", "wait 2");
			Assert.Contains("[E]</color> EQUIP", Hero.GetComponent<ContextTipPanel>().TipsText.Text);

			int aKilled = Game.Player.Statistic.GetStat(Quavetro.Game.Statistics.ActorStatistic.StatId.CreaturesKilled);
			Game.Feed("click Hero/Close", "wait 2", "pad connect", "wait 2", "hold JoystickButton12", "wait 210", "release JoystickButton12", "wait 270",
				"hold JoystickButton2", "wait 600", "release JoystickButton2", "wait 100", "pad disconnect", "wait 2");
			Assert.Equal(aKilled + 1, Game.Player.Statistic.GetStat(Quavetro.Game.Statistics.ActorStatistic.StatId.CreaturesKilled));
		}

		// J37: selecting the sword's slot shows the item tooltip with its name, rarity and price; leaving it hides it
		[Fact]
		public void ItemTooltipShowsThePackOfTheSelectedSlot()
		{
			Game.Feed("action Inventory", "wait 2", "select mEquipmentView/Cell" + (int)EquipmentSlot.MeleeWeapon, "wait 2");
			PackTooltip aTooltip = Hero.GetComponent<PackTooltipRef>().Tooltip;
			Assert.Equal("ID_600", aTooltip.Pack.ItemId);
			Assert.Equal("<#FECA42>Sword</color>", Game.Field<Engine.UI.TextLabel>(aTooltip, "mNameLabel").Text);
			Assert.NotEmpty(Game.Field<Engine.UI.TextLabel>(aTooltip, "mRarityLabel").Text);
			Assert.Contains(">" + Game.Player.GetSellItemCost(aTooltip.Pack.Item) + "<", Game.Field<Engine.UI.TextLabel>(aTooltip, "mDescriptionLabel").Text);
			Assert.True(aTooltip.gameObject.activeSelf);

			Game.Feed("select Bag0/Cell0", "wait 120");
			Assert.False(aTooltip.gameObject.activeSelf);
		}

		// J39: the journal sheet lists the hero's task; pressing the record shows it, its Complete completes it
		[Fact]
		public void JournalRecordOpensAndCompletes()
		{
			Quavetro.Game.Journals.Record aRecord = Game.Player.Journal.CreateRecord("ID_8001", (Quavetro.Game.Stories.StoryTeller)null);
			Game.Player.Inventory.AddItemToBags("ID_20", 5);
			Game.Player.Inventory.AddItemToBags("ID_600", 1);
			int aFood = Game.Player.Inventory.GetItemCount("ID_20");
			Game.Feed("action Journal", "wait 2", "click Record(Clone)", "wait 2", "click Complete", "wait 2");
			Assert.Equal(Quavetro.Game.Journals.RequestState.Complete, aRecord.State);
			Assert.True(Game.Player.Inventory.GetItemCount("ID_20") < aFood);
		}

		// J38: the skills key shows a bar a skill as long as its level and the selected skill's experience and description
		[Fact]
		public void SkillsSheetShowsTheHerosSkills()
		{
			Game.Player.Experience.AddSkillExperience(SkillType.Warrior, 1000);
			int aLevel = Game.Player.Experience.GetSkillLevel(SkillType.Warrior);
			Assert.True(aLevel > 0);
			Game.Feed("action Skills", "wait 2");
			SkillPanel aSkills = Hero.GetComponentInChildren<SkillPanel>();
			UnityEngine.RectTransform aProgress = (UnityEngine.RectTransform)aSkills.transform.Find("Skill" + (int)SkillType.Warrior + "/Progress");
			Assert.Equal(aLevel / 10.0f * 826.0f, aProgress.sizeDelta.x, 2);
			Assert.Equal("Experience: " + Game.Player.Experience.GetSkillExperience(SkillType.Warrior) + " / " + Game.Player.Experience.GetSkillNextLevelExperience(SkillType.Warrior),
				Game.Field<TMPro.TextMeshProUGUI>(aSkills, "labelExperience").text);
			Assert.StartsWith("The warrior fights", Game.Field<TMPro.TextMeshProUGUI>(aSkills, "labelDescJob").text);
		}
	}
}
