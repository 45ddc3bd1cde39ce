using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Balancer = Quavetro.Game.Balancer;
using GameKernel = Quavetro.Game.Kernel;

using Tests.Support;

namespace Tests.Editor
{
	// The in-game balance editor (GEMain in the DEV scene) driven by input lines, and the balancer tool.
	// The game runs on a temporary copy of the shipped data (QUAVETRO_DATA_PATH).
	[Collection("EngineHost")]
	public class BalanceEditorTests : IDisposable
	{
		private static readonly string[] sEditors =
		{
			"Loader", "RPGS", "Staff", "Lands", "Fauna", "Flora", "Buildings", "Dungeons", "Items", "Recipes", "Audio",
			"Quests", "Achievements", "Other", "Day Cycle"
		};

		private readonly string mRoot;
		private readonly string mAssets;
		private readonly string mBalances;
		private readonly StringWriter mLog = new StringWriter();

		public BalanceEditorTests()
		{
			Game.UseTempData();
			mAssets = Game.DataPath;
			mRoot = Path.GetDirectoryName(mAssets);
			mBalances = Path.Combine(mAssets, "StreamingAssets", "GameData", "Balance");
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// A frame whose output goes to the log
		private void Frame()
		{
			Logged(EngineHost.Frame);
		}

		private void Logged(Action theAction)
		{
			TextWriter anOut = Console.Out;
			Console.SetOut(mLog);
			try
			{
				theAction();
			}
			finally
			{
				Console.SetOut(anOut);
			}
		}

		// One frame per input line; the lines of one string joined by '|' go in the same frame
		private void Input(params string[] theLines)
		{
			foreach (string aLine in theLines)
			{
				foreach (string aPart in aLine.Split('|'))
				{
					EngineHost.Feed(aPart);
				}
				Frame();
			}
		}

		private void RunUntilScene(string theName)
		{
			for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != theName; i++)
			{
				Frame();
			}
			Assert.Equal(theName, SceneManager.GetActiveScene().name);
		}

		// The game starts (its Kernel, the logo, the main menu), then the DEV scene opens; the scene is not written, its editor is placed
		private void OpenEditor()
		{
			new GameObject("Kernel").AddComponent<GameKernel>();
			// The scenes are not written either: their settings object tells the loader the scene is in
			RunUntilScene("Logo");
			Input("place SceneSettings 0 0");
			RunUntilScene("MainMenu");
			Input("place SceneSettings 0 0");
			for (int i = 0; i < 600 && GameKernel.SceneLoader.IsBusy; i++)
			{
				Frame();
			}
			SceneManager.LoadScene(Locations.GetName(Location.DEV));
			RunUntilScene("DEV");
			Input("place GEMain 0 0");
		}

		// Every control an input line named was drawn, and no editor code failed (other parts of the game, like the
		// logo form left open by the game's start, may log their own errors)
		private void AssertClean()
		{
			Frame();
			string aLog = mLog.ToString();
			Assert.DoesNotContain("was drawn", aLog);
			foreach (string anError in aLog.Split(new string[] { "[Exception]" }, StringSplitOptions.None).Skip(1))
			{
				string[] aLines = anError.Split('\n');
				string aTrace = aLines[0] + string.Join("\n", aLines.Skip(1).TakeWhile(theLine => theLine.StartsWith("   ")));
				Assert.DoesNotMatch(@"Quavetro\.Game\.(Utils|GameEditor|Balancer)\.(GE|Balancer)|BalancerPresenter\.", aTrace);
			}
		}

		private string Table(string theBalance, string theFile)
		{
			return File.ReadAllText(Path.Combine(mBalances, theBalance, theFile));
		}

		private string[] Words(string theBalance, string theFile)
		{
			return Table(theBalance, theFile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		}

		// The item count that starts a table file
		private int Count(string theBalance, string theFile)
		{
			return int.Parse(Words(theBalance, theFile)[0]);
		}

		// J135: the editor shell answers its 15 editor buttons; "Reload" reloads the balance and the DEV scene; "Start game" opens the logo
		[Fact]
		public void EditorShellOpensEditorsReloadsAndStartsTheGame()
		{
			OpenEditor();
			foreach (string anEditor in sEditors)
			{
				Input("gui " + anEditor);
			}
			AssertClean();

			File.WriteAllText(Path.Combine(mBalances, "test_1", "LandSettings.txt"), "1\nSiberia 77\n");
			Input("gui Reload");
			Assert.Equal(1, GameKernel.GameBalance.Lands.Count);
			Assert.Equal(77, GameKernel.GameBalance.Lands.GetByIndex(0).DroughtDuration);
			RunUntilScene("DEV");
			Assert.Null(UnityEngine.Object.FindObjectOfType<GEMain>());

			Input("place GEMain 0 0", "gui Start game");
			RunUntilScene("Logo");
			Assert.Null(UnityEngine.Object.FindObjectOfType<GEMain>());
			AssertClean();
		}

		// J136: a list editor adds, edits, sorts and removes items; "Save" writes its table
		[Fact]
		public void ListEditorAddsEditsRemovesAndSaves()
		{
			int aLands = Count("test_1", "LandSettings.txt");
			OpenEditor();
			Input("gui Lands", "gui Add", "gui \u25ba Lands", "gui \u25ba Town", "guitext 1 200", "gui Sort", "gui Save");
			Assert.Equal(aLands + 1, Count("test_1", "LandSettings.txt"));
			Assert.Contains("Town 200", Table("test_1", "LandSettings.txt"));

			Input("gui Remove 'Town'", "gui Save");
			Assert.Equal(aLands, Count("test_1", "LandSettings.txt"));
			Assert.DoesNotContain("Town", Table("test_1", "LandSettings.txt"));
			AssertClean();
		}

		// J137: balance versions are duplicated, renamed, exported and deleted on disk; the game loads the chosen one
		[Fact]
		public void BalanceVersionsAreCopiedRenamedExportedAndDeleted()
		{
			OpenEditor();
			Input("gui Loader", "gui Duplicate test_1");
			Assert.True(File.Exists(Path.Combine(mBalances, "test_1Copy", "ActorSettings.txt")));
			Assert.Contains("test_1Copy", File.ReadAllText(Path.Combine(mBalances, "settings.txt")));

			// Chooses the copy and renames it
			Input("gui test_1", "gui test_1Copy", "guitext 1 balancer", "gui Rename test_1Copy to");
			Assert.False(Directory.Exists(Path.Combine(mBalances, "test_1Copy")));
			Assert.True(File.Exists(Path.Combine(mBalances, "balancer", "ActorSettings.txt")));

			Input("gui Export balancer");
			Assert.True(File.Exists(Path.Combine(mRoot, "ExportBalance", "balancer", "ActorSettings.txt")));

			// "Load" makes it the game's balance
			Input("gui Load balancer", "gui Reload");
			Assert.EndsWith("balancer", GameKernel.GameBalance.BalancePath);
			Assert.Equal(Count("balancer", "ActorSettings.txt"), GameKernel.GameBalance.Actors.Count);
			RunUntilScene("DEV");

			Input("place GEMain 0 0", "gui Loader", "gui Delete balancer");
			Assert.False(Directory.Exists(Path.Combine(mBalances, "balancer")));
			Assert.Equal("test_1 1 test_1", File.ReadAllText(Path.Combine(mBalances, "settings.txt")).Replace("\n", " ").Trim());
			AssertClean();
		}

		// J138: RPG and staff editors: a characteristic is added and its enum written; a team setting is changed; both saved
		[Fact]
		public void RpgAndStaffEditorsSaveTheirTables()
		{
			// The project's script folder that "Save Enum" writes into
			string aCharacteristics = Path.Combine(mAssets, "Scripts", "Quavetro", "Game", "Settings", "Characteristics");
			Directory.CreateDirectory(aCharacteristics);
			int aCount = Count("test_1", "CharacteristicSettings.txt");
			OpenEditor();
			Input("gui RPGS", "gui \u25ba Characteristics", "gui Add", "gui Save Enum", "gui Save");
			Assert.Equal(aCount + 1, Count("test_1", "CharacteristicSettings.txt"));
			string anEnum = File.ReadAllText(Path.Combine(aCharacteristics, "Characteristics.cs"));
			Assert.Contains("public enum CharacteristicType", anEnum);
			Assert.Contains(" = " + aCount + ",", anEnum);

			Input("gui Staff", "gui \u25ba Teams", "guitext 1 75", "gui Save");
			Assert.StartsWith("75", Table("test_1", "TeamSettings.txt"));
			Assert.Equal(75, GameKernel.GameBalance.Teams.PrizeChance);
			AssertClean();
		}

		// J139: world editors: a creature is added and set up, the day cycle and the music changed; the game loads them
		[Fact]
		public void WorldEditorsSaveCreaturesDayCycleAndMusic()
		{
			int aCreatures = Count("test_1", "EnemySettings.txt");
			int aTracks = int.Parse(Words("test_1", "AudioSettings.txt")[1]);
			OpenEditor();
			// The fauna editor's foldout and the creature list's bear the same name: the two lines open both
			Input("gui Fauna", "gui \u25ba Creatures|gui \u25ba Creatures", "gui Add", "gui \u25ba ID_0000 [prefabName] '{default}'",
				"gui \u25ba NULL", "gui WolfAI", "guitext 2 GREY_WOLF", "gui Save");
			Assert.Equal(aCreatures + 1, Count("test_1", "EnemySettings.txt"));
			Assert.Contains("GREY_WOLF", Table("test_1", "EnemySettings.txt"));

			Input("gui Day Cycle", "guitext 1 90", "gui Save");
			Input("gui Audio", "gui \u25ba Sound tracks", "gui Add new Sound", "gui Save");
			Assert.Equal(aTracks + 1, int.Parse(Words("test_1", "AudioSettings.txt")[1]));

			Input("gui Reload");
			Quavetro.Game.Settings.Creature aCreature = GameKernel.GameBalance.Creatures.Get("ID_0000");
			Assert.Equal("GREY_WOLF", aCreature.NameId);
			Assert.Equal("WolfAI", aCreature.AiType);
			Assert.Equal(90, GameKernel.GameBalance.DayCycleSettings.HourLength);
			Assert.Equal(aTracks + 1, GameKernel.GameBalance.Audio.soundTracks.Count);
			AssertClean();
		}

		// J140: building and dungeon editors: a castle is added, the dungeons' earthquake period changed; both saved
		[Fact]
		public void BuildingAndDungeonEditorsSaveTheirTables()
		{
			int aCastles = Count("test_1", "CastleSettings.txt");
			OpenEditor();
			Input("gui Buildings", "gui \u25ba Castle", "gui Add", "gui Save");
			Assert.Equal(aCastles + 1, Count("test_1", "CastleSettings.txt"));

			Input("gui Dungeons", "gui \u25ba Dungeons", "guitext 1 720", "gui Save");
			Assert.Equal("720", Words("test_1", "DungeonSettings.txt")[1]);
			AssertClean();
		}

		// J141: item, recipe, quest, achievement and other editors save their tables
		[Fact]
		public void ItemRecipeQuestAndOtherEditorsSaveTheirTables()
		{
			int anItems = Count("test_1", "Items.txt");
			int aRecipes = Count("test_1", "RescipesSettings.txt");
			int aMessages = Count("test_1", "MessageSettings.txt");
			OpenEditor();
			Input("gui Items", "gui \u25ba Items|gui \u25ba Items", "gui Add", "gui Save");
			Assert.Equal(anItems + 1, Count("test_1", "Items.txt"));
			Assert.Contains("ID_0 ", Table("test_1", "Items.txt"));

			Input("gui Recipes", "gui Add", "gui Save");
			Assert.Equal(aRecipes + 1, Count("test_1", "RescipesSettings.txt"));

			Input("gui Quests", "gui \u25ba Messages", "gui Add", "gui Save");
			Assert.Equal(aMessages + 1, Count("test_1", "MessageSettings.txt"));

			Input("gui Achievements", "guitext 1 25", "gui Save");
			// The first achievement's value
			Assert.Equal("25", Words("test_1", "AchievmentSettings.txt")[2]);

			File.Delete(Path.Combine(mBalances, "test_1", "ChestSettings.txt"));
			Input("gui Other", "gui Save");
			Assert.True(File.Exists(Path.Combine(mBalances, "test_1", "ChestSettings.txt")));
			AssertClean();
		}

		// The balancer scene with the balance "balancer" (a copy of the shipped one). The scene is not written: its objects
		// are made here, all of them before any Awake, as Unity reads a scene, the kernel first (it starts before the
		// scene's other scripts); the start points of the bot and the mob are set
		private Balancer.BalancerKernel OpenBalancer(Func<GameObject> theScreen = null)
		{
			Game.CopyFolder(Path.Combine(mBalances, "test_1"), Path.Combine(mBalances, "balancer"));
			File.WriteAllText(Path.Combine(mBalances, "settings.txt"), "test_1 2 test_1 balancer\n");

			GameObject aSettingsObject = new GameObject("SceneSettings");
			aSettingsObject.SetActive(false);
			Balancer.Scenes.SceneSettings aSettings = aSettingsObject.AddComponent<Balancer.Scenes.SceneSettings>();
			GameObject aBotPoint = new GameObject("BotStart");
			aBotPoint.transform.position = new Vector3(-2.0f, 0.0f, 0.0f);
			GameObject aMobPoint = new GameObject("MobStart");
			aMobPoint.transform.position = new Vector3(2.0f, 0.0f, 0.0f);
			aSettings.startPlayerPosition = new Transform[] { aBotPoint.transform, aMobPoint.transform };
			GameObject aKernelObject = new GameObject("BalancerKernel");
			aKernelObject.SetActive(false);
			Balancer.BalancerKernel aKernel = aKernelObject.AddComponent<Balancer.BalancerKernel>();
			GameObject aScreen = theScreen != null ? theScreen() : null;

			// The kernel's Awake (not logged here) reports that the stand-in's Resources have no Config asset and no
			// scene camera prefab; the rest of the kernel's start runs
			aKernelObject.SetActive(true);
			aSettingsObject.SetActive(true);
			if (aScreen != null)
			{
				aScreen.SetActive(true);
			}
			Frame();
			return aKernel;
		}

		// The prefabs of the fight with the parts the game's designers gave them: the scene camera's (the creature's
		// behaviour takes it) and the wolf's "[E]" prefab (as World.Creature does; the balancer loads it by its own prefab
		// paths); the bot's prefab "PlayerComputer" has its parts in its description
		private static void FightPrefabs()
		{
			GameObject aCamera = Resources.Load<GameObject>(Balancer.BalancerKernel.Paths.Get("SceneCamera"));
			if (aCamera.GetComponent<Quavetro.Game.Entities.SceneCamera>() == null)
			{
				aCamera.AddComponent<Camera>();
				aCamera.AddComponent<Quavetro.Game.Entities.SceneCamera>();
			}
			GameObject aPrefab = Resources.Load<GameObject>(Balancer.BalancerKernel.PrefabPaths.GetPath("[E]Wolf"));
			if (aPrefab.GetComponent<Quavetro.Game.Fauna.CreatureBehaviour>() != null)
			{
				return;
			}
			aPrefab.AddComponent<Rigidbody2D>();
			aPrefab.AddComponent<BoxCollider2D>();
			Quavetro.Game.Fauna.CreatureBehaviour aBehaviour = aPrefab.AddComponent<Quavetro.Game.Fauna.CreatureBehaviour>();
			aPrefab.AddComponent<Quavetro.Game.Rpgs.HpOwner>();
			GameObject aSkeleton = new GameObject("Skeleton");
			aSkeleton.transform.SetParent(aPrefab.transform);
			Spine.Unity.SkeletonAnimation aAnimation = aSkeleton.AddComponent<Spine.Unity.SkeletonAnimation>();
			GameObject aBound = new GameObject("Bound");
			aBound.transform.SetParent(aSkeleton.transform);
			aBound.AddComponent<Quavetro.Game.Fauna.CreatureCollisionDetector>();
			GameObject aTrigger = new GameObject("Trigger");
			aTrigger.transform.SetParent(aSkeleton.transform);
			aTrigger.AddComponent<CircleCollider2D>();
			aTrigger.AddComponent<Quavetro.Game.Fauna.CreatureTrigger>();
			aBehaviour.animator.anim = aAnimation;
			aBehaviour.animator.runAnimaton = new string[] { "run" };
			aBehaviour.animator.idleAnimaton = new string[] { "idle" };
			aBehaviour.animator.attackAnimation = new string[] { "attack" };
			aBehaviour.animator.hitAnimation = new string[] { "hit" };
			aBehaviour.animator.waitAnimation = "wait";
			aBehaviour.animator.dieAnimation = "death";
		}

		// The fight runs by itself, frames until its result
		private void RunFight(Balancer.BalancerKernel theKernel)
		{
			for (int i = 0; i < 3000 && !theKernel.model.Finished.Value; i++)
			{
				Frame();
			}
			Assert.True(theKernel.model.Finished.Value, "the fight ended");
			Frame();
		}

		// The blows of the fight dealt by hand (the wolf's prefab left blank, its behaviour that chooses when to strike
		// missing): the wolf strikes the bot once, then the bot strikes the wolf until it dies, a blow a frame
		private void Fight()
		{
			Quavetro.Game.Bot.BotPlayer aBot = global::Engine.DContainer.Resolve<Quavetro.Game.Actors.IActorManager>().Bots[0];
			Quavetro.Game.Fauna.Creature aWolf = global::Engine.DContainer.Resolve<Quavetro.Game.Fauna.IFaunaManager>().GetCreature(0);
			Assert.Equal("ID_2001", aWolf.DataId);
			bool aHit = false;
			Logged(() => aHit = aWolf.Hit(aBot));
			Assert.True(aHit);
			for (int i = 0; i < 100 && !aWolf.Dead; i++)
			{
				Frame();
				Logged(() => aHit = aBot.Hit(aWolf));
				Assert.True(aHit);
			}
			Frame();
		}

		// J142: the balancer creates a bot and a mob group from the balance, logs the fight and stops when one dies
		[Fact]
		public void BalancerSimulatesABotAgainstAMobGroup()
		{
			Balancer.BalancerKernel aKernel = OpenBalancer();
			FightPrefabs();
			aKernel.model.Actor = aKernel.GameBalance.Actors.Get("Warrior");
			aKernel.model.Creature = aKernel.GameBalance.Creatures.Get("ID_2001");
			aKernel.model.GameSpeed = 2.0f;
			Logged(() => aKernel.model.Started.Value = true);
			Assert.Equal(2.0f, Time.timeScale);
			Quavetro.Game.Actors.IActorManager anActors = global::Engine.DContainer.Resolve<Quavetro.Game.Actors.IActorManager>();
			Assert.Single(anActors.Bots);
			Assert.Equal(100, anActors.Bots[0].HpMax);
			Frame();

			RunFight(aKernel);
			Assert.True(aKernel.model.Finished.Value);
			Assert.False(aKernel.model.Started.Value);
			Assert.Empty(anActors);
			string aLog = mLog.ToString();
			Assert.Contains("Action -> Type: StartSession", aLog);
			Assert.Contains("Action -> Type: Hit  Initiator: Quavetro.Game.Bot.BotPlayer  Object: Quavetro.Game.Fauna.Creature Damage 15", aLog);
			Assert.Contains("Action -> Type: Hit  Initiator: Quavetro.Game.Fauna.Creature  Object: Quavetro.Game.Bot.BotPlayer Damage 4", aLog);
			Assert.Contains("Action -> Type: Die", aLog);
			Assert.Contains("Action -> Type: StopSession", aLog);
			Assert.DoesNotContain("Type: GetHit", aLog);
			AssertClean();
		}

		private static T Make<T>(string theName, Transform theParent) where T : Component
		{
			GameObject anObject = new GameObject(theName);
			anObject.transform.SetParent(theParent);
			return anObject.AddComponent<T>();
		}

		// A serialized field of a scene object
		private static void Set(object theTarget, string theField, object theValue)
		{
			theTarget.GetType().GetField(theField, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(theTarget, theValue);
		}

		// J143: the balancer screen lists the balance's actors and creatures, starts the fight by its button and shows the result
		[Fact]
		public void BalancerScreenStartsTheFightAndShowsItsResult()
		{
			GameObject aPanel = null;
			UnityEngine.UI.Text aResult = null;
			UnityEngine.UI.InputField aSpeed = null;
			Balancer.BalancerKernel aKernel = OpenBalancer(() => MakeScreen(out aPanel, out aResult, out aSpeed));
			FightPrefabs();
			Frame();
			// The first actor and creature are chosen
			Assert.Equal("Warrior", aKernel.model.Actor.Id);
			Assert.Equal("ID_2001", aKernel.model.Creature.Id);
			Assert.True(aPanel.activeSelf);

			aSpeed.text = "3";
			Input("click Start");
			Assert.Equal(3.0f, Time.timeScale);
			Assert.False(aPanel.activeSelf);
			RunFight(aKernel);
			Assert.True(aPanel.activeSelf);
			Assert.Contains("Name: Warrior", aResult.text);
			Assert.Contains("Win: True", aResult.text);
			Assert.Contains("Hits: 6", aResult.text);
			Assert.Contains("Total Damage: 30", aResult.text);
			Assert.Contains("Damage taken : 20", aResult.text);
			Assert.Contains("Name: Wolf", aResult.text);
			Assert.Contains("Win: False", aResult.text);
			Assert.Contains("Hits: 5", aResult.text);
			Assert.Contains("Total Damage: 20", aResult.text);
			Assert.Contains("Damage taken : 30", aResult.text);
			Assert.Contains("Drop :", aResult.text);
			AssertClean();
		}

		// The balancer screen of the scene with its templates
		private static GameObject MakeScreen(out GameObject thePanel, out UnityEngine.UI.Text theResult, out UnityEngine.UI.InputField theSpeed)
		{
			GameObject aScreen = new GameObject("BalancerScreen");
			aScreen.SetActive(false);
			BalancerPresenter aPresenter = aScreen.AddComponent<BalancerPresenter>();
			GameObject aPanel = new GameObject("Panel");
			aPanel.transform.SetParent(aScreen.transform);
			Set(aPresenter, "panel", aPanel);
			Set(aPresenter, "leftPanel", Make<UnityEngine.UI.GridLayoutGroup>("Left", aPanel.transform).gameObject);
			Set(aPresenter, "rigthPanel", Make<UnityEngine.UI.GridLayoutGroup>("Right", aPanel.transform).gameObject);
			Set(aPresenter, "resultPanel", Make<UnityEngine.UI.GridLayoutGroup>("Result", aScreen.transform).gameObject);
			Set(aPresenter, "startButton", Make<UnityEngine.UI.Button>("Start", aPanel.transform));
			UnityEngine.UI.Text aResult = Make<UnityEngine.UI.Text>("ResultText", aScreen.transform);
			Set(aPresenter, "resultText", aResult);
			Set(aPresenter, "timer", Make<UnityEngine.UI.Text>("Timer", aScreen.transform));
			UnityEngine.UI.InputField aSpeed = Make<UnityEngine.UI.InputField>("GameSpeed", aPanel.transform);
			Set(aPresenter, "gameSpeed", aSpeed);
			Transform aTemplates = new GameObject("Templates").transform;
			Set(aPresenter, "inputTemplate", Make<UnityEngine.UI.InputField>("Input", aTemplates));
			Set(aPresenter, "textTemplate", Make<UnityEngine.UI.Text>("Text", aTemplates));
			Set(aPresenter, "drowpTemplate", Make<UnityEngine.UI.Dropdown>("Dropdown", aTemplates));
			Set(aPresenter, "buttonTemplate", Make<UnityEngine.UI.Button>("Button", aTemplates));
			Set(aPresenter, "itemsLayoutTemplate", Make<UnityEngine.UI.GridLayoutGroup>("Group", aTemplates));

			thePanel = aPanel;
			theResult = aResult;
			theSpeed = aSpeed;
			return aScreen;
		}

		// J144: an entity's blows and death are recorded as actions, each told to the listeners
		[Fact]
		public void CombatActionsAreRecorded()
		{
			Balancer.BalancerKernel aKernel = OpenBalancer();
			RawActionStatistic aStatistic = global::Engine.DContainer.Resolve<RawActionStatistic>();
			System.Collections.Generic.List<string> aHeard = new System.Collections.Generic.List<string>();
			aStatistic.OnActionAdded += (theSender, theAction) => aHeard.Add(theAction.Type);
			aKernel.model.Actor = aKernel.GameBalance.Actors.Get("Warrior");
			aKernel.model.Creature = aKernel.GameBalance.Creatures.Get("ID_2001");
			aKernel.model.Started.Value = true;
			Fight();

			// The wolf strikes once, the bot twice; the second blow kills it (its death is told before the blow that dealt it)
			Assert.Equal(new string[] { "StartSession", "GetHit", "Hit", "GetHit", "Hit", "Die", "GetHit", "Hit", "StopSession" }, aHeard.ToArray());
			Assert.Equal(aHeard, aStatistic.Actions.Select(theAction => theAction.Type).ToList());
			RawActionStatistic.Action aHit = aStatistic.Get(RawActionStatistic.Hit).Last();
			Assert.IsType<Quavetro.Game.Bot.BotPlayer>(aHit.Initiator);
			Assert.IsType<Quavetro.Game.Fauna.Creature>(aHit.Object);
			Assert.Equal(15, ((Quavetro.Game.Rpgs.Hit)aHit.RawData).Damage);
			AssertClean();
		}

		// J145: the form preview scene's kernel opens the forms named by its children, then runs the frames
		[Fact]
		public void FormPreviewKernelOpensTheFormsOfItsChildren()
		{
			GameObject aKernelObject = new GameObject("TestKernel");
			aKernelObject.SetActive(false);
			new GameObject("Credits").transform.SetParent(aKernelObject.transform);
			new GameObject("MessageDialog").transform.SetParent(aKernelObject.transform);
			aKernelObject.AddComponent<Balancer.TestKernel>();
			aKernelObject.SetActive(true);
			Frame();

			global::Engine.UI.FormManager aForms = Balancer.TestKernel.FormManager;
			Assert.True(aForms.Contains("Credits"));
			Assert.True(aForms.Contains("MessageDialog"));
			Assert.Equal(0, aKernelObject.transform.childCount);
			Assert.Equal(Count("test_1", "ActorSettings.txt"), Balancer.TestKernel.GameBalance.Actors.Count);
			Input("", "");
			AssertClean();
		}
	}
}