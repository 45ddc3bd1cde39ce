using System;
using UnityEngine;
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
			Tests.Players.Hero.Start(ActorClass.Warrior);
			mHud = Kernel.FormManager.Get<GameForm>();
		}

		public void Dispose()
		{
			// A job runs with no exception
			string aLog = Game.Log;
			Game.Shutdown();
			Assert.DoesNotContain("[Exception]", aLog);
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

		// J29 (and issue 11): the Hp and satiety bars and texts change when a creature hits the hero and when he eats; the food's effect shows
		[Fact]
		public void HpAndSatietyChangeWhenTheHeroIsHitAndEats()
		{
			PlayerCharacteristics aBars = Game.Field<PlayerCharacteristics>(mHud, "mPlayerCharacteristics");
			Engine.UI.TextLabel aHp = Game.Field<Engine.UI.TextLabel>(aBars, "healthText");
			Engine.UI.TextLabel aSatiety = Game.Field<Engine.UI.TextLabel>(aBars, "hungerText");
			Game.Frames(1);
			Assert.Equal("100/100", aHp.Text);

			// The blow of a creature let out of its trap item beside him (J28's lines)
			Game.Player.Inventory.AddItemToBags("ID_402", 1);
			Game.Feed("action Inventory", "wait 2", "click Tabs/Consumables", "wait 2", "select Bag3/Cell1", "wait 1", "action Drop", "wait 2", "click Hero/Close");
			Game.Until(() => Game.Player.Hp < 100, "the creature's blow", 1200);
			Game.Frames(1);
			Assert.Equal(Game.Player.Hp + "/100", aHp.Text);
			Assert.True(Game.Player.Hp < 100);
			Assert.Equal(Game.Player.HpRatio, Game.Field<UnityEngine.UI.Image>(aBars, "healthBar").fillAmount);

			// A hungry hero eats the food of its first hot slot (hot key 1)
			Game.Player.SatietyFloat = new Engine.Common.FixFloat(40, 0.0f);
			Game.Player.Equipment.Storage.GetCell((int)EquipmentSlot.Slot1).CreatePack("ID_20", 2);
			Game.Feed("wait 1");
			string aHungry = aSatiety.Text;
			Assert.StartsWith("40/", aHungry);
			Game.Feed("action HotKey1", "wait 90");
			Assert.True(Game.Player.SatietyFloat.Round() > 40);
			Assert.NotEqual(aHungry, aSatiety.Text);
			Assert.Contains(mHud.GetComponentsInChildren<EffectView>(), theView => theView.LastEffect != null);
		}

		// J27: the scene's name, a log message and a hit's flying text show and leave after the game's own show times (5 s, 30 s, 1.3 s)
		[Fact]
		public void MessagesAndFlyingTextsShowAndLeave()
		{
			MessageBox aBig = GameForm.GetBigMessageBox();
			Assert.True(aBig.IsBusy);
			Assert.Contains("SIBERIA", aBig.Text);
			Game.Feed("wait 400");
			Assert.False(aBig.IsBusy);

			// The berries picked at the ripe bush (x -10) by the held Use key are logged for 30 s
			Game.Feed("action MoveLeft 2.5", "wait 480", "action Use 3");
			Game.Until(() => Array.Exists(GameForm.GetGameLog().GetComponentsInChildren<GameLogMessageView>(), theView => theView.MessageText != ""), "the berries logged", 200);
			GameLogMessageView aView = Array.Find(GameForm.GetGameLog().GetComponentsInChildren<GameLogMessageView>(), theView => theView.MessageText != "");
			Game.Feed("wait 30");
			Assert.True(aView.Shown);
			Game.Feed("wait 1740");
			Assert.True(aView.gameObject.activeSelf);
			Game.Feed("wait 100");
			Assert.False(aView.gameObject.activeSelf);

			// The starting lamp used where it can't be: its flying text rises and leaves
			Quavetro.Game.FlyingTexts.FlyingTextSource aSource = Game.Field<Quavetro.Game.FlyingTexts.FlyingTextSource>(Game.Player.Behaviour, "mMsgFlyingText");
			System.Collections.IList aTexts = Game.Field<System.Collections.IList>(aSource, "mFlyingTexts");
			Game.Feed("action Inventory", "wait 2", "click Tabs/Consumables", "wait 2", "select Bag3/Cell0", "wait 1", "action Activate", "wait 5");
			Assert.Single(aTexts);
			Game.Feed("wait 90");
			Assert.Empty(aTexts);
		}

		// J25: hot keys 1-4 use their slots' food; with the hero screen open a hot slot's stack moves to the food bag
		// (Select held with Activate), and Drop throws the bag's stack into the world
		[Fact]
		public void HotKeysUseTheirSlotsAndStacksMoveAndDrop()
		{
			Game.Player.SatietyFloat = new Engine.Common.FixFloat(5, 0.0f);
			Storage aSlots = Game.Player.Equipment.Storage;
			for (int i = 0; i < 4; i++)
			{
				aSlots.GetCell((int)EquipmentSlot.Slot1 + i).CreatePack("ID_20", 2);
			}
			Game.Feed("action HotKey1", "wait 60", "action HotKey2", "wait 60", "action HotKey3", "wait 60", "action HotKey4", "wait 60");
			for (int i = 0; i < 4; i++)
			{
				Assert.Equal(1, aSlots.GetCell((int)EquipmentSlot.Slot1 + i).ItemCount);
			}

			Storage aFood = Game.Player.Inventory.GetStorage(Inventory.StorageType.FoodBag);
			int aCount = aFood.GetCell(0).ItemCount;
			Game.Feed("action Inventory", "wait 2", "select mEquipmentView/Cell" + (int)EquipmentSlot.Slot1, "wait 1", "action MoveFullStak", "action Activate", "wait 2");
			Assert.True(aSlots.GetCell((int)EquipmentSlot.Slot1).IsEmpty);
			Assert.Equal(aCount + 1, aFood.GetCell(0).ItemCount);

			Game.Feed("click Tabs/Food", "wait 2", "select Bag2/Cell0", "wait 1", "action Drop", "wait 2");
			Assert.True(aFood.GetCell(0).IsEmpty);
			Assert.Contains(Kernel.GameSession.Loots.GetGroup(Game.Player.Location),
				theLoot => theLoot.Pack != null && theLoot.Pack.ItemId == "ID_20" && theLoot.Pack.ItemCount == aCount + 1);
		}

		// J26: the chat key opens the chat input; a typed line sent with Return shows in the chat, an empty one sends
		// nothing; a console command is answered and done
		[Fact]
		public void ChatShowsSaidLinesAndRunsConsoleCommands()
		{
			TMPro.TMP_InputField aInput = Game.Field<TMPro.TMP_InputField>(mHud, "mChatInput");
			TMPro.TextMeshProUGUI aChat = Game.Field<TMPro.TextMeshProUGUI>(mHud, "mChatText");
			Game.Feed("action Chat", "wait 2");
			Assert.True(aInput.gameObject.activeSelf);
			Game.Feed("text mChatInput Hello world", "key Return", "wait 2");
			Assert.False(aInput.gameObject.activeSelf);
			Assert.Contains("Hello world", aChat.text);

			string aText = Kernel.GameSession.Chat.GetText();
			Game.Feed("action Chat", "wait 2", "key Return", "wait 2");
			Assert.False(aInput.gameObject.activeSelf);
			Assert.Equal(aText, Kernel.GameSession.Chat.GetText());

			Quavetro.Game.Base.Location aWorkshop = Quavetro.Game.Base.Lands.GetWorkshop(Game.Player.HomeLand);
			Game.Feed("action Chat", "wait 2", "text mChatInput /teleport " + aWorkshop, "key Return", "wait 2");
			Assert.Contains("/teleport " + aWorkshop + ": Ok", Kernel.GameSession.Chat.GetText());
			Game.LoadScene(Quavetro.Game.Base.Locations.GetSceneName(aWorkshop), true);
			Assert.Equal(aWorkshop, Kernel.SceneLoader.location);
		}

		// J28: a creature let out of its trap item (Drop) beside the hero; hovering it shows its health bar, leaving hides it
		[Fact]
		public void HoveringACreatureShowsItsHealthBar()
		{
			Game.Player.Inventory.AddItemToBags("ID_402", 1);
			Game.Feed("action Inventory", "wait 2", "click Tabs/Consumables", "wait 2", "select Bag3/Cell1", "wait 1", "action Drop", "wait 2", "click Hero/Close", "wait 30");
			Vector3 aCreature = UnityEngine.Object.FindObjectOfType<Quavetro.Game.Fauna.CreatureTrigger>().transform.position;
			Vector3 aScreen = Engine.DContainer.Resolve<Quavetro.Game.Entities.SceneCamera>().Camera.WorldToScreenPoint(aCreature);
			Game.Feed("mouse " + aScreen.x + " " + aScreen.y, "wait 2");
			Assert.True(mHud.HealthBar.gameObject.activeSelf);
			Assert.Contains("SKELETON", mHud.HealthBar.HpText);
			Game.Feed("mouse 0 0", "wait 2");
			Assert.False(mHud.HealthBar.gameObject.activeSelf);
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

		// J31: a new game's character choice OK shows the blocking message with its localized text while the world is created; it goes with the scene's load
		[Fact]
		public void DialogsShowLocalizedText()
		{
			Game.ExitToMainMenu();
			Game.Feed("click Play", "wait 5", "click Slot1/NewGame", "wait 30", "click WorldSettings/mOkButton", "wait 30", "click mCharacter0", "click CharacterChoice/mOkButton", "wait 2");
			MessageBlockForm aBlock = Kernel.FormManager.Get<MessageBlockForm>();
			Assert.Same(aBlock.gameObject, Kernel.FormManager.TopForm);
			Assert.Equal("Creating the world...", aBlock.Text);
			Game.Until(() => Kernel.FormManager.Get<MessageBlockForm>() == null, "the message gone", 600);
			Assert.Contains("World created", Game.Log);
		}

		// J33: a scene tip placed as the scene holds it (its trigger area) fades in when the hero walks into it
		[Fact]
		public void SceneTipShowsWhenTheHeroWalksIn()
		{
			Vector2 aHero = Game.Player.Position;
			Game.Feed("place SceneTip " + (aHero.x + 2.0f) + " " + aHero.y + " Tip", "set BoxCollider2D", "set BoxCollider2D.isTrigger = true",
				"set BoxCollider2D.size = 1, 10", "wait 90");
			Quavetro.Game.SceneTips.SceneTip aTip = GameObject.Find("Tip").GetComponent<Quavetro.Game.SceneTips.SceneTip>();
			Assert.True(aTip.Hidden);
			Game.Feed("action MoveRight 1", "wait 150");
			Assert.True(aTip.Shown);
		}
	}
}
