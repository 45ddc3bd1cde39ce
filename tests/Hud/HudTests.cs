using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Engine.UI;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Storages;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Game;
using Quavetro.Game.Settings;
using Tests.Support;

namespace Tests.Hud
{
	// The in-game HUD of a started game (section 3 of the jobs).
	[Collection("EngineHost")]
	public class HudTests : IDisposable
	{
		private GameForm mHud;

		public HudTests()
		{
			Game.Boot();
			Tests.World.World.WithoutFauna();
			Game.StartNewGame(ActorClass.Warrior);
			mHud = Kernel.FormManager.Get<GameForm>();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static void Hit(int theDamage)
		{
			Hit aHit = new Hit();
			aHit.EntityType = EntityType.Creature;
			aHit.Damage = theDamage;
			Game.Player.GetHit(aHit);
		}

		private static void Select(Component theObject)
		{
			EventSystem.current.SetSelectedGameObject(theObject != null ? theObject.gameObject : null);
		}

		// J24: the HUD is the top form, bound to the hero: its money follows the hero's; it locks while the hero is dead
		[Fact]
		public void HudFollowsTheHerosMoneyAndLocksWhileDead()
		{
			Assert.Same(mHud.gameObject, Kernel.FormManager.TopForm);
			TMPro.TextMeshProUGUI aMoney = Game.Field<TMPro.TextMeshProUGUI>(mHud, "mMoneyTextMesh");
			Assert.Equal(Game.Player.Money.ToString(), aMoney.text);

			Game.Player.Money += 25;
			Assert.Equal(Game.Player.Money.ToString(), aMoney.text);
			Assert.False(mHud.Lock);

			Game.Player.Hp = 0;
			Game.Until(() => Game.Player.Dead, "the hero's death", 200);
			Game.Frames(1);
			Assert.True(mHud.Lock);
		}

		// J29 (and issue 11): the Hp and satiety bars and texts change when the hero is hit and when it eats
		[Fact]
		public void HpAndSatietyChangeWhenTheHeroIsHitAndEats()
		{
			PlayerCharacteristics aBars = Game.Field<PlayerCharacteristics>(mHud, "mPlayerCharacteristics");
			Engine.UI.TextLabel aHp = Game.Field<Engine.UI.TextLabel>(aBars, "healthText");
			Engine.UI.TextLabel aSatiety = Game.Field<Engine.UI.TextLabel>(aBars, "hungerText");
			Game.Frames(1);
			Assert.Equal("100/100", aHp.Text);

			Hit(10);
			Game.Frames(1);
			Assert.Equal(Game.Player.Hp + "/100", aHp.Text);
			Assert.True(Game.Player.Hp < 100);
			Assert.Equal(Game.Player.HpRatio, Game.Field<UnityEngine.UI.Image>(aBars, "healthBar").fillAmount);

			// A hungry hero eats the food of its first hot slot (hot key 1)
			Game.Player.SatietyFloat = new Engine.Common.FixFloat(40, 0.0f);
			Game.Frames(1);
			string aHungry = aSatiety.Text;
			Assert.StartsWith("40/", aHungry);
			Cell aSlot = Game.Player.Equipment.Storage.GetCell((int)EquipmentSlot.Slot1);
			aSlot.CreatePack("ID_20", 2);
			EngineHost.Feed("action HotKey1");
			Game.Frames(90);
			Assert.Equal(1, aSlot.ItemCount);
			Assert.True(Game.Player.SatietyFloat.Round() > 40);
			Assert.NotEqual(aHungry, aSatiety.Text);
		}

		// J27: a log message shows in the game log and hides after its show time (the etalon's, 2 s here, 30 s by default)
		[Fact]
		public void LogMessageAppearsAndHides()
		{
			GameLogPanel aLog = GameForm.GetGameLog();
			Game.SetField(Game.Field<GameLogMessageView>(aLog, "mMessageView"), "mShowDuration", 2.0f);
			GameForm.LogMessage("Hello log");
			GameLogMessageView aView = null;
			foreach (GameLogMessageView aEach in aLog.GetComponentsInChildren<GameLogMessageView>())
			{
				if (aEach.MessageText == "Hello log")
				{
					aView = aEach;
				}
			}
			Assert.NotNull(aView);
			Game.Frames(90);
			Assert.True(aView.Shown);
			Assert.True(aView.gameObject.activeSelf);
			Game.Until(() => !aView.gameObject.activeSelf, "the log message hidden", 60);
			Assert.True(aView.Hidden);
		}

		// J25: the HUD's hot keys: Inventory opens the hero screen on its inventory; Drop throws the selected pack into the world
		[Fact]
		public void HotKeysOpenTheInventoryAndDropAPackIntoTheWorld()
		{
			EngineHost.Feed("action Inventory");
			Game.Frames(2);
			HeroForm aHero = Kernel.FormManager.Get<HeroForm>();
			Assert.Same(aHero.gameObject, Kernel.FormManager.TopForm);
			Assert.Equal((int)HeroForm.Sheet.Inventory, aHero.SheetIndex);

			Storage aFood = Game.Player.Inventory.GetStorage(Inventory.StorageType.FoodBag);
			int aCount = Game.Player.Inventory.GetItemCount("ID_20");
			CellView aCell = aHero.GetComponentsInChildren<Quavetro.Game.UI.Hero.BagView>(true)[2].GetCellView(0);
			aHero.GetComponentInChildren<Quavetro.Game.UI.Hero.BagsView>().SelectBag(2);
			Game.Frames(1);
			Assert.Same(aFood.GetCell(0), aCell.Cell);
			Select(aCell);
			EngineHost.Feed("action Drop");
			Game.Frames(2);
			Assert.Equal(0, Game.Player.Inventory.GetItemCount("ID_20"));
			Assert.True(aCount > 0);
			Assert.Contains(Kernel.GameSession.Loots.GetGroup(Game.Player.Location),
				theLoot => theLoot.Pack != null && theLoot.Pack.ItemId == "ID_20" && theLoot.Pack.ItemCount == aCount);
		}

		// J26: the chat key opens the chat input; a said line shows in the chat; a console command is answered and done
		[Fact]
		public void ChatShowsSaidLinesAndRunsConsoleCommands()
		{
			TMPro.TMP_InputField aInput = Game.Field<TMPro.TMP_InputField>(mHud, "mChatInput");
			TMPro.TextMeshProUGUI aChat = Game.Field<TMPro.TextMeshProUGUI>(mHud, "mChatText");
			EngineHost.Feed("action Chat");
			Game.Frames(2);
			Assert.True(aInput.gameObject.activeSelf);

			aInput.text = "Hello world";
			mHud.PressChatSumbit();
			Assert.False(aInput.gameObject.activeSelf);
			Assert.Contains("Hello world", aChat.text);

			Quavetro.Game.Base.Location aWorkshop = Quavetro.Game.Base.Lands.GetWorkshop(Game.Player.HomeLand);
			EngineHost.Feed("action Chat");
			Game.Frames(2);
			aInput.text = "/teleport " + aWorkshop;
			mHud.PressChatSumbit();
			Assert.Contains("/teleport " + aWorkshop + ": Ok", Kernel.GameSession.Chat.GetText());
			Game.LoadScene(Quavetro.Game.Base.Locations.GetSceneName(aWorkshop), true);
			Assert.Equal(aWorkshop, Kernel.SceneLoader.location);
		}

		// J28: the target's health bar shows its name, Hp and armour, follows its Hp and hides
		[Fact]
		public void HealthBarShowsTheTargetsHp()
		{
			HpOwner aTarget = new GameObject("Target").AddComponent<HpOwner>();
			aTarget.Initilize(Game.Player, "Target");
			GameObject aBar = HealthBar.Show(aTarget);
			Assert.True(aBar.activeSelf);
			Assert.Equal("Target 100/100", mHud.HealthBar.HpText);

			Hit(30);
			Game.Frames(10);
			Assert.Equal("Target 70/100", mHud.HealthBar.HpText);
			Assert.Equal(0.7f, mHud.HealthBar.HpRatio, 3);
			Assert.Equal(Game.Player.Characteristics.GetIntValueInRange(CharacteristicType.Armor, 0).ToString(), mHud.HealthBar.ApText);

			Assert.True(HealthBar.Hide(aBar));
			Assert.False(aBar.activeSelf);
		}

		// J30: in a game, the pause menu opens from its key (on the world map) and Resume closes it
		[Fact]
		public void GameMenuOpensFromItsKeyAndResumes()
		{
			Game.OpenGameMenu();
			Assert.Same(Kernel.FormManager.Get<GameMenuForm>().gameObject, Kernel.FormManager.TopForm);
			Game.Feed("click GameMenu/Resume");
			Assert.Null(Kernel.FormManager.Get<GameMenuForm>());
		}

		// J31: a one-button dialog shows its localized text and closes with its button; the blocking message shows and hides
		[Fact]
		public void DialogsShowLocalizedText()
		{
			bool aClosed = false;
			Assert.True(OneButtonDialog.ShowTextId("SERVER_NOTAVAILABLE", null, theForm => aClosed = true));
			OneButtonDialog aDialog = Kernel.FormManager.Get<OneButtonDialog>();
			Game.Frames(1);
			Assert.Equal("The server is not available.", Game.Field<Engine.UI.TextLabel>(aDialog, "mTextLabel").Text);
			Game.Feed("click OneButtonDialog/Button");
			Assert.True(aDialog.Result);
			Assert.True(aClosed);

			MessageBlockForm.ShowTextId("LOADING");
			Game.Frames(1);
			Assert.Same(Kernel.FormManager.Get<MessageBlockForm>().gameObject, Kernel.FormManager.TopForm);
			MessageBlockForm.Hide();
			Assert.Null(Kernel.FormManager.Get<MessageBlockForm>());
		}

		// J33: a scene tip fades in when the hero walks into it (hints on) and out when he leaves
		[Fact]
		public void SceneTipShowsWhileTheHeroIsInIt()
		{
			Vector2 aHero = Game.Player.Position;
			Quavetro.Game.SceneTips.SceneTip aTip = Game.Place<Quavetro.Game.SceneTips.SceneTip>(aHero.x + 5.0f, aHero.y);
			BoxCollider2D aArea = aTip.gameObject.AddComponent<BoxCollider2D>();
			aArea.isTrigger = true;
			aArea.size = new Vector2(2.0f, 10.0f);
			Game.Frames(90);
			Assert.True(aTip.Hidden);

			aTip.transform.position = new Vector3(aHero.x, aHero.y, 0.0f);
			Game.Until(() => aTip.Shown, "the tip shown", 200);

			Kernel.GameSettings.ShowHints = false;
			Game.Until(() => aTip.Hidden, "the tip hidden", 200);
		}
	}
}
