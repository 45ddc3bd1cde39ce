using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Quavetro.Game.Utils;
using Balancer = Quavetro.Game.Balancer;
using GameKernel = Quavetro.Game.Kernel;

using Tests.Support;

namespace Tests.Editor
{
	// The balance editor (GEMain in the DEV scene), the balancer and the form preview, each run from the player's start
	// with its scene open (`dotnet run --project player -- FRAMES SCENE < tests/Editor/Lines/<file>.txt`), on a
	// temporary copy of the shipped data.
	[Collection("EngineHost")]
	public class BalanceEditorTests : IDisposable
	{
		private readonly StringWriter mLog = new StringWriter();
		private readonly TextWriter mConsole = Console.Out;
		private readonly string mBalances;

		public BalanceEditorTests()
		{
			Game.UseTempData();
			mBalances = Path.Combine(Game.DataPath, "StreamingAssets", "GameData", "Balance");
		}

		public void Dispose()
		{
			Console.SetOut(mConsole);
			Game.Shutdown();
		}

		// As the player starts with that scene open: the lines of the file fed, the frames run until the last line;
		// every control a line names was drawn and nothing failed
		private void Play(string theScene, string theFile, [CallerFilePath] string theSource = null)
		{
			Console.SetOut(mLog);
			SceneManager.LoadScene(theScene);
			EngineHost.Frame();
			using (StreamReader aLines = new StreamReader(Path.Combine(Path.GetDirectoryName(theSource), "Lines", theFile)))
			{
				EngineHost.Script(aLines);
			}
			Console.SetOut(mConsole);
			Assert.DoesNotContain("[Exception]", mLog.ToString());
			Assert.DoesNotContain("[Warning]", mLog.ToString());
		}

		private string Table(string theFile, string theBalance = "test_1")
		{
			return File.ReadAllText(Path.Combine(mBalances, theBalance, theFile)).Replace("\r", "");
		}

		// J135: the 15 editors open; Reload drops an unsaved change and opens DEV again; Start game goes to the logo
		[Fact]
		public void EditorShellOpensEditorsReloadsAndStartsTheGame()
		{
			Play("DEV", "J135.txt");
			Assert.Equal(4, GameKernel.GameBalance.Lands.Count);
			Assert.Equal("Logo", SceneManager.GetActiveScene().name);
			Assert.Null(UnityEngine.Object.FindObjectOfType<GEMain>());
		}

		// J136: a list editor adds an entry and changes another, refuses a text in a number field, saves its table
		[Fact]
		public void ListEditorAddsChangesRefusesAndSaves()
		{
			Play("DEV", "J136.txt");
			Assert.Equal("5\nSiberia 100\nStone 154\nSwamp 154\nForest 154\nTown 200\n", Table("LandSettings.txt"));
		}

		// J137: a balance is duplicated, renamed, exported (again over its export) and loaded after Reload; the last balance can't be deleted
		[Fact]
		public void BalancesAreCopiedRenamedExportedLoadedAndDeleted()
		{
			Play("DEV", "J137.txt");
			Assert.EndsWith("mine", GameKernel.GameBalance.BalancePath);
			Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(Game.DataPath), "ExportBalance", "mine", "ActorSettings.txt")));
			Assert.Equal(new[] { "mine", "settings.txt" }, Directory.GetFileSystemEntries(mBalances).Select(Path.GetFileName).OrderBy(theName => theName));
			Assert.Equal("mine 1 mine", Table("settings.txt", "").Trim());
		}

		// J138: a characteristic is added (its refused max kept) and its enum written; a team setting is changed
		[Fact]
		public void RpgAndStaffEditorsSaveTheirTablesAndTheEnum()
		{
			// The project's script folder that "Save Enum" writes into, as src/Assets holds it
			string anEnum = Path.Combine(Game.DataPath, "Scripts", "Quavetro", "Game", "Settings", "Characteristics", "Characteristics.cs");
			Directory.CreateDirectory(Path.GetDirectoryName(anEnum));
			Play("DEV", "J138.txt");
			Assert.Contains("\n33 Luck Int Unit \\e \\e -2147483648 2147483647 1", Table("CharacteristicSettings.txt"));
			Assert.Contains("\t\tLuck = 33,", File.ReadAllText(anEnum));
			Assert.StartsWith("75", Table("TeamSettings.txt"));
		}

		// J139: a creature is added (its refused experience kept), the day cycle and the music changed; reloaded
		[Fact]
		public void WorldEditorsSaveCreaturesDayCycleAndMusic()
		{
			Play("DEV", "J139.txt");
			Quavetro.Game.Settings.Creature aCreature = GameKernel.GameBalance.Creatures.Get("ID_0000");
			Assert.Equal("GREY_WOLF", aCreature.NameId);
			Assert.Equal("WolfAI", aCreature.AiType);
			Assert.Equal(0, aCreature.Exp.Min);
			Assert.Equal(90, GameKernel.GameBalance.DayCycleSettings.HourLength);
			Assert.Equal(5, GameKernel.GameBalance.Audio.soundTracks.Count);
		}

		// J140: a castle is added (its refused threshold kept), the dungeons' earthquake period changed
		[Fact]
		public void BuildingAndDungeonEditorsSaveTheirTables()
		{
			Play("DEV", "J140.txt");
			Assert.StartsWith("2\n", Table("CastleSettings.txt"));
			Assert.Contains("\nNULL 0.1\n", Table("CastleSettings.txt"));
			Assert.StartsWith("4 720", Table("DungeonSettings.txt"));
		}

		// J141: an item is added (its refused stack size kept), a recipe added, an achievement changed
		[Fact]
		public void ItemRecipeAndAchievementEditorsSaveTheirTables()
		{
			Play("DEV", "J141.txt");
			Assert.Contains("\nID_0 \\e Unknown 2147483647 30 ", Table("Items.txt"));
			Assert.StartsWith("5\n", Table("RescipesSettings.txt"));
			Assert.Contains("\nID_6001 25\n", Table("AchievmentSettings.txt"));
		}

		private RawActionStatistic PlayFight()
		{
			Play("Balancer", "Balancer.txt");
			return global::Engine.DContainer.Resolve<RawActionStatistic>();
		}

		// J142: the screen's Start runs the fight of the chosen bot and creature at the typed speed to its end;
		// each next Start fights with the class and weapon then chosen (the Warrior with the sword: hits of 15; none typed
		// over it: his unarmed hits of 5; the sword typed again, then the Shaman chosen: none of the Warrior's items, hits of 5)
		[Fact]
		public void BalancerSimulatesTheFightToItsEnd()
		{
			RawActionStatistic aStatistic = PlayFight();
			Assert.Equal(3.0f, Time.timeScale);
			Assert.True(Balancer.BalancerKernel.Instance.model.Finished.Value);
			Assert.Equal("StartSession", aStatistic.Actions.First().Type);
			Assert.Equal(new[] { "Die", "StopSession" }, aStatistic.Actions.Skip(aStatistic.Actions.Count - 2).Select(theAction => theAction.Type));

			Console.SetOut(mLog);
			Game.Feed("text leftPanel/ItemsLayout(Clone)/inputTemplate(Clone)#0 ID_600", "wait 1", "click startButton", "wait 600",
				"text leftPanel/ItemsLayout(Clone)/inputTemplate(Clone)#0 none", "wait 1", "click startButton", "wait 600",
				"text leftPanel/ItemsLayout(Clone)/inputTemplate(Clone)#0 ID_600", "wait 1",
				"choose leftPanel/ItemsLayout(Clone)/drowpTemplate(Clone) Shaman", "wait 1", "click startButton", "wait 600");
			Console.SetOut(mConsole);
			string[] aFights = mLog.ToString().Split("Type: StartSession");
			Func<int, string[]> aBotHits = theFight => aFights[theFight].Split('\n').Where(theLine => theLine.Contains("Initiator: Quavetro.Game.Bot.BotPlayer")).Distinct().ToArray();
			Assert.Contains(" Damage 15 ", Assert.Single(aBotHits(2)));
			Assert.Contains(" Damage 5 ", Assert.Single(aBotHits(3)));
			Assert.Contains(" Damage 5 ", Assert.Single(aBotHits(4)));
			Assert.DoesNotContain("[Exception]", mLog.ToString());
		}

		// J143: the screen shows the result of both sides
		[Fact]
		public void BalancerScreenShowsTheResult()
		{
			PlayFight();
			string aResult = Game.Field<UnityEngine.UI.Text>(UnityEngine.Object.FindObjectOfType<BalancerPresenter>(), "resultText").text;
			Assert.Contains(" Name: Warrior \n Win: True \n Hits: ", aResult);
			Assert.Contains(" Name: Wolf \n Win: False \n Hits: ", aResult);
			Assert.Contains(" Drop :", aResult);
			Assert.Contains("\tID_36:", aResult);
		}

		// J144: the hits of both sides are in the action log and the balancer's output
		[Fact]
		public void CombatActionLogHoldsTheHits()
		{
			RawActionStatistic aStatistic = PlayFight();
			Assert.Contains(aStatistic.Get(RawActionStatistic.Hit), theAction => theAction.Initiator is Quavetro.Game.Bot.BotPlayer);
			Assert.Contains(aStatistic.Get(RawActionStatistic.Hit), theAction => theAction.Initiator is Quavetro.Game.Fauna.Creature);
			Assert.Contains("Action -> Type: Hit  Initiator: Quavetro.Game.Bot.BotPlayer  Object: Quavetro.Game.Fauna.Creature Damage ", mLog.ToString());
		}

		// J142, J143: the class and the creature chosen in their dropdowns fight, hitting by their balance values (the
		// Valkyrie's Damage 5, the Skeleton's 6, his HpMax 50); an option the dropdown lacks changes nothing
		[Fact]
		public void BalancerFightsTheChosenClassAndCreature()
		{
			Play("Balancer", "BalancerChoice.txt");
			string aResult = Game.Field<UnityEngine.UI.Text>(UnityEngine.Object.FindObjectOfType<BalancerPresenter>(), "resultText").text;
			Assert.Contains(" Name: Valkyrie \n Win: True \n Hits: 10 \n Normal Damage: 50 ", aResult);
			Assert.Contains(" Name: Skeleton \n Win: False \n Hits: ", aResult);
			Assert.Contains("Object: Quavetro.Game.Bot.BotPlayer Damage 6 ", mLog.ToString());
			EngineHost.Feed("choose rigthPanel/ItemsLayout(Clone)/drowpTemplate(Clone) Dragon");
			EngineHost.Frame();
			Assert.Equal("ID_2002", Balancer.BalancerKernel.Instance.model.Creature.Id);
		}

		// J145: the form preview kernel opens the forms named by its children
		[Fact]
		public void FormPreviewKernelOpensTheFormsOfItsChildren()
		{
			Play("FormPreview", "FormPreview.txt");
			Assert.True(Balancer.TestKernel.FormManager.Contains("Credits"));
			Assert.True(Balancer.TestKernel.FormManager.Contains("MessageDialog"));
		}
	}
}
