using UnityEngine;

using Engine.Patterns;
using Engine.Components;
using Engine.Api;
using Engine.Entities;
using Engine.Attributes;

using Quavetro.Game.Entities;
using Quavetro.Game.Session;
using Quavetro.Game.Database;
using Quavetro.Game.Utils;
using Quavetro.Game.Behaviours;
using Quavetro.Game.Communication;
using Quavetro.Game.Gui;
using Quavetro.Game.Base;
using Quavetro.Game.Actors;
using Quavetro.Game.Actors.Behaviours;
using Quavetro.Game.Actors.Components;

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
