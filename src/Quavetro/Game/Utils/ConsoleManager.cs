using System;
using Quavetro.Game.Base;
using UnityEngine;

namespace Quavetro.Game.Utils
{
	/// <summary>
	/// The developer commands typed in the game chat (the developer panel's
	/// actions): "/teleport Location" switches to the scene of a location
	/// (e.g. "/teleport Town"), "/exit" quits the game. ParseCommand is true
	/// when the text was such a command and it was carried out; any other
	/// text is a chat message.
	/// </summary>
	public class ConsoleManager
	{
		public const char CommandPrefix = '/';

		private readonly SceneLoader mSceneLoader;

		public ConsoleManager(SceneLoader theSceneLoader)
		{
			mSceneLoader = theSceneLoader;
		}

		public bool ParseCommand(string theText)
		{
			if (string.IsNullOrEmpty(theText) || theText[0] != CommandPrefix)
			{
				return false;
			}

			string[] aWords = theText.Substring(1).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (aWords.Length == 0)
			{
				return false;
			}

			switch (aWords[0].ToLowerInvariant())
			{
				case "teleport":
					return aWords.Length == 2 && Teleport(aWords[1]);

				case "exit":
					if (aWords.Length != 1)
					{
						return false;
					}
					Application.Quit();
					return true;
			}

			return false;
		}

		private bool Teleport(string theLocationName)
		{
			Location aLocation;
			if (mSceneLoader == null || !Enum.TryParse(theLocationName, true, out aLocation) || !Enum.IsDefined(typeof(Location), aLocation) || aLocation == Location.Unknown)
			{
				return false;
			}
			return mSceneLoader.SwitchToScene(aLocation);
		}
	}
}
