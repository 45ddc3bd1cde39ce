// Stand-in for UnityEngine.Time, Debug, Application and SystemLanguage (Unity engine).
// Time advances by a fixed step per host frame so runs repeat; Debug writes to stdout.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		internal static double sTime;
		internal static double sUnscaledTime;
		internal static int sFrameCount;

		public static float timeScale { get; set; } = 1.0f;

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float deltaTime
		{
			get { return EngineHost.FrameStep * timeScale; }
		}

		public static float unscaledDeltaTime
		{
			get { return EngineHost.FrameStep; }
		}

		public static float time
		{
			get { return (float)sTime; }
		}

		public static float unscaledTime
		{
			get { return (float)sUnscaledTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)sUnscaledTime; }
		}

		public static int frameCount
		{
			get { return sFrameCount; }
		}
	}

	public static class Debug
	{
		public static void Log(object theMessage)
		{
			Write(null, theMessage);
		}

		public static void LogFormat(string theFormat, params object[] theArgs)
		{
			Write(null, string.Format(theFormat, theArgs));
		}

		public static void LogWarning(object theMessage)
		{
			Write("[Warning] ", theMessage);
		}

		public static void LogWarningFormat(string theFormat, params object[] theArgs)
		{
			Write("[Warning] ", string.Format(theFormat, theArgs));
		}

		public static void LogError(object theMessage)
		{
			Write("[Error] ", theMessage);
		}

		public static void LogErrorFormat(string theFormat, params object[] theArgs)
		{
			Write("[Error] ", string.Format(theFormat, theArgs));
		}

		public static void LogException(Exception theException)
		{
			Write("[Exception] ", theException);
		}

		private static void Write(string thePrefix, object theMessage)
		{
			Console.Out.WriteLine(thePrefix + (theMessage == null ? "Null" : theMessage.ToString()));
		}
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
		Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
		Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
		Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
		SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
		Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
	}

	public static class Application
	{
		private static string sDataPath;
		private static string sPersistentDataPath;

		public static bool isPlaying
		{
			get { return !EngineHost.EditMode; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static int targetFrameRate { get; set; } = -1;

		/** Env QUAVETRO_DATA_PATH, else the first src/Assets found walking up from the program's folder. */
		public static string dataPath
		{
			get
			{
				if (sDataPath == null)
				{
					sDataPath = Environment.GetEnvironmentVariable("QUAVETRO_DATA_PATH");
					for (DirectoryInfo aDir = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(sDataPath) && aDir != null; aDir = aDir.Parent)
					{
						if (Directory.Exists(Path.Combine(aDir.FullName, "src", "Assets")))
						{
							sDataPath = Path.Combine(aDir.FullName, "src", "Assets");
						}
					}
					if (string.IsNullOrEmpty(sDataPath))
					{
						sDataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
					}
					sDataPath = sDataPath.Replace('\\', '/').TrimEnd('/');
				}
				return sDataPath;
			}
		}

		public static string streamingAssetsPath
		{
			get { return dataPath + "/StreamingAssets"; }
		}

		/** Env QUAVETRO_PERSISTENT_PATH, else $HOME/.config/Quavetro; created when first asked. */
		public static string persistentDataPath
		{
			get
			{
				if (sPersistentDataPath == null)
				{
					string aPath = Environment.GetEnvironmentVariable("QUAVETRO_PERSISTENT_PATH");
					if (string.IsNullOrEmpty(aPath))
					{
						aPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "Quavetro");
					}
					Directory.CreateDirectory(aPath);
					sPersistentDataPath = aPath.Replace('\\', '/').TrimEnd('/');
				}
				return sPersistentDataPath;
			}
		}

		/** Forgets the paths read so far: the next use reads the environment again (EngineHost.Reset). */
		internal static void ResetPaths()
		{
			sDataPath = null;
			sPersistentDataPath = null;
		}

		/** Stops the host loop at the end of the frame (after OnApplicationQuit). */
		public static void Quit()
		{
			EngineHost.RequestQuit();
		}

		public static void OpenURL(string theUrl)
		{
		}
	}
}
