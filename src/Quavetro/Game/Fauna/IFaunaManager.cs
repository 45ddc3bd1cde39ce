using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;
using UnityEngine;

namespace Quavetro.Game.Fauna
{
	/// <summary>
	/// The creatures of the world: groups of troops per location, their
	/// updater on the current scene, temporary troops, the dragon and the horde.
	/// Its data are saved with the session (GetData/SetData for the multiplayer world).
	/// </summary>
	public interface IFaunaManager : ISessionChild, ITroopRegistrator
	{
		GameBalance GameBalance { get; }

		int CreaturesLevel { get; set; }

		FaunaGridContainer Grids { get; }

		FaunaUpdater Updater { get; }

		HavenContainer HolesContainer { get; set; }

		Group GetGroup(Location theLocation);

		Troop GetTroop(int theTroopId);

		Creature GetCreature(int theCreatureId);

		Troop CreateTemporaryTroop(Location theLocation, Vector2 thePosition, string theCreatureId, int theCreatureCount, string theTroopId);

		Troop CreateTemporaryTroop(Location theLocation, Vector2 thePosition, string theTroopId);

		void CreateTemporaryTroop(Location theLocation, int thePointLevel, string theTroopId);

		Troop CreateTemporaryTroop(Location theLocation, string theTroopData);

		void Update(float theDelta);

		void HourUpdate(int theHours);

		bool CheckSafeFlag();

		void LaunchDragon(string theData = null, Player theOwner = null);

		void StartHorde(Location theLocation, int theWaveNumber);

		void CreateUpdater();

		void DestroyUpdater();

		string GetData();

		void SetData(string theData);
	}
}
