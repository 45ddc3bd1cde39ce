using UnityEngine;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Players
{
	// A new game with the hero in his first location (the pawns' prefabs "Player" and "PlayerComputer" and their Spine
	// data are under src/Assets/Resources).
	public static class Hero
	{
		public static Player Player
		{
			get { return Game.Player; }
		}

		public static PlayerController Controller
		{
			get { return Game.Player.Behaviour.Controller; }
		}

		/// <summary>Boot, a new game without fauna in his first location (theWorldSettings: the lines of the choices in the world settings).</summary>
		public static Player Start(ActorClass theClass = ActorClass.Warrior, params string[] theWorldSettings)
		{
			Game.Boot();
			Tests.World.World.WithoutFauna();
			Game.StartNewGame(theClass, theWorldSettings);
			return Game.Player;
		}
	}
}
