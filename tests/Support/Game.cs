using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Players;
using Quavetro.Game.Profiles;
using Quavetro.Game.Scenes;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;

namespace Tests.Support
{
	using Kernel = Quavetro.Game.Kernel;

	// Shared test support: the game booted into its main menu with the profiles in a temp folder,
	// and a new game started from there as a player would, up to the first location.
	// Tests using it go in [Collection("EngineHost")] and call Game.Shutdown() in Dispose.
	public static class Game
	{
		private const BindingFlags cFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private static string sRoot;
		private static int sPlaced;
		private static StringWriter sLog;
		private static TextWriter sConsole;

		/// <summary>The game's log (Debug output) since Boot.</summary>
		public static string Log
		{
			get { return sLog != null ? sLog.ToString() : string.Empty; }
		}

		/// <summary>The temp folder standing for Application.persistentDataPath (profiles).</summary>
		public static string PersistentPath { get; private set; }

		/// <summary>The temp folder standing for Application.dataPath: a copy of src/Assets/StreamingAssets (the game writes its settings there).</summary>
		public static string DataPath { get; private set; }

		/// <summary>The hero of the running game.</summary>
		public static Quavetro.Game.Players.Player Player
		{
			get { return Kernel.GameSession != null && Kernel.GameSession.Actors != null ? Kernel.GameSession.Actors.Player : null; }
		}

		/// <summary>The main menu form.</summary>
		public static MainMenuNewForm MainMenu
		{
			get { return Kernel.FormManager.Get<MainMenuNewForm>(); }
		}

		/// <summary>New temp persistent and data folders (the data a copy of src/Assets' StreamingAssets and Resources: tests never write into src/), set for the stand-in.</summary>
		public static void UseTempData()
		{
			DeleteFiles();
			sRoot = Path.Combine(Path.GetTempPath(), "quavetro-test-" + Guid.NewGuid().ToString("N"));
			PersistentPath = Path.Combine(sRoot, "Persistent");
			DataPath = Path.Combine(sRoot, "Assets");
			CopyFolder(Path.Combine(SourceAssets(), "StreamingAssets"), Path.Combine(DataPath, "StreamingAssets"));
			CopyFolder(Path.Combine(SourceAssets(), "Resources"), Path.Combine(DataPath, "Resources"));
			Environment.SetEnvironmentVariable("QUAVETRO_PERSISTENT_PATH", PersistentPath);
			Environment.SetEnvironmentVariable("QUAVETRO_DATA_PATH", DataPath);
			// The same random numbers in every run (a test may ask for its own seed)
			if (Environment.GetEnvironmentVariable("QUAVETRO_SEED") == null)
			{
				Environment.SetEnvironmentVariable("QUAVETRO_SEED", "1");
			}
			EngineHost.Reset();
		}

		/// <summary>A fresh host, new temp persistent and data folders (the same ones again if theKeepFiles: a next start), the Kernel; frames through the logo to the main menu.</summary>
		public static void Boot(bool theKeepFiles = false)
		{
			Start(theKeepFiles);
			Until(() => MainMenu != null && Kernel.FormManager.TopForm == MainMenu.gameObject, "main menu");
		}

		/// <summary>Boot up to the main menu's scene loaded (a game started from an invite goes on from there to the lobby).</summary>
		public static void Start(bool theKeepFiles = false)
		{
			EngineHost.Reset();
			if (!theKeepFiles || sRoot == null)
			{
				UseTempData();
			}
			Environment.SetEnvironmentVariable("QUAVETRO_PERSISTENT_PATH", PersistentPath);
			Environment.SetEnvironmentVariable("QUAVETRO_DATA_PATH", DataPath);
			if (sConsole == null)
			{
				sConsole = Console.Out;
			}
			sLog = new StringWriter();
			Console.SetOut(sLog);

			new GameObject("Kernel").AddComponent<Kernel>();
			// The intro plays, then the logo goes on to the main menu by itself
			Until(() => SceneManager.GetActiveScene().name == "Logo", "scene Logo");
			PlaceSceneSettings(false);
			LoadScene("MainMenu");
		}

		/// <summary>Host reset and the temp folders deleted.</summary>
		public static void Shutdown()
		{
			EngineHost.Reset();
			DeleteFiles();
			if (sConsole != null)
			{
				Console.SetOut(sConsole);
			}
			Environment.SetEnvironmentVariable("QUAVETRO_PERSISTENT_PATH", null);
			Environment.SetEnvironmentVariable("QUAVETRO_DATA_PATH", null);
		}

		public static void Frames(int theCount)
		{
			EngineHost.Run(theCount);
		}

		/// <summary>Runs frames until theCondition holds (at most theMaxFrames), else fails naming theWhat.</summary>
		public static void Until(Func<bool> theCondition, string theWhat, int theMaxFrames = 1200)
		{
			for (int i = 0; i < theMaxFrames && !theCondition(); i++)
			{
				EngineHost.Frame();
			}
			if (!theCondition())
			{
				// The log's end, of each exception its first stack line
				System.Collections.Generic.List<string> aLines = new System.Collections.Generic.List<string>();
				foreach (string aLine in Log.Split('\n'))
				{
					if (!aLine.StartsWith("   at ") || aLines.Count > 0 && aLines[aLines.Count - 1].StartsWith("[Exception]"))
					{
						aLines.Add(aLine);
					}
				}
				Assert.Fail("Not reached: " + theWhat + "\nLog end:\n" + string.Join("\n", aLines.GetRange(Math.Max(0, aLines.Count - 40), Math.Min(40, aLines.Count))));
			}
		}

		/// <summary>Frames until the scene is loaded, its SceneSettings placed (scenes are not written; a game location shows the hero), frames until the loader is done.</summary>
		public static void LoadScene(string theName, bool theShowHero = false)
		{
			Until(() => SceneManager.GetActiveScene().name == theName, "scene " + theName);
			PlaceSceneSettings(theShowHero);
			Until(() => !Kernel.SceneLoader.IsBusy, "scene " + theName + " faded in");
		}

		// The scene's settings object, as the scene holds it (the input lines of a run)
		private static void PlaceSceneSettings(bool theShowHero)
		{
			EngineHost.Feed("place SceneSettings 0 0");
			if (theShowHero)
			{
				EngineHost.Feed("set SceneSettings.showGamePerson = true");
			}
			EngineHost.Frame();
		}

		/// <summary>Puts an object holding T into the loaded scene at (x, y), as a scene designer would.</summary>
		public static T Place<T>(float theX, float theY) where T : Component
		{
			string aName = typeof(T).Name + "#" + (++sPlaced);
			EngineHost.Feed("place " + typeof(T).FullName + " " + theX + " " + theY + " " + aName);
			EngineHost.Frame();
			return GameObject.Find(aName).GetComponent<T>();
		}

		/// <summary>The game's prefab of that name (Prefabs.xml) as the game loads it: a blank engine asset to which a test gives the components the real one holds.</summary>
		public static GameObject Prefab(string theName)
		{
			return Resources.Load<GameObject>(Kernel.PrefabPaths.GetPath(theName));
		}

		/// <summary>Sets a serialized field the prefab or scene would hold.</summary>
		public static void SetField(object theTarget, string theField, object theValue)
		{
			FindField(theTarget, theField).SetValue(theTarget, theValue);
		}

		/// <summary>A serialized field's value (a part of a prefab the game holds privately).</summary>
		public static T Field<T>(object theTarget, string theField)
		{
			return (T)FindField(theTarget, theField).GetValue(theTarget);
		}

		private static FieldInfo FindField(object theTarget, string theField)
		{
			for (Type aType = theTarget.GetType(); aType != null; aType = aType.BaseType)
			{
				FieldInfo aField = aType.GetField(theField, cFields | BindingFlags.DeclaredOnly);
				if (aField != null)
				{
					return aField;
				}
			}
			throw new ArgumentException(theField);
		}

		/// <summary>
		/// From the main menu, by the player's input lines: new game in the first single-player slot,
		/// world settings (theWorldSettings: the lines of the player's choices in the dialog) OK with the first land, the class chosen in the character choice, OK;
		/// frames until the world is created, loaded and the session runs in the hero's location (theScene: the lines placing
		/// what that location's scene holds, else its settings showing the hero).
		/// </summary>
		public static void StartNewGame(ActorClass theClass, string[] theWorldSettings = null, params string[] theScene)
		{
			Feed("click Play", "click Slot0/NewGame");
			Until(() => Kernel.FormManager.Get<WorldSettingsDialog>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<WorldSettingsDialog>().gameObject, "world settings");
			if (theWorldSettings != null)
			{
				Feed(theWorldSettings);
			}
			Feed("click WorldSettings/mOkButton");
			Until(() => Kernel.FormManager.Get<CharacterChoiceForm>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<CharacterChoiceForm>().gameObject, "character choice");
			Feed("click mCharacter" + (int)theClass, "click CharacterChoice/mOkButton");
			EnterGame(theScene);
		}

		/// <summary>From the main menu: the saved game of the first single-player slot (its continue); frames until it is loaded and runs in the hero's location.</summary>
		public static void StartSavedGame()
		{
			Feed("click Play", "click Slot0/Continue");
			EnterGame(null);
		}

		/// <summary>Back to the main menu by the in-game menu's exit (the profile is saved and stopped); nothing failed on the way.</summary>
		public static void ExitToMainMenu()
		{
			Feed("action ExitMenu", "wait 2", "click SettingsSheet/Exit", "click ExitMenu/Yes");
			LoadScene("MainMenu");
			Until(() => MainMenu != null && Kernel.FormManager.TopForm == MainMenu.gameObject, "main menu");
			Assert.DoesNotContain("[Exception]", Log);
		}

		/// <summary>Feeds the input lines and runs frames until they are applied.</summary>
		public static void Feed(params string[] theLines)
		{
			EngineHost.Script(new StringReader(string.Join("\n", theLines)));
		}

		private static void EnterGame(string[] theScene)
		{
			Until(() => Kernel.GameSession.Run && Player != null, "game session started", 3000);
			if (theScene == null || theScene.Length == 0)
			{
				LoadScene(Locations.GetSceneName(Player.Location), true);
				return;
			}
			Until(() => SceneManager.GetActiveScene().name == Locations.GetSceneName(Player.Location), "scene " + Player.Location);
			Feed(theScene);
			Until(() => !Kernel.SceneLoader.IsBusy, "scene " + Player.Location + " faded in");
		}

		// src/Assets of this checkout (the test binaries may be built in another folder)
		private static string SourceAssets([CallerFilePath] string theFile = null)
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(theFile), "..", "..", "src", "Assets"));
		}

		public static void CopyFolder(string theSource, string theTarget)
		{
			Directory.CreateDirectory(theTarget);
			foreach (string aFile in Directory.GetFiles(theSource))
			{
				File.Copy(aFile, Path.Combine(theTarget, Path.GetFileName(aFile)));
			}
			foreach (string aFolder in Directory.GetDirectories(theSource))
			{
				CopyFolder(aFolder, Path.Combine(theTarget, Path.GetFileName(aFolder)));
			}
		}

		private static void DeleteFiles()
		{
			if (sRoot != null && Directory.Exists(sRoot))
			{
				Directory.Delete(sRoot, true);
			}
			sRoot = null;
		}

		/// <summary>From a game: the teleport to the world map and its Yes, then the pause menu by its key there (the map's menu button).</summary>
		public static void OpenGameMenu()
		{
			Feed("action Teleport", "wait 2", "click YesNoDialog/Yes");
			LoadScene(Locations.GetSceneName(Location.MainMap));
			Feed("action ExitMenu", "wait 2");
		}
	}
}
