using System;
using System.Globalization;
using UnityEngine;
using Quavetro.Game;

namespace Player
{
	// Unity's part: boots the first scene (its Kernel object), takes the input lines from stdin and runs the frames.
	public static class Program
	{
		public static int Main(string[] theArgs)
		{
			int aFrames = theArgs.Length > 0 ? int.Parse(theArgs[0], CultureInfo.InvariantCulture) : 600;

			if (Console.IsInputRedirected)
			{
				string aLine;
				while ((aLine = Console.In.ReadLine()) != null)
				{
					EngineHost.Feed(aLine);
				}
			}

			new GameObject("Kernel").AddComponent<Kernel>();
			EngineHost.Run(aFrames);
			return 0;
		}
	}
}
