namespace Quavetro.Game.Session
{
	using System.Collections.Generic;
	using Quavetro.Game.Actors;
	using Quavetro.Game.Buildings;
	using Quavetro.Game.Chat;
	using Quavetro.Game.Chests;
	using Quavetro.Game.Dungeons;
	using Quavetro.Game.Fauna;
	using Quavetro.Game.Flora;
	using Quavetro.Game.Inventories;
	using Quavetro.Game.Journals;
	using Quavetro.Game.Lands;
	using Quavetro.Game.Loots;
	using Quavetro.Game.MailBoxes;
	using Quavetro.Game.Packs;
	using Quavetro.Game.Profiles;
	using Quavetro.Game.Statistics;
	using Quavetro.Game.Stories;
	using Quavetro.Game.Storages;
	using Quavetro.Game.Teams;
	using Quavetro.Game.Traps;
	using Quavetro.Game.Utils;
	using UnityEngine;
	using Entity = Quavetro.Game.Rpgs.Entity;
	using EntityType = Quavetro.Game.Rpgs.EntityType;
	using Hit = Quavetro.Game.Rpgs.Hit;
	using SceneLoader = Quavetro.Game.SceneLoader;

	/// <summary>
	/// The game session: the world's managers (its children), their life cycle,
	/// loading and saving, and the hits between entities.
	/// </summary>
	public interface IGameSession : IEnumerable<ISessionChild>
	{
		#region State

		bool Run { get; }

		bool IsMultiplayer { get; }

		event GameSession.EventHandler StartEvent;

		event GameSession.EventHandler StopEvent;

		event GameSession.EventHandler LoadEvent;

		#endregion

		#region Managers

		IActorManager Actors { get; }

		TeamManager Teams { get; }

		PackManager Packs { get; }

		StorageManager Storages { get; }

		InventoryManager Inventories { get; }

		ChestManager Chests { get; }

		DungeonManager Dungeons { get; }

		BuildingsManager Buildings { get; }

		JournalManager Journals { get; }

		StoryManager Stories { get; }

		MailBoxManager MailBoxes { get; }

		LootManager Loots { get; }

		FloraManager Flora { get; }

		TrapManager Traps { get; }

		IFaunaManager Fauna { get; }

		LandManager Lands { get; }

		StatisticManager Statistics { get; }

		ScenesManager Scenes { get; }

		ChatManager Chat { get; }

		MultiplayerManager Multiplayer { get; }

		ProfileManager Profiles { get; }

		DayCycleManager GameTimer { get; }

		SceneLoader SceneLoader { get; }

		string DirectoryPath { get; }

		#endregion

		#region Life cycle

		void SetProfiles(ProfileManager theProfiles);

		void Dispose();

		void Expose();

		void Reset();

		void StartSession();

		bool StopGameSession();

		void Update(float theDelta);

		#endregion

		#region Load and save

		void AsyncLoad();

		void Save();

		void SessionLoaded();

		bool SwitchToPlayerScene();

		bool CheckDataState();

		#endregion

		#region Play

		bool DeactivateFormOnPlayerMovement(GameObject theFormObject);

		Entity GetEntity(EntityType theEntityType, int theEntityId, int theEntitySubId);

		void Hit(Entity theTarget, Hit theHit);

		#endregion
	}
}
