/*
 * Models a growable plant entity that sits on a point of its parent flora group's grid. Its
 * settings and per-level settings are looked up by data id from the game balance and cached.
 * GameUpdate advances a growth timer and raises the level, while HourUpdate handles respawning
 * after death and the countdown until the plant is born again. Save data is written by WriteData
 * and read back by ReadData in the same field order, with a separate path for files whose
 * FileVersion is below 4. State changes are broadcast through Kernel.Multiplayers when the game is
 * multiplayer.
 */
using System.IO;
using System.Collections.Generic;
using Quavetro.Game.Base;
using Quavetro.Game.Items;
using Quavetro.Game.Utils;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Session;
using UnityEngine;
using Engine;
using Engine.Attributes;
using Variable = Quavetro.Game.Rpgs.Variable;

namespace Quavetro.Game.Flora
{
	public class Plant : Rpgs.Entity, Engine.Common.IOwnerId<ushort>
	{
		#region Types

		public delegate void PlantHandler(Plant thePlant);

		#endregion


		#region Events
		public event PlantHandler LevelChanged
		{
		    add
		    {
				// Removing before adding means the same handler subscribed twice is still called
				// only once per level change.
				mLevelChanged -= value;
				mLevelChanged += value;
		    }
		    remove
		    {
				mLevelChanged -= value;
		    }
		}
		public event PlantHandler StateChanged
		{
		    add
		    {
				// Same remove-then-add guard as LevelChanged, so duplicate subscriptions collapse
				// into one.
				mStateChanged -= value;
				mStateChanged += value;
		    }
		    remove
		    {
				mStateChanged -= value;
		    }
		}
		#endregion


		#region Consts
		/// <summary>
		/// Equals ushort.MaxValue and is the id a plant has before one is assigned.
		/// </summary>
		public const ushort InvalidId = 65535;
		#endregion


		#region Fields
		private ushort mId = InvalidId;
		private string mDataId = "NULL";
		private PlantBehaviour mBehaviour;
		private uint mPointId = uint.MaxValue;
		private FixFloat mTime = FixFloat.Zero;
		private Settings.Plant mData = null;
		private int mLevel = 0;
		private PlantLevel mLevelData = null;
		private FloraGridPoint mPoint = null;
		private int mRespawnDelay = 0;
		private PlantState mState = PlantState.Normal;
		private bool mDead = false;
		private bool mIsBusy = false;

		private PlantHandler mLevelChanged;
		private PlantHandler mStateChanged;

		/// <summary>
		/// Must be set before ReadData or Load, because both choose between the current and the
		/// legacy layout by comparing it with 4.
		/// </summary>
		public uint FileVersion; 
		#endregion


		#region Constructor
		public Plant() : base(EntityType.Plant)
		{
		}
		#endregion


		#region Properties
		ushort IOwnerId<ushort>.Id
		{
		    get
		    {
		        return mId;
		    }
		    set
		    {
		        mId = value;
		    }
		}
		/// <summary>
		/// The public id is the same ushort value widened to uint.
		/// </summary>
		public uint Id
		{
			get
			{
				return mId;
			}
		}
		public string DataId
		{
			get
			{
				return mDataId;
			}
			set
			{
				mDataId = value;
			}
		}
		public PlantBehaviour Behaviour
		{
			get
			{
				return mBehaviour;
			}
			set
			{
				mBehaviour = value;
			}
		}
		public uint PointId
		{
			get
			{
				return mPointId;
			}
			set
			{
				mPointId = value;
			}
		}
		public bool IsVisible
		{
			get
			{
				if(Behaviour == null)
					return false;

				return Behaviour.IsVisible;
			}
		}
		public PlantState State
		{
			get
			{
				return mState;
			}
			set
			{
				if(mState != value)
				{
					mState = value;

					if(mStateChanged != null)
						mStateChanged(this);
				}
			}
		}
		public FloraGroup Parent
		{
			get
			{
				return mParent as FloraGroup;
			}
		}
		public Settings.Plant Data
		{
			get
			{
				UpdateEntityData();

				return mData;
			}
		}
		public FloraGridPoint Point
		{
			get
			{
				return UpdateGridPoint();
			}
			set
			{
				// A point whose Id differs from PointId is silently ignored, so PointId has to be
				// assigned first, as Restore does.
				if(mPointId == value.Id)
					mPoint = value;
			}
		}
		public int Level
		{
			get
			{
				return mLevel;
			}
			set
			{
				if(mLevel != value)
				{
					mLevel = value;

					OnLevelChanged();
				}
			}
		}
		public Settings.PlantLevel LevelData
		{
			get
			{
				return UpdateLevelData();
			}
		}
		public Base.Location Location
		{
			get
			{
				var aParent = Parent;

				return (aParent != null)? aParent.Location:Base.Location.Unknown;
			}
		}
		public bool Instatiated
		{
			get
			{
				return Behaviour != null;
			}
		}
		public bool Borned
		{
			get
			{
				return	mRespawnDelay <= 0;
			}
		}
		public bool Dead
		{
			get
			{
				return mDead;
			}
		}
		public bool Dying
		{
			get
			{
				// True in the window after Hp reaches zero but before Die has set the dead flag.
				return Hp <= 0 && !mDead;
			}
		}
		public bool IsBusy
		{
		    get
		    {
		        return mIsBusy;
		    }
		    set
		    {
		        mIsBusy = value;
		    }
		}
		public PlantType Type
		{
			get
			{
				return (Data != null)? mData.PlantType:PlantType.Unknown;
			}
		}
		public bool DroughtResistant
		{
			get
			{
				return (Data != null)? mData.DroughtResistant:false;
			}
		}
		public bool DesertPlant
		{
			get
			{
				return (Data != null)? mData.DesertPlant:false;
			}
		}
		public bool Drought
		{
			get
			{
				var aParent = Parent;

				return (aParent != null)? aParent.Drought:false;
			}
		}
		public PartOfDay ActivityPeriod
		{
			get
			{
				return (Data != null)? mData.ActivityPeriod:PartOfDay.Any;
			}
		}
		#endregion


		#region Methods
		public override void Dispose()
		{
			Behaviour = null;

			mData = null;
			mLevelChanged = null;

			base.Dispose();
		}
		public override void Expose()
		{
			base.Expose();

			mDataId = string.Empty;
			mLevel = 0;
			// Assigning 0 goes through the property, so it differs from the uint.MaxValue the
			// field starts with.
			PointId = 0;
			mId = 0;
			mDead = false;
			mTime = FixFloat.Zero;
			mRespawnDelay = 0;
			mIsBusy = false;
		}
		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			
			// The read order must match WriteData field for field, otherwise every later value is
			// read into the wrong field.
			reader.TryRead(out mPointId);
			reader.TryRead(out mDataId);
			reader.TryRead(out mLevel);
			reader.TryRead(out mPosition);
			reader.TryRead(out mTime);
			reader.TryRead(out mRespawnDelay);

			// Files older than version 4 store Hp as a text integer between the respawn delay and
			// the state; an empty string leaves Hp unchanged.
			if (FileVersion < 4)
			{
				string aHp;
				if (reader.TryRead(out aHp) && !string.IsNullOrEmpty(aHp))
					mVariables.SetValue(VariableType.Hp, (FixFloat)int.Parse(aHp));
			}
			reader.TryReadEnum(out mState);
		}
		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			writer.Write(PointId);
			writer.Write(DataId);
			writer.Write(mLevel);
			writer.Write(mPosition);
			writer.Write(mTime);
			writer.Write(mRespawnDelay);
			writer.Write(mState);
		}
		public override void Load(StreamReader theReader)
		{ 
			// Older files are read through the ReadData overload that takes a space character
			// instead of the block layout.
			if(FileVersion < 4)
				ReadData(theReader, ' ');
			else
				base.Load(theReader);

			// The dead flag is not stored, so it is derived from the loaded Hp.
			mDead = Hp <= 0;
		}
		public override void Update(float theDelta)
		{ 
			base.Update(theDelta);
		}
		public override Settings.Entity UpdateEntityData()
		{
			// The cache is reused only while it still matches this entity type and data id;
			// changing DataId forces a new lookup on the next access.
			if(mData != null && mData.EntityType == mEntityType && mData.Id == mDataId)
				return mData;

			var aBalance = GameBalance;
			mData = (aBalance != null)? aBalance.Plants.Get(mDataId):null;
			// The name is set to the data id wrapped in braces, for example "{oak}" for id oak.
			mName = (mData != null)? "{"+mData.Id+"}":string.Empty;

			return mEntityData = mData;
		}
		protected override GameObject GetGameObject()
		{
			return mBehaviour ? mBehaviour.gameObject : null;
		}
		public override bool IsAlive()
		{
			return base.IsAlive() && !mDead;
		}
		public override bool IsValidTarget()
		{
			return	base.IsValidTarget() &&
					(mBehaviour == null || mBehaviour.isActiveAndEnabled);
		}
		public override Hit PrepareHit(Hit theHit, Rpgs.Entity theTarget)
		{
			base.PrepareHit(theHit, theTarget);

			// Hits carry the plant id and its location cast to int, matching the pair the
			// multiplayer events send.
			theHit.EntityId		= (int)Id;
			theHit.EntitySubId	= (int)Location;

			return theHit;
		}
		public override bool GetHit(IHit theHit)
		{
			if(!Alive)
				return false;

			// The behaviour is notified before the base class applies the hit.
			if(mBehaviour != null)
				mBehaviour.OnGetHit(theHit);

			base.GetHit(theHit);

			return true;
		}
		public override bool Die()
		{
			// Die is idempotent: a second call returns false and skips both the base death logic
			// and the behaviour callback.
			if(mDead)
				return false;

			mDead = true;

			base.Die();
			if(mBehaviour != null)
				mBehaviour.OnDeath();

			return true;
		}
		protected override void OnUpdateCharacteristics()
		{
			base.OnUpdateCharacteristics();

			var aLevelData = LevelData; 
			// Adding the level data as a characteristic source is how HpMax and the other stats
			// follow the current level.
			if(aLevelData != null)
				mCharacteristics.Add(aLevelData);
		}
		protected override void OnVariableChanged(VariableMap theVariables, Variable theVariable)
		{
			base.OnVariableChanged(theVariables, theVariable);

			if(mBehaviour != null)
				mBehaviour.OnVariableChanged(theVariables, theVariable);
		}
		public Vector3 GetWorldPosition()
		{
		    var aLocation = Location;
		    var aIsDungeon = Base.Locations.IsDungeon(aLocation);

		    // Dungeon plants use a fixed depth of 2. Elsewhere depth grows with y plus a tiny
		    // random offset. For example, y = 10 with a random value of 500 gives 3 + 1 + 0.0005 =
		    // 4.0005.
		    if(aIsDungeon)
			    return new Vector3(Position.x, Position.y, 2f);
			else
			{
	            int aRand = Random.Range(100, 999);
                return new Vector3(Position.x, Position.y, 3f + Position.y * 0.1f + (aRand * 0.000001f));
            }
		}
		public void Reset()
		{
			Dispose();
			Expose();
		}
		public bool HourUpdate(int theDelta)
		{
			// A dead plant with no Hp and no behaviour in the scene is placed again by Restore,
			// which refills Hp and starts the respawn delay. Later calls then fall into the
			// countdown branch below.
			if(mDead && Hp <= 0 && !Instatiated)
			{
				Restore();
				MultiplayerEvent(PlantEvent.Respawn);

				return true;
			}

			if(mDead && !Borned)
			{
				// The countdown stops during a drought unless the plant resists it. For example, a
				// delay of 5 with a delta of 2 goes 5, 3, 1, -1, and the plant is born on the
				// third call.
				if(!Drought || DroughtResistant)
				{
					mRespawnDelay -= theDelta;
					if(mRespawnDelay <= 0)
					{
						BeBorn();
						StartGrow();
						MultiplayerEvent(PlantEvent.Born);

						return true;
					}
				}

				return false;
			}

			// Living or already born plants have any leftover delay cleared.
			mRespawnDelay = 0;
			return false;
		}
		public void GameUpdate(float theDelta)
		{
			if(Borned && Alive)
			{
				if(!Drought || DroughtResistant)
				{
					mTime += theDelta;

					// Raising Level through the property runs OnLevelChanged, which resets the
					// timer and refills Hp.
					if(mTime >= GetLevelDuration())
					{
						if(Level < GetMaxLevel())
							++Level;
						else
						{
							// At the maximum level the state is set through the field, so
							// StateChanged is not raised, and growth cycles back to level 1.
							mState	= PlantState.Normal;
							Level	= 1;
						}
					}
				}
			}
		}
		public void UpdateDataState()
		{
			// The order matters: level data needs the entity data, and the characteristics read
			// the level data.
			UpdateEntityData();
			UpdateLevelData();
			UpdateCharacteristics();
			UpdateVariables();
			UpdateGridPoint();
		}
		private Settings.PlantLevel UpdateLevelData()
		{
			// Cached until OnLevelChanged or BeBorn clears it; a null result is not cached, so it
			// is looked up again next time.
			if(mLevelData != null)
				return mLevelData;

			var aData = Data;
			mLevelData = (aData != null)? aData.GetLevel(Level):null;

			return mLevelData;
		}
		private FloraGridPoint UpdateGridPoint()
		{
			var aParent = Parent;
			if(mPoint != null && mPoint.Id == mPointId)
				return mPoint;

			var aGrid	= (aParent != null)? aParent.Grid:null;
			mPoint		= (aGrid != null)? aGrid.Get(mPointId):null;

			return mPoint;
		}
		protected void OnLevelChanged()
		{
			// Clearing the cache makes the characteristic update below use the new level's data
			// before Hp is refilled to the new HpMax.
			mLevelData = null;
			mTime = FixFloat.Zero;

			UpdateCharacteristics();
			Hp = HpMax;

			if(mLevelChanged != null)
				mLevelChanged(this);
		}
		public void BeBorn()
		{
			mDead = false;
			mRespawnDelay = 0;
			// Set through the field, so LevelChanged is not raised when the plant is born.
			mLevel = 1;
			mLevelData = null;
			RestoreHp();
		}
		public void StartGrow()
		{
			mTime = FixFloat.Zero;
		}
		public void RestoreHp()
		{
			// Characteristics are refreshed first so HpMax reflects the current level data.
			UpdateCharacteristics();
			Hp = HpMax;
		}
		public void Restore(uint thePointId = uint.MaxValue)
		{
			if(Data == null)
				return;

			if(thePointId == uint.MaxValue)
			{
				// With no point id given, a free point is taken from the parent group; this needs
				// a non-null Parent. If no point is free, the old point and position are kept.
				var aPoint = Parent.GetFreePoint();
				if(aPoint != null)
				{
					PointId = aPoint.Id;
					Point	= aPoint;
					Position= aPoint.Position;
				}
			}
			else
			{
				PointId = thePointId;
				
				var aPoint = Point;
				if(aPoint != null)
					Position = aPoint.Position;
			}

			mState = PlantState.Normal;
			RestoreHp();

			// After Restore, Borned stays false until HourUpdate has counted this delay down to
			// zero.
			mRespawnDelay = mData.RespawnTime;
		}
		public FixFloat GetLevelDuration()
		{
			if(LevelData == null)
				return FixFloat.One;

			return new FixFloat(mLevelData.Duration);
		}
		public int GetMaxLevel()
		{
			if(Data == null)
				return 1;

			// Outside the Normal state the maximum is the current level, so GameUpdate stops
			// raising it and instead resets to level 1.
			return (mState == PlantState.Normal)? mData.MaxLevel:mLevel;
		}
		public int GetExp()
		{
			if(LevelData == null)
				return 0;

			return mLevelData.Exp.GetValue();
		}
		public ICollection<Items.ItemChance> GetLoot()
		{
			if(LevelData == null)
				return null;

			// Loot follows the state; if that list is null or empty the other state's list is
			// used, and that list may also be empty or null.
			var aLoot = ((mState == PlantState.Normal)? mLevelData.NormalLoots:mLevelData.WizenLoots);
			if(aLoot == null || aLoot.Count == 0)
				aLoot = ((mState == PlantState.Normal)? mLevelData.WizenLoots:mLevelData.NormalLoots);

			return aLoot;
		}
		public GameObject GetPrefab()
		{
			if(LevelData == null)
				return null;

			var aPrefabName = ((mState == PlantState.Normal)? mLevelData.NormalPrefabName:mLevelData.WizenPrefabName);
			// A wizened plant with no wizened prefab name falls back to the normal prefab.
			if(string.IsNullOrEmpty(aPrefabName))
				aPrefabName = mLevelData.NormalPrefabName;

			return Utility.LoadPrefab(aPrefabName);
		}
		public void MultiplayerOnHit(int force)
		{
			// Unlike MultiplayerEvent, this sends whether or not the game is multiplayer.
			Kernel.Multiplayers.SendServerEvent(Utils.MultiplayerEvent.PLANT_HIT, (int)Parent.Location, (int)mId, force, string.Empty);
		}
		public void MultiplayerEvent(PlantEvent ev, int playerId = -1)
		{
			// Single-player games send nothing. Each event uses a fixed channel (client, server or
			// both), and only Hit and Grow carry a value: the current Hp with the player id as
			// text, or the level.
			if(!GM.IsMultiplayer())
				return;

			switch(ev)
			{
				case PlantEvent.Hit:		Kernel.Multiplayers.SendClientEvent(Utils.MultiplayerEvent.PLANT_HIT,		(int)Parent.Location, (int)mId, Hp, playerId.ToString()); break;
				case PlantEvent.Grow:		Kernel.Multiplayers.SendClientEvent(Utils.MultiplayerEvent.PLANT_GROW,	(int)Parent.Location, (int)mId, Level, string.Empty); break;
				case PlantEvent.Born:		Kernel.Multiplayers.PlantBorn(this); break;
				case PlantEvent.Kill:		Kernel.Multiplayers.SendEvent(Utils.MultiplayerEvent.PLANT_KILL,			(int)Parent.Location, (int)mId, 0, string.Empty); break;
				case PlantEvent.Respawn:	Kernel.Multiplayers.PlantRespawn(this); break;
				case PlantEvent.Collect:	Kernel.Multiplayers.SendServerEvent(Utils.MultiplayerEvent.PLANT_COLLECT,(int)Parent.Location, (int)mId, 0, string.Empty); break;
				case PlantEvent.TryCollect:	Kernel.Multiplayers.SendServerEvent(Utils.MultiplayerEvent.PLANT_TRY_COLLECT, (int)Parent.Location, (int)mId, 0, string.Empty); break;
				case PlantEvent.Shake:		Kernel.Multiplayers.SendEvent(Utils.MultiplayerEvent.PLANT_SHAKE,		(int)Parent.Location, (int)mId, 0, string.Empty); break;
				case PlantEvent.TryShake:	Kernel.Multiplayers.SendEvent(Utils.MultiplayerEvent.PLANT_TRY_SHAKE,	(int)Parent.Location, (int)mId, 0, string.Empty); break;
				case PlantEvent.Fall:		Kernel.Multiplayers.SendEvent(Utils.MultiplayerEvent.PLANT_FALL,			(int)Parent.Location, (int)mId, 0, string.Empty); break;
				case PlantEvent.TryFall:	Kernel.Multiplayers.SendEvent(Utils.MultiplayerEvent.PLANT_TRY_FALL,		(int)Parent.Location, (int)mId, 0, string.Empty); break;
			}
		}
		#endregion
	}
}
