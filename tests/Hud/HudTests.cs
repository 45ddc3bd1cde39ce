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
			Prefabs.Hud();
			Prefabs.Hero();
			Game.StartNewGame(ActorClass.Warrior);
			mHud = Kernel.FormManager.Get<GameForm>();
		}

		public void Dispose()
		{
			System.IO.File.WriteAllText("/tmp/hud-game.log", Game.Log);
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

		// J24: the HUD is the top form, bound to the hero: its money follows the hero's
		[Fact]
		public void HudFollowsTheHerosMoney()
		{
			Assert.Same(mHud.gameObject, Kernel.FormManager.TopForm);
			TMPro.TextMeshProUGUI aMoney = Prefabs.Get<TMPro.TextMeshProUGUI>(mHud, "mMoneyTextMesh");
			Assert.Equal(Game.Player.Money.ToString(), aMoney.text);

			Game.Player.Money += 25;
			Assert.Equal(Game.Player.Money.ToString(), aMoney.text);
			Assert.False(mHud.Lock);
		}

		// J29 (and issue 11): the Hp and satiety bars and texts change when the hero is hit and when it eats
		[Fact]
		public void HpAndSatietyChangeWhenTheHeroIsHitAndEats()
		{
			PlayerCharacteristics aBars = Prefabs.Get<PlayerCharacteristics>(mHud, "mPlayerCharacteristics");
			Engine.UI.TextLabel aHp = Prefabs.Get<Engine.UI.TextLabel>(aBars, "healthText");
			Engine.UI.TextLabel aSatiety = Prefabs.Get<Engine.UI.TextLabel>(aBars, "hungerText");
			Game.Frames(1);
			Assert.Equal("100/100", aHp.Text);

			Hit(10);
			Game.Frames(1);
			Assert.Equal(Game.Player.Hp + "/100", aHp.Text);
			Assert.True(Game.Player.Hp < 100);
			Assert.Equal(Game.Player.HpRatio, Prefabs.Get<UnityEngine.UI.Image>(aBars, "healthBar").fillAmount);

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
			Game.SetField(Prefabs.Get<GameLogMessageView>(aLog, "mMessageView"), "mShowDuration", 2.0f);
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
		}
	}
}
