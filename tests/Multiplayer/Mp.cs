using System;
using Quavetro.Game.Actors;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// Multiplayer test support: the host's game started by run A's input lines (README "Running the jobs"); the other
	// side is a RemotePeer.
	public static class Mp
	{
		/// <summary>
		/// Boots into the main menu and hosts a new game from the first multiplayer slot by its lines: two players a land,
		/// the password "secret", world settings OK, the Valkyrie; frames until the session runs in the hero's location
		/// (theBoot false: from the main menu already booted).
		/// </summary>
		public static void Host(bool theBoot = true)
		{
			if (theBoot)
			{
				Game.Boot();
			}
			Game.Feed("click Multiplayer", "click Host", "click Slot0/NewGame", "click mPlayerCount", "click mPlayerCount", "text mPassword secret", "click Create");
			Enter(ActorClass.Valkyrie);
		}

		/// <summary>From the world settings of a hosted or joined game: OK, theClass, OK; frames until the session runs in the hero's location.</summary>
		public static void Enter(ActorClass theClass)
		{
			Until<WorldSettingsDialog>();
			Game.Feed("click WorldSettings/mOkButton");
			Until<CharacterChoiceForm>();
			Game.Feed("click mCharacter" + (int)theClass, "click CharacterChoice/mOkButton");
			Game.Until(() => Kernel.GameSession.Run && Game.Player != null, "session started", 3000);
			Game.LoadScene(Quavetro.Game.Base.Locations.GetSceneName(Game.Player.Location), true);
		}

		/// <summary>Frames until the form T is the top form.</summary>
		public static void Until<T>() where T : Engine.UI.Forms.Form
		{
			Game.Until(() => Kernel.FormManager.Get<T>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<T>().gameObject, typeof(T).Name);
		}
	}
}
