/*
 * Static helpers for global queries: multiplayer is reported only when the profile service exists
 * and says so, and the OS name is always "Win".
 */
using UnityEngine;

using Engine.Components;
using Engine.Attributes;

using Quavetro.Game.Entities;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;
using Quavetro.Game.Gui;
using Quavetro.Game.Base;
using Quavetro.Game.Actors;

namespace Quavetro.Game
{
	public static class GM
	{
		public static bool IsMultiplayer()
		{
			return Kernel.Profiles != null && Kernel.Profiles.IsMultiplayerMode;
		}

		public static string GetNameOS()
		{
			return "Win";
		}
	}
}
