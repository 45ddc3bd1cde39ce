using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Steamworks;
using Engine.Common;
using Engine.Geom2d;
using Engine.Storage;
using Quavetro.Game.Base;
using Quavetro.Game.Inventories;
using Quavetro.Game.Journals;
using Quavetro.Game.MailBoxes;
using Quavetro.Game.Statistics;
using Quavetro.Game.Stories;
using Quavetro.Game.Teams;

using Entity = Quavetro.Game.Rpgs.Entity;
using EntityType = Quavetro.Game.Rpgs.EntityType;
using Item = Quavetro.Game.Settings.Item;

namespace Quavetro.Game.Actors
{
	/// <summary>
	/// The hero and every pawn (players and bots): a land owner of the world with health, satiety,
	/// money, experience and skills, an inventory and links to its team, journal, story line,
	/// mailbox and statistic (kept by id in the session managers). The scene shows it through an
	/// ActorBehaviour. The balance record of its class is Data (Settings.Actor).
	/// This part: identity, links, lands, place, events and the save.
	/// </summary>
	public partial class Actor : Entity, IOwnerId<ushort>, ITagHandler
	{
		public const ushort InvalidId = ushort.MaxValue;

		public delegate void EventHandler(Actor theActor);
		public delegate void ItemEventHandler(Actor theActor, Item theItem, bool theResult);
		public delegate void LandEventHandler(Actor theActor, Land theLand);
		public delegate void LocationEventHandler(Actor theActor, Location thePrevLocation);

		/// <summary>
		/// Action ids of the behaviour controllers (cast to byte); None is the invalid one.
		/// </summary>
		public enum ActionId : byte
		{
			None = byte.MaxValue,
		}

		/// <summary>
		/// Command ids of the behaviour controllers (cast to byte); None is the invalid one.
		/// </summary>
		public enum CommandId : byte
		{
			None = byte.MaxValue,
		}

		protected ushort mId = InvalidId;
		protected ActorType mActorType = ActorType.Player;
		protected ActorClass mActorClass = ActorClass.Warrior;
		protected Settings.Actor mData;
		protected ActorBehaviour mBehaviour;
		protected Inventory mInventory;

		protected readonly ActorExperience mExperience = new ActorExperience();
		protected readonly ActorSkills mSkills = new ActorSkills();
		protected readonly List<Land> mLands = new List<Land>();

		private uint mFileVersion;
		private CSteamID mSteamID = CSteamID.Nil;
		private Banner.Color mBannerColor = Banner.Color.Undefined;
		private Hair.Color mHairColor = Hair.Color.Black;
		private Location mLocation = Location.Unknown;
		private Location mPortalLocation = Location.Unknown;
		private Vector2i mPortalTile;
		private bool mHomeLandVisited;
		private bool mLoser;

		private ushort mTeamId = InvalidId;
		private ushort mJournalId = InvalidId;
		private ushort mMailBoxId = InvalidId;
		private ushort mStoryLineId = InvalidId;
		private ushort mInventoryId = InvalidId;
		private int mStatisticId = ActorStatistic.InvalidId;
		private int mShopHours;

		private EventHandler mMoneyChanged;
		private EventHandler mHpChanged;
		private EventHandler mSatietyChanged;
		private EventHandler mDragonChargeChanged;
		private EventHandler mDragonChargeStop;
		private Action mDragonAvailableChange;
		private ItemEventHandler mItemUseEvent;
		private ItemEventHandler mItemEquipEvent;
		private LandEventHandler mLandAdded;
		private LandEventHandler mLandRemoved;
		private LocationEventHandler mLocationChanged;

		public Actor()
			: base(EntityType.Actor)
		{
		}

		#region Identity

		ushort IOwnerId<ushort>.Id
		{
			get { return mId; }
			set { mId = value; }
		}

		public ushort Id
		{
			get { return mId; }
		}

		public ActorType ActorType
		{
			get { return mActorType; }
		}

		public ActorClass ActorClass
		{
			get { return mActorClass; }
			set
			{
				if (mActorClass == value) { return; }

				mActorClass = value;
				mData = null;
				mEntityData = null;
			}
		}

		/// <summary>
		/// The balance record of the actor's class.
		/// </summary>
		public Settings.Actor Data
		{
			get { return UpdateActorData(); }
		}

		/// <summary>
		/// Version of the file the actor was loaded from (set by ActorManager before loading).
		/// </summary>
		public uint FileVersion
		{
			get { return mFileVersion; }
			set { mFileVersion = value; }
		}

		public CSteamID SteamID
		{
			get { return mSteamID; }
			set { mSteamID = value; }
		}

		public Banner.Color BannerColor
		{
			get { return mBannerColor; }
			set { mBannerColor = value; }
		}

		public Hair.Color HairColor
		{
			get { return mHairColor; }
			set { mHairColor = value; }
		}

		public ActorExperience Experience
		{
			get { return mExperience; }
		}

		public ActorSkills Skills
		{
			get { return mSkills; }
		}

		public ActorBehaviour ActorBehaviour
		{
			get { return mBehaviour; }
		}

		public Transform Transform
		{
			get { return mBehaviour != null ? mBehaviour.transform : null; }
		}

		#endregion

		#region Links

		public ushort TeamId
		{
			get { return mTeamId; }
			set { mTeamId = value; }
		}

		public ushort JournalId
		{
			get { return mJournalId; }
			set { mJournalId = value; }
		}

		public ushort MailBoxId
		{
			get { return mMailBoxId; }
			set { mMailBoxId = value; }
		}

		public ushort StoryLineId
		{
			get { return mStoryLineId; }
			set { mStoryLineId = value; }
		}

		public Team Team
		{
			get { return GameSession != null && mTeamId != InvalidId ? GameSession.Teams.Get(mTeamId) : null; }
		}

		public Journal Journal
		{
			get { return GameSession != null && mJournalId != InvalidId ? GameSession.Journals.Get(mJournalId) : null; }
		}

		public MailBox MailBox
		{
			get { return GameSession != null && mMailBoxId != InvalidId ? GameSession.MailBoxes.Get(mMailBoxId) : null; }
		}

		public StoryLine StoryLine
		{
			get { return GameSession != null && mStoryLineId != InvalidId ? GameSession.Stories.Get(mStoryLineId) : null; }
		}

		public ActorStatistic Statistic
		{
			get { return GameSession != null && mStatisticId != ActorStatistic.InvalidId ? GameSession.Statistics.GetActorStatistic(mStatisticId) : null; }
		}

		public Inventory Inventory
		{
			get { return UpdateInventory(); }
		}

		public Equipment Equipment
		{
			get { return Inventory != null ? mInventory.Equipment : null; }
		}

		public Armors Armors
		{
			get { return Inventory != null ? mInventory.Armors : null; }
		}

		#endregion

		#region Place and lands

		public Location Location
		{
			get { return mLocation; }
			set
			{
				if (mLocation == value) { return; }

				var aPrevLocation = mLocation;
				mLocation = value;

				if (mLocationChanged != null)
				{
					mLocationChanged(this, aPrevLocation);
				}
			}
		}

		/// <summary>
		/// The land of the current location.
		/// </summary>
		public Land Land
		{
			get { return Locations.GetLand(mLocation); }
		}

		/// <summary>
		/// The first land the actor got.
		/// </summary>
		public Land HomeLand
		{
			get { return mLands.Count > 0 ? mLands[0] : Land.Unknown; }
		}

		public Location HomeLocation
		{
			get { return HomeLand != Land.Unknown ? Base.Lands.GetGround(HomeLand) : Location.Unknown; }
		}

		public bool HomeLandVisited
		{
			get { return mHomeLandVisited; }
			set { mHomeLandVisited = value; }
		}

		/// <summary>
		/// The actor has lost the game (no land left).
		/// </summary>
		public bool Loser
		{
			get { return mLoser; }
			set { mLoser = value; }
		}

		public int LandCount
		{
			get { return mLands.Count; }
		}

		/// <summary>
		/// The dungeon floor the actor stands on, -1 outside dungeons.
		/// </summary>
		public int Floor
		{
			get
			{
				if (!Locations.IsDungeon(mLocation) || GameSession == null) { return -1; }

				var aDungeon = GameSession.Dungeons.GetDungeon(mLocation);
				return aDungeon != null ? aDungeon.GetFloor(Position) : -1;
			}
		}

		public Location PortalLocation
		{
			get { return mPortalLocation; }
			set { mPortalLocation = value; }
		}

		public Vector2i PortalTile
		{
			get { return mPortalTile; }
			set { mPortalTile = value; }
		}

		public Land GetLand(int theIndex)
		{
			return theIndex >= 0 && theIndex < mLands.Count ? mLands[theIndex] : Land.Unknown;
		}

		public bool OwnsLand(Land theLand)
		{
			return theLand != Land.Unknown && mLands.Contains(theLand);
		}

		/// <summary>
		/// theId is a land id, or the id of a location of a land (its ground, workshop, dungeons ...).
		/// </summary>
		public bool OwnsLand(int theId)
		{
			if (theId >= 0 && theId < (int)Land.Count)
			{
				return OwnsLand((Land)theId);
			}

			return OwnsLand(Locations.GetLand((Location)theId));
		}

		public bool OwnsCurrentLand()
		{
			return OwnsLand(Land);
		}

		public bool IsLandlord()
		{
			return mLands.Count > 0;
		}

		/// <summary>
		/// Adds a land; theNotify raises LandAdded.
		/// </summary>
		public bool AddLand(Land theLand, bool theNotify)
		{
			if (theLand == Land.Unknown || mLands.Contains(theLand)) { return false; }

			mLands.Add(theLand);

			if (theNotify && mLandAdded != null)
			{
				mLandAdded(this, theLand);
			}

			return true;
		}

		/// <summary>
		/// Removes a land; theNotify raises LandRemoved.
		/// </summary>
		public bool RemoveLand(Land theLand, bool theNotify)
		{
			if (!mLands.Remove(theLand)) { return false; }

			if (theNotify && mLandRemoved != null)
			{
				mLandRemoved(this, theLand);
			}

			return true;
		}

		/// <summary>
		/// Opens the actor's dungeon portal on a tile (closing its previous one).
		/// </summary>
		public bool OpenPortal(Location theLocation, Vector2i theTile)
		{
			var aGameSession = GameSession;
			if (aGameSession == null) { return false; }

			var aDungeon = aGameSession.Dungeons.GetDungeon(theLocation);
			if (aDungeon == null) { return false; }

			if (mPortalLocation != Location.Unknown)
			{
				var aPrevDungeon = aGameSession.Dungeons.GetDungeon(mPortalLocation);
				if (aPrevDungeon != null)
				{
					aPrevDungeon.ClosePortal(mPortalTile);
				}
			}

			if (!aDungeon.OpenPortal(theTile, this)) { return false; }

			mPortalLocation = theLocation;
			mPortalTile = theTile;
			return true;
		}

		public void SetLoser(bool theLoser)
		{
			mLoser = theLoser;
		}

		/// <summary>
		/// Actors of one banner colour are one team.
		/// </summary>
		public bool IsAlly(Actor theActor)
		{
			if (theActor == null) { return false; }

			return ReferenceEquals(theActor, this) || (mBannerColor != Banner.Color.Undefined && theActor.mBannerColor == mBannerColor);
		}

		/// <summary>
		/// The actor is on the scene that is loaded now.
		/// </summary>
		public bool IsOnVisibleScene()
		{
			var aGameSession = GameSession;
			return aGameSession != null && aGameSession.SceneLoader != null && aGameSession.SceneLoader.location == mLocation;
		}

		#endregion

		#region Events

		public event EventHandler MoneyChanged
		{
			add { mMoneyChanged -= value; mMoneyChanged += value; }
			remove { mMoneyChanged -= value; }
		}

		public event EventHandler HpChanged
		{
			add { mHpChanged -= value; mHpChanged += value; }
			remove { mHpChanged -= value; }
		}

		public event EventHandler SatietyChanged
		{
			add { mSatietyChanged -= value; mSatietyChanged += value; }
			remove { mSatietyChanged -= value; }
		}

		public event EventHandler DragonChargeChanged
		{
			add { mDragonChargeChanged -= value; mDragonChargeChanged += value; }
			remove { mDragonChargeChanged -= value; }
		}

		public event EventHandler DragonChargeStop
		{
			add { mDragonChargeStop -= value; mDragonChargeStop += value; }
			remove { mDragonChargeStop -= value; }
		}

		public event Action onDragonAvailableChange
		{
			add { mDragonAvailableChange -= value; mDragonAvailableChange += value; }
			remove { mDragonAvailableChange -= value; }
		}

		public event ItemEventHandler ItemUseEvent
		{
			add { mItemUseEvent -= value; mItemUseEvent += value; }
			remove { mItemUseEvent -= value; }
		}

		public event ItemEventHandler ItemEquipEvent
		{
			add { mItemEquipEvent -= value; mItemEquipEvent += value; }
			remove { mItemEquipEvent -= value; }
		}

		public event LandEventHandler LandAdded
		{
			add { mLandAdded -= value; mLandAdded += value; }
			remove { mLandAdded -= value; }
		}

		public event LandEventHandler LandRemoved
		{
			add { mLandRemoved -= value; mLandRemoved += value; }
			remove { mLandRemoved -= value; }
		}

		public event LocationEventHandler LocationChanged
		{
			add { mLocationChanged -= value; mLocationChanged += value; }
			remove { mLocationChanged -= value; }
		}

		#endregion

		#region Life cycle

		public override void Expose()
		{
			base.Expose();

			((IChild)mExperience).Parent = this;
			mExperience.Expose();
			mExperience.LevelChanged += OnExperienceLevelChanged;

			((IChild)mSkills).Parent = this;
			mSkills.Expose();
			mSkills.AddSkillEvent += OnSkillAdded;

			mLands.Clear();
			mBehaviour = null;
			mInventory = null;
			mData = null;
			mDead = false;
			mMoney = 0;
			mStamina = StaminaMax;
			mAdditionDeathCost = 0;
			mShopPriceBonus = 0;
			mDragonAvailable = false;
			mDragonChargeTime = 0.0f;
			mDragonCharged = false;
			mLocation = Location.Unknown;
			mPortalLocation = Location.Unknown;
			mPortalTile = default(Vector2i);
			mHomeLandVisited = false;
			mLoser = false;
			mTeamId = InvalidId;
			mJournalId = InvalidId;
			mMailBoxId = InvalidId;
			mStoryLineId = InvalidId;
			mInventoryId = InvalidId;
			mStatisticId = ActorStatistic.InvalidId;
			mShopHours = 0;
		}

		public override void Dispose()
		{
			UnlinkInventory();

			mSkills.AddSkillEvent -= OnSkillAdded;
			mSkills.Dispose();
			((IChild)mSkills).Parent = null;

			mExperience.LevelChanged -= OnExperienceLevelChanged;
			mExperience.Dispose();
			((IChild)mExperience).Parent = null;

			mBehaviour = null;
			mData = null;

			mMoneyChanged = null;
			mHpChanged = null;
			mSatietyChanged = null;
			mDragonChargeChanged = null;
			mDragonChargeStop = null;
			mDragonAvailableChange = null;
			mItemUseEvent = null;
			mItemEquipEvent = null;
			mLandAdded = null;
			mLandRemoved = null;
			mLocationChanged = null;

			base.Dispose();
		}

		public override Settings.Entity UpdateEntityData()
		{
			mEntityData = UpdateActorData();
			return mEntityData;
		}

		protected Settings.Actor UpdateActorData()
		{
			if (mData != null && mData.Id == mActorClass.ToString())
			{
				return mData;
			}

			var aGameBalance = GameBalance;
			mData = aGameBalance != null ? aGameBalance.Actors.Get(mActorClass.ToString()) : null;
			return mData;
		}

		/// <summary>
		/// After load or creation: links the inventory, levels, skills and characteristics again
		/// and brings the variables into their new limits.
		/// </summary>
		public void UpdateData()
		{
			UpdateEntityData();
			UpdateInventory();
			mExperience.UpdateSkillLevels(false);
			mExperience.UpdateState(false);
			mSkills.UpdateData();
			UpdateCharacteristics();
			UpdateVariables();
			UpdateEffectStateCounters();
		}

		public void SetBehaviour(ActorBehaviour theBehaviour)
		{
			mBehaviour = theBehaviour;
		}

		protected override GameObject GetGameObject()
		{
			return mBehaviour != null ? mBehaviour.gameObject : null;
		}

		public override void Update(float theDelta)
		{
			base.Update(theDelta);

			UpdateDragonCharge(theDelta);
		}

		/// <summary>
		/// Game hours passed: every ShopUpdatePeriod hours of the balance the shop gets new goods.
		/// </summary>
		public void HourUpdate(int theDelta)
		{
			var aGameBalance = GameBalance;
			if (aGameBalance == null || theDelta <= 0) { return; }

			mShopHours += theDelta;
			if (mShopHours < aGameBalance.Different.ShopUpdatePeriod) { return; }

			var anInventory = Inventory;
			if (anInventory != null && anInventory.UpdateShop())
			{
				mShopHours = 0;
			}
		}

		#endregion

		#region Creation of the linked data

		public bool CreateInventory()
		{
			var aGameSession = GameSession;
			if (aGameSession == null) { return false; }

			UnlinkInventory();

			var anInventory = aGameSession.Inventories.CreateInventory();
			if (anInventory == null) { return false; }

			mInventoryId = anInventory.Id;
			UpdateInventory();

			var aData = Data;
			if (aData != null && aData.StartItems != null)
			{
				anInventory.EquipOrAddToBags(aData.StartItems);
			}

			if (mActorType == ActorType.Player)
			{
				anInventory.UpdateShop();
				mShopHours = 0;
			}

			return true;
		}

		public bool CreateJournal()
		{
			var aGameSession = GameSession;
			if (aGameSession == null) { return false; }

			var aJournal = aGameSession.Journals.CreateJournal();
			if (aJournal == null) { return false; }

			mJournalId = aJournal.Id;
			return true;
		}

		public bool CreateMailBox()
		{
			var aGameSession = GameSession;
			if (aGameSession == null) { return false; }

			var aMailBox = aGameSession.MailBoxes.CreateMailBox();
			if (aMailBox == null) { return false; }

			mMailBoxId = aMailBox.Id;
			aMailBox.ActorId = mId;
			return true;
		}

		/// <summary>
		/// The personal story line; it starts when the actor first visits its home land.
		/// </summary>
		public bool CreateStoryLine()
		{
			var aGameSession = GameSession;
			if (aGameSession == null) { return false; }

			var aStoryLine = aGameSession.Stories.CreateStoryLine(StoryType.Personal);
			if (aStoryLine == null) { return false; }

			mStoryLineId = aStoryLine.Id;
			return true;
		}

		public bool CreateStatistic()
		{
			var aGameSession = GameSession;
			if (aGameSession == null) { return false; }

			var aStatistic = aGameSession.Statistics.CreateActorStatistic();
			if (aStatistic == null) { return false; }

			mStatisticId = aStatistic.Id;
			aStatistic.ActorId = mId;
			return true;
		}

		/// <summary>
		/// Finds the inventory by its id and follows its weapon and armour changes.
		/// </summary>
		protected Inventory UpdateInventory()
		{
			if (mInventory != null && mInventory.Id == mInventoryId)
			{
				return mInventory;
			}

			UnlinkInventory();

			var aGameSession = GameSession;
			if (aGameSession == null || mInventoryId == InvalidId) { return null; }

			mInventory = aGameSession.Inventories.GetInventory(mInventoryId);
			if (mInventory != null)
			{
				mInventory.Equipment.AddWeaponEvent += OnWeaponChanged;
				mInventory.Equipment.RemoveWeaponEvent += OnWeaponChanged;
				mInventory.Armors.AddArmorEvent += OnArmorChanged;
				mInventory.Armors.RemoveArmorEvent += OnArmorChanged;
			}

			return mInventory;
		}

		private void UnlinkInventory()
		{
			if (mInventory == null) { return; }

			mInventory.Equipment.AddWeaponEvent -= OnWeaponChanged;
			mInventory.Equipment.RemoveWeaponEvent -= OnWeaponChanged;
			mInventory.Armors.AddArmorEvent -= OnArmorChanged;
			mInventory.Armors.RemoveArmorEvent -= OnArmorChanged;
			mInventory = null;
		}

		#endregion

		#region Save

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);

			mId = reader.ReadUShort();
			mName = reader.ReadString();
			mActorType = reader.ReadEnum<ActorType>();
			mActorClass = reader.ReadEnum<ActorClass>();
			mData = null;

			ulong aSteamId;
			mSteamID = ulong.TryParse(reader.ReadString(), out aSteamId) ? new CSteamID(aSteamId) : CSteamID.Nil;

			reader.TryReadEnum(out mBannerColor);
			reader.TryReadEnum(out mHairColor);
			reader.TryReadEnum(out mLocation);
			reader.TryRead(out mPosition);
			reader.TryRead(mLands);
			reader.TryRead(out mHomeLandVisited);
			reader.TryRead(out mLoser);
			reader.TryRead(out mDead);

			reader.TryRead(out mMoney);
			reader.TryRead(out mAdditionDeathCost);
			reader.TryRead(out mShopPriceBonus);

			reader.TryRead(out mTeamId);
			reader.TryRead(out mJournalId);
			reader.TryRead(out mMailBoxId);
			reader.TryRead(out mStoryLineId);
			reader.TryRead(out mInventoryId);
			reader.TryRead(out mStatisticId);
			reader.TryRead(out mShopHours);

			reader.TryReadEnum(out mPortalLocation);
			reader.TryRead(out mPortalTile);

			reader.TryRead(out mDragonAvailable);
			reader.TryRead(out mDragonChargeTime);
			mDragonCharged = DragonReady;
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			writer.Write(mId);
			writer.Write(mName);
			writer.Write(mActorType);
			writer.Write(mActorClass);
			writer.Write(mSteamID.m_SteamID.ToString());

			writer.Write(mBannerColor);
			writer.Write(mHairColor);
			writer.Write(mLocation);
			writer.Write(mPosition);
			writer.WriteArray(mLands);
			writer.Write(mHomeLandVisited);
			writer.Write(mLoser);
			writer.Write(mDead);

			writer.Write(mMoney);
			writer.Write(mAdditionDeathCost);
			writer.Write(mShopPriceBonus);

			writer.Write(mTeamId);
			writer.Write(mJournalId);
			writer.Write(mMailBoxId);
			writer.Write(mStoryLineId);
			writer.Write(mInventoryId);
			writer.Write(mStatisticId);
			writer.Write(mShopHours);

			writer.Write(mPortalLocation);
			writer.Write(mPortalTile);

			writer.Write(mDragonAvailable);
			writer.Write(mDragonChargeTime);
		}

		/// <summary>
		/// The actor's block, its variables and effects (Entity), then experience and skills.
		/// </summary>
		public override void Load(StreamReader theReader)
		{
			base.Load(theReader);

			mExperience.Load(theReader);
			mSkills.Load(theReader);
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);

			mExperience.Save(theWriter);
			mSkills.Save(theWriter);
		}

		#endregion

		#region Tags

		/// <summary>
		/// Tags of texts about the actor: "&lt;SkillType&gt;Level" (skill descriptions),
		/// "Actor.Name", "Actor.Money", "Actor.Level".
		/// </summary>
		public bool EvalTag(string theTag, out string theText)
		{
			theText = string.Empty;
			if (string.IsNullOrEmpty(theTag)) { return false; }

			switch (theTag)
			{
				case "Actor.Name":
					theText = Name;
					return true;

				case "Actor.Money":
					theText = mMoney.ToString();
					return true;

				case "Actor.Level":
					theText = mExperience.Level.ToString();
					return true;
			}

			if (theTag.EndsWith("Level", StringComparison.Ordinal))
			{
				SkillType aSkillType;
				if (Enum.TryParse(theTag.Substring(0, theTag.Length - 5), out aSkillType) && aSkillType != SkillType.None && aSkillType < SkillType.Count)
				{
					theText = mExperience.GetSkillLevel(aSkillType).ToString();
					return true;
				}
			}

			return false;
		}

		#endregion

		#region Handlers

		private void OnWeaponChanged(Equipment theEquipment, Storages.Cell theCell, Settings.Weapon theWeapon)
		{
			UpdateCharacteristics();
		}

		private void OnArmorChanged(Armors theArmors, Storages.Cell theCell, Settings.Armor theArmor)
		{
			UpdateCharacteristics();
		}

		private void OnExperienceLevelChanged(ActorExperience theExperience)
		{
			UpdateCharacteristics();
		}

		private void OnSkillAdded(ActorSkills theSkills, ActorSkill theSkill)
		{
			UpdateCharacteristics();
		}

		#endregion
	}
}
