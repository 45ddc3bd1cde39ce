/*
 * Keeps one BuildingGroup per land and saves them to a versioned file whose header holds the
 * version, the group count and a safe flag. A new game generates the groups land by land. After a
 * session loads, UpdateDataState gives castles a default id and hooks each group's castle
 * destruction and siege events. Sieges are passed on to LandSiegeEvent subscribers, and Update
 * hands the time delta to every group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Quavetro.Game.Base;
using Quavetro.Game.Items;
using Quavetro.Game.Players;
using Quavetro.Game.Lands;
using Engine.Storage;
using Engine.Common;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;
using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Buildings
{
    #region Data container // ----------------------------------------------------------------------

    public class BuildingsManager : LandContainer<BuildingGroup>
    {
		#region Definitions	// ------------------------------------------------------------------

		public delegate void LandEventHandler(BuildingsManager theManager, BuildingGroup theBuildingGroup);

		#endregion	// Definitions
		#region Members	// --------------------------------------------------------------------

		public const string		FileName				= "Buildings.txt";
		public const uint		FileVersion				= 3;

		private readonly GameBalance   mGameBalance    = null;

		private LandEventHandler			mLandSiegeEvent		= null;

		#endregion	// Members
		#region Properties	// ----------------------------------------------------------------

        public GameBalance GameBalance
        {
            get
            {
                return mGameBalance;
            }
        }

		#endregion	// Properties
		#region Events	// ------------------------------------------------------------------

		/// <summary>
		/// Removing before adding means a handler subscribed twice is still called only once per
		/// siege.
		/// </summary>
		public event LandEventHandler LandSiegeEvent
		{
			add
			{
				mLandSiegeEvent -= value;
				mLandSiegeEvent += value;
			}
			remove
			{
				mLandSiegeEvent -= value;
			}
		}

		#endregion	// Events
        #region Constructor/destructor // -----------------------------------------------------

        public BuildingsManager(GameBalance theGameBalance)
            : base(FileName)
        {
            mGameBalance = theGameBalance;
        }

        #endregion  // Constructor/destructor
        #region Utilits // ------------------------------------------------------------------

		public override uint GetFileVersion()
		{
			return FileVersion;
		}

		public override string GetFileName()
		{
			return FileName;
		}

		/// <summary>
		/// Clears the groups and drops all siege subscribers.
		/// </summary>
		public override void Dispose()
		{
			Clear();

			mLandSiegeEvent = null;
		}

        public override void Expose()
        {
            base.Expose();
        }

		public override IEnumerator AsyncGenerator()
		{
			yield return base.AsyncGenerator();

			// Creates and fills one group for each Land value from Siberia while its integer value
			// stays below 5.
			for (var land = Land.Siberia; (int)land < 5; ++land)
			{
				var buildingGroup = Create(land);
				buildingGroup.GenerateBuildings();
			}

			yield return null;
		}

        #endregion  // Utilits
        #region DataBlock overrides // --------------------------------------------------

        /// <summary>
        /// Reads the header in the same order WriteData writes it: version, count, safe flag. The
        /// loaded version is kept so BeforeLoadItem can tell each group which file version its data
        /// came from.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
			mLoadedFileVersion = reader.ReadUInt();
			mItemCount = reader.ReadInt();
			ReadSafeFlag(reader);
        }

        public override void WriteData(BlockWriter writer)
        {
			writer.Write(GetFileVersion());
			writer.Write(Count);
			WriteSafeFlag(writer);
        }

		protected override void BeforeLoadItem(BuildingGroup theItem)
		{
			base.BeforeLoadItem(theItem);

			theItem.FileVersion = mLoadedFileVersion;
		}

        #endregion  // DataBlock overrides
        #region Game cycle // -------------------------------------------------------

		public override void OnSessionLoaded(IGameSession theGameSession)
        {
            base.OnSessionLoaded(theGameSession);

			UpdateDataState();
        }

		public void Update(float theDelta)
		{
			// Runs from the last index to the first and skips null entries.
			for (int i = Count - 1; i >= 0; --i)
			{
				var buildingGroup = GetByIndex(i);
				if (buildingGroup != null)
					buildingGroup.Update(theDelta);
			}
		}

		public void UpdateDataState()
		{
			foreach (var land in this)
			{
				// A castle with an empty id gets "CASTLE_0".
				if (String.IsNullOrEmpty(land.Castle.DataId))
					land.Castle.DataId = "CASTLE_0";

				land.Castle.DestructionEvent += OnDestructionCastle;
				land.SiegeEvent += OnLandSiege;
				
				land.UpdateDataState();
			}
		}

        #endregion  // Game cycle
        #region Buildings and rooms control // -------------------------------------------------------

		public BuildingGroup GetGroup(Land theLand)
		{
			return Get(theLand);
		}

		/// <summary>
		/// True as soon as any group claims the storage id, and false when none does or there are
		/// no groups.
		/// </summary>
		public bool IsMinibuildingStorage(ushort theStorageId)
		{
			foreach (var buildingGroup in this)
			{
				if (buildingGroup.IsMinibuildingStorage(theStorageId))
					return true;
			}

			return false;
		}

		#endregion  // Buildings and rooms control
		#region Events handlers	// ---------------------------------------------------------

		/// <summary>
		/// Passes the siege on with this manager as sender. Does nothing when there are no
		/// subscribers.
		/// </summary>
		void OnLandSiege(BuildingGroup theBuildingGroup)
		{
			if (mLandSiegeEvent == null)
				return;

			mLandSiegeEvent(this, theBuildingGroup);
		}

		/// <summary>
		/// Only a castle destroyed by the local player plays the sound and records the achievement.
		/// A null killer is ignored.
		/// </summary>
		void OnDestructionCastle(Castle theCastle, Actor killer)
		{
			if (killer != null && killer == Kernel.GameSession.Actors.Player)
			{
				Kernel.SoundManager.Play("castle_attack_1_2");
				Kernel.GameSession.Statistics.AddAchievment(killer, AchievmentType.ID_6023);
			}
		}

		#endregion	// Events handlers
    }

    #endregion  // Data container
}
