using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Quavetro.Game;

namespace Player
{
	// Unity's part: boots the first scene (its Kernel object), takes the input lines from stdin and runs the frames;
	// with QUAVETRO_REALTIME=1 it runs them at Unity's pace (a frame each 1/60 s, sleeping when ahead), so that two runs meet in time.
	// A scene name after the frame count starts with that scene open instead, as the editor plays the open scene:
	// nothing is created, the scene's objects come from the input lines. Steam's launch options after the frame count
	// (`+connect_lobby <id>`, as Steam starts the game from an invite) are no scene: the game reads them itself.
	public static class Program
	{
		public static int Main(string[] theArgs)
		{
			int aFrames = theArgs.Length > 0 ? int.Parse(theArgs[0], CultureInfo.InvariantCulture) : 600;
			bool aScene = theArgs.Length > 1 && !theArgs[1].StartsWith("+");
			if (aScene)
			{
				SceneManager.LoadScene(theArgs[1]);
				EngineHost.Frame();
			}

			if (Console.IsInputRedirected)
			{
				string aLine;
				while ((aLine = Console.In.ReadLine()) != null)
				{
					EngineHost.Feed(aLine);
				}
			}

			if (!aScene)
			{
				new GameObject("Kernel").AddComponent<Kernel>();
			}
			if (Environment.GetEnvironmentVariable("QUAVETRO_REALTIME") != "1")
			{
				EngineHost.Run(aFrames);
				return 0;
			}
			Stopwatch aClock = Stopwatch.StartNew();
			for (int i = 1; i <= aFrames && !EngineHost.IsQuitting; i++)
			{
				EngineHost.Frame();
				int aAhead = (int)(i * 1000.0 * EngineHost.FrameStep - aClock.ElapsedMilliseconds);
				if (aAhead > 0)
				{
					Thread.Sleep(aAhead);
				}
			}
			return 0;
		}
	}
}
