using System.Collections;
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
using Quavetro.Game.Session;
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

namespace Quavetro.Game.Balancer
{
	/// <summary>
	/// The game session of the balancer scene: only what a fight of a bot
	/// with a mob group needs, the packs, storages and inventories of the
	/// bot, the actors and the fauna. It has no world (lands, buildings,
	/// dungeons ...), no profile files and no multiplayer; it runs from its
	/// creation, the kernel updates it every frame.
	/// </summary>
	public class BalancerGameSession : IGameSession
	{
		private readonly List<ISessionChild> mChildren = new List<ISessionChild>();
		private GameSession.EventHandler mStartEvent;
		private GameSession.EventHandler mStopEvent;
		private GameSession.EventHandler mLoadEvent;

		public BalancerGameSession(SceneLoader theSceneLoader, IActorManager theActors, PackManager thePacks,
			StorageManager theStorages, InventoryManager theInventories, IFaunaManager theFauna)
		{
			SceneLoader = theSceneLoader;
			Actors = theActors;
			Packs = thePacks;
			Storages = theStorages;
			Inventories = theInventories;
			Fauna = theFauna;
			// Without an active profile: a single player game
			Profiles = new ProfileManager(theSceneLoader, this);

			mChildren.Add(Packs);
			mChildren.Add(Storages);
			mChildren.Add(Inventories);
			mChildren.Add(Actors);
			mChildren.Add(Fauna);

			Expose();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mChildren.GetEnumerator();
		}

		IEnumerator<ISessionChild> IEnumerable<ISessionChild>.GetEnumerator()
		{
			return mChildren.GetEnumerator();
		}

		#region State

		public bool Run
		{
			get { return true; }
		}

		public bool Pause { get; private set; }

		public bool IsMultiplayer
		{
			get { return false; }
		}

		public event GameSession.EventHandler StartEvent
		{
			add { mStartEvent -= value; mStartEvent += value; }
			remove { mStartEvent -= value; }
		}

		public event GameSession.EventHandler StopEvent
		{
			add { mStopEvent -= value; mStopEvent += value; }
			remove { mStopEvent -= value; }
		}

		public event GameSession.EventHandler LoadEvent
		{
			add { mLoadEvent -= value; mLoadEvent += value; }
			remove { mLoadEvent -= value; }
		}

		#endregion

		#region Managers

		public IActorManager Actors { get; }

		public PackManager Packs { get; }

		public StorageManager Storages { get; }

		public InventoryManager Inventories { get; }

		public IFaunaManager Fauna { get; }

		public ProfileManager Profiles { get; private set; }

		public SceneLoader SceneLoader { get; }

		public TeamManager Teams
		{
			get { return null; }
		}

		public ChestManager Chests
		{
			get { return null; }
		}

		public DungeonManager Dungeons
		{
			get { return null; }
		}

		public BuildingsManager Buildings
		{
			get { return null; }
		}

		public JournalManager Journals
		{
			get { return null; }
		}

		public StoryManager Stories
		{
			get { return null; }
		}

		public MailBoxManager MailBoxes
		{
			get { return null; }
		}

		public LootManager Loots
		{
			get { return null; }
		}

		public FloraManager Flora
		{
			get { return null; }
		}

		public TrapManager Traps
		{
			get { return null; }
		}

		public LandManager Lands
		{
			get { return null; }
		}

		public StatisticManager Statistics
		{
			get { return null; }
		}

		public ScenesManager Scenes
		{
			get { return null; }
		}

		public ChatManager Chat
		{
			get { return null; }
		}

		public MultiplayerManager Multiplayer
		{
			get { return null; }
		}

		public DayCycleManager GameTimer
		{
			get { return null; }
		}

		public string DirectoryPath
		{
			get { return string.Empty; }
		}

		#endregion

		#region Life cycle

		public void SetProfiles(ProfileManager theProfiles)
		{
			Profiles = theProfiles;
		}

		public void Dispose()
		{
			foreach (var child in mChildren)
			{
				child.Dispose();
				child.Parent = null;
			}
		}

		public void Expose()
		{
			foreach (var child in mChildren)
			{
				child.Expose();
				child.Parent = this;
			}
			Pause = false;
		}

		public void Reset()
		{
			Dispose();
			Expose();
		}

		public void StartSession()
		{
			Pause = false;
			if (mStartEvent != null) mStartEvent.Invoke(this);
		}

		public bool StopGameSession()
		{
			Pause = true;
			if (mStopEvent != null) mStopEvent.Invoke(this);
			return true;
		}

		public void Update(float theDelta)
		{
			if (Pause) return;

			Actors.Update(theDelta);
			Fauna.Update(theDelta);
		}

		#endregion

		#region Load and save: the balancer keeps nothing

		public void AsyncLoad()
		{
			SessionLoaded();
		}

		public void Save()
		{
		}

		public void SessionLoaded()
		{
			if (mLoadEvent != null) mLoadEvent.Invoke(this);
		}

		public bool SwitchToPlayerScene()
		{
			return false;
		}

		public bool CheckDataState()
		{
			return true;
		}

		#endregion

		#region Play

		public bool DeactivateFormOnPlayerMovement(GameObject theFormObject)
		{
			return false;
		}

		public Entity GetEntity(EntityType theEntityType, int theEntityId, int theEntitySubId)
		{
			switch (theEntityType)
			{
				case EntityType.Actor:
					return Actors.GetActor((ushort)theEntityId);
				case EntityType.Creature:
					return Fauna.GetCreature(theEntityId);
			}
			return null;
		}

		public void Hit(Entity theTarget, Hit theHit)
		{
			theTarget.GetHit(theHit);

			if (theHit.Entity != null) theHit.Entity.AfterHitAction(theHit, theTarget);
		}

		#endregion
	}
}
