using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Quavetro.Game;

namespace Player
{
	// Unity's part: boots the first scene (its Kernel object), takes the input lines from stdin and runs the frames.
	// A scene name after the frame count starts with that scene open instead, as the editor plays the open scene:
	// nothing is created, the scene's objects come from the input lines.
	public static class Program
	{
		public static int Main(string[] theArgs)
		{
			int aFrames = theArgs.Length > 0 ? int.Parse(theArgs[0], CultureInfo.InvariantCulture) : 600;
			if (theArgs.Length > 1)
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

			if (theArgs.Length < 2)
			{
				new GameObject("Kernel").AddComponent<Kernel>();
			}
			EngineHost.Run(aFrames);
			return 0;
		}
	}
}
