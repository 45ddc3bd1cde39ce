/*
 * Holds the buildings of one land: a castle, a left and a right building and four workshops, all
 * created in the constructor and parented to this group by Expose. Update ticks the siege timer
 * and then every child, and UpdateDataState refreshes the cached LandGroup and then every child.
 * Load and Save stream the children in one fixed order after the base block. A hit raises a siege
 * flag that times out after a fixed duration, and drought events from the cached LandGroup reset
 * the product of both side buildings; Dispose unhooks those events and detaches every child.
 */
using System;
using System.IO;
using Quavetro.Game.Items;
using Quavetro.Game.Players;
using Quavetro.Game.Base;
using Quavetro.Game.Lands;
using Quavetro.Game.Utils;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Buildings
{
    public class BuildingGroup : DataBlock, IChild, IOwnerId<ushort>, IResettable, IGameBalanceHolder, IGameSessionHolder, IDisposable
    {
        #region Events definitions // ----------------------------------------------------------

		/// <summary>
		/// Signature for siege notifications; the argument is the group whose siege flag changed.
		/// </summary>
		public delegate void EventHandler(BuildingGroup theBuildingGroup);

        #endregion  // Events definitions
        #region Members // ----------------------------------------------------------------------

        /// <summary>
        /// Identifies the group; it is exposed through IOwnerId as its ushort value and persisted
        /// by ReadData and WriteData.
        /// </summary>
        private Land                    mLand           = Land.Unknown;
        /// <summary>
        /// Set through IChild.Parent; GameBalance and GameSession return null while it is unset.
        /// </summary>
        private BuildingsManager        mParent         = null;

        private readonly Castle         mCastle         = null;
        private readonly Building       mLeftBuilding   = null;
        private readonly Building       mRightBuilding  = null;
        private readonly Workshop        mAlchemy        = null;
        private readonly Workshop        mJoinery        = null;
        private readonly Workshop        mKitchen        = null;
        private readonly Workshop        mSmithy         = null;

        /// <summary>
        /// mUnderSiegeTime counts down from sSiegeDuration and clears mUnderSiege once it reaches
        /// zero or below.
        /// </summary>
        private bool                    mUnderSiege     = false;
        private float                   mUnderSiegeTime = 0;
        private const float             sSiegeDuration  = 10.0f;

		/// <summary>
		/// Copied into the castle and both side buildings before each one loads, so they read with
		/// the group's version.
		/// </summary>
		private uint					mFileVersion			= 0;
		/// <summary>
		/// Cache resolved by UpdateLandGroup; while it is set, this group is subscribed to its
		/// drought events.
		/// </summary>
		private LandGroup				mLandGroup				= null;

		private EventHandler			mSiegeEvent				= null;

        #endregion  // Members

        public BuildingGroup()
            : base()
        {
            mCastle		   = new Castle();
            mLeftBuilding  = new Building(BuildingSide.Left);
            mRightBuilding = new Building(BuildingSide.Right);
            mAlchemy       = new Workshop(WorkshopType.Alchemy);
            mJoinery       = new Workshop(WorkshopType.Joinery);
            mSmithy        = new Workshop(WorkshopType.Smithy);
            mKitchen       = new Workshop(WorkshopType.Kitchen);

            // The children already exist at this point, so each one is exposed and given this
            // group as its parent.
            Expose();
        }

        #region Interface IOwnerId // -----------------------------------------------------------

        object IChild.Parent
        {
            get
            {
                return mParent;
            }
            set
            {
                mParent = value as BuildingsManager;
            }
        }

        /// <summary>
        /// Casts the land enum to and from ushort, so the id and Land always agree.
        /// </summary>
        ushort IOwnerId<ushort>.Id
        {
            get
            {
                return (ushort)mLand;
            }
            set
            {
                mLand = (Land)value;
            }
        }

		public Land Land
		{
			get
			{
				return mLand;
			}
		}

		#endregion	// Interface IOwnerId
		#region Properties // -------------------------------------------------------------------

		public uint FileVersion
		{
			get
			{
				return mFileVersion;
			}
			set
			{
				mFileVersion = value;
			}
		}

        public BuildingsManager Parent
        {
            get
            {
                return mParent;
            }
        }

        public Castle Castle
        {
            get
            {
                return mCastle;
            }
        }

        public Building LeftBuilding
        {
            get
            {
                return mLeftBuilding;
            }
        }

        public Building RightBuilding
        {
            get
            {
				return mRightBuilding;
            }
        }

        public Workshop Alchemy
        {
            get
            {
                return mAlchemy;
            }
        }

        public Workshop Joinery
        {
            get
            {
                return mJoinery;
            }
        }

        public Workshop Kitchen
        {
            get
            {
                return mKitchen;
            }
        }

        public Workshop Smithy
        {
            get
            {
                return mSmithy;
            }
        }

		/// <summary>
		/// Not a plain field read: each access may re-resolve the land group and move the drought
		/// subscriptions.
		/// </summary>
		public LandGroup LandGroup
		{
			get
			{
				return UpdateLandGroup();
			}
		}

		public GameBalance GameBalance
		{
			get
			{
				return mParent != null ? mParent.GameBalance : null;
			}
		}

		public IGameSession GameSession
		{
			get
			{
				return mParent != null ? mParent.GameSession : null;
			}
		}

		public bool UnderSiege
		{
			get
			{
				return mUnderSiege;
			}
			// Fires SiegeEvent only when the flag changes, but every set to true restarts the
			// timer, so repeated hits extend a siege without repeated events.
			private set
			{
				if (mUnderSiege != value)
				{
					mUnderSiege = value;

					if (mSiegeEvent != null)
						mSiegeEvent(this);
				}

				if (mUnderSiege)
					mUnderSiegeTime = sSiegeDuration;
			}
		}

		#endregion	// Properties
		#region Events // -----------------------------------------------------------------------

		/// <summary>
		/// Removing before adding means a handler subscribed twice is still called only once per
		/// siege change.
		/// </summary>
		public event EventHandler SiegeEvent
		{
			add
			{
				mSiegeEvent -= value;
				mSiegeEvent += value;
			}
			remove
			{
				mSiegeEvent -= value;
			}
		}

		#endregion	// Events

        #region DataBlock overrides // ----------------------------------------------------------

        /// <summary>
        /// Only the land goes through the block reader; the children are streamed in Load and Save.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            mLand = reader.ReadEnum<Land>();
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mLand);
        }

		/// <summary>
		/// Reads the children in the same order Save writes them, so reordering either method
		/// breaks existing streams.
		/// </summary>
		public override void Load(StreamReader theReader)
		{
			base.Load(theReader);

			// Only the castle and the two side buildings receive the file version; the workshops
			// load without it.
			mCastle.FileVersion = mFileVersion;
			mCastle.Load(theReader);

			mLeftBuilding.FileVersion = mFileVersion;
			mLeftBuilding.Load(theReader);

			mRightBuilding.FileVersion = mFileVersion;
			mRightBuilding.Load(theReader);

			mAlchemy.Load(theReader);
			mJoinery.Load(theReader);
			mKitchen.Load(theReader);
			mSmithy.Load(theReader);
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);

			mCastle.Save(theWriter);
			mLeftBuilding.Save(theWriter);
			mRightBuilding.Save(theWriter);
			mAlchemy.Save(theWriter);
			mJoinery.Save(theWriter);
			mKitchen.Save(theWriter);
			mSmithy.Save(theWriter);
		}

        #endregion  // DataBlock overrides

		public void Expose()
		{
			mCastle.Expose();
			((IChild)mCastle).Parent = this;

			mLeftBuilding.Expose();
			((IChild)mLeftBuilding).Parent = this;

			mRightBuilding.Expose();
			((IChild)mRightBuilding).Parent = this;

			mAlchemy.Expose();
			((IChild)mAlchemy).Parent = this;

			mJoinery.Expose();
			((IChild)mJoinery).Parent = this;

			mKitchen.Expose();
			((IChild)mKitchen).Parent = this;

			mSmithy.Expose();
			((IChild)mSmithy).Parent = this;
		}

		/// <summary>
		/// Unsubscribes from drought events first so a disposed group no longer reacts to its land,
		/// then drops siege listeners and disposes and detaches each child.
		/// </summary>
		public void Dispose()
		{
			if (mLandGroup != null)
			{
				mLandGroup.DroughtStartEvent -= OnDroughtStarted;
				mLandGroup.DroughtStopEvent -= OnDroughtStoped;
				mLandGroup = null;
			}

			mSiegeEvent = null;

			mCastle.Dispose();
			((IChild)mCastle).Parent = null;

			mLeftBuilding.Dispose();
			((IChild)mLeftBuilding).Parent = null;

			mRightBuilding.Dispose();
			((IChild)mRightBuilding).Parent = null;

			mAlchemy.Dispose();
			((IChild)mAlchemy).Parent = null;

			mJoinery.Dispose();
			((IChild)mJoinery).Parent = null;

			mKitchen.Dispose();
			((IChild)mKitchen).Parent = null;

			mSmithy.Dispose();
			((IChild)mSmithy).Parent = null;
		}

		public void Update(float theDelta)
		{
            // Ticking the timer first means children updated this frame already see a siege that
            // expired in it.
            UpdateUnderAttackTime(theDelta);

            mCastle.Update(theDelta);
			mLeftBuilding.Update(theDelta);
			mRightBuilding.Update(theDelta);
			mAlchemy.Update(theDelta);
			mJoinery.Update(theDelta);
			mKitchen.Update(theDelta);
			mSmithy.Update(theDelta);
		}

        private void UpdateUnderAttackTime(float theDelta)
        {
            // Counts only while positive: with sSiegeDuration 10 and a delta of 0.5, the twentieth
            // update brings the timer to 0 and ends the siege.
            if (mUnderSiegeTime > 0)
            {
                mUnderSiegeTime -= theDelta;

                if (mUnderSiegeTime <= 0)
                    UnderSiege = false;
            }
        }

		public LandGroup UpdateLandGroup()
		{
			// Reuses the cache while it still matches mLand; a changed land or a null cache falls
			// through to a fresh lookup.
			if (mLandGroup != null && mLandGroup.Land == mLand)
				return mLandGroup;

			// Unhooks the stale group before replacing it, so a drought on a former land no longer
			// touches these buildings.
			if (mLandGroup != null)
			{
				mLandGroup.DroughtStartEvent -= OnDroughtStarted;
				mLandGroup.DroughtStopEvent -= OnDroughtStoped;
			}

			var gameSession = GameSession;
			// Without a session the cache stays null and no events are hooked, so the next call
			// tries again.
			mLandGroup = gameSession != null ? gameSession.Lands.Get(mLand) : null;
			if (mLandGroup != null)
			{
				mLandGroup.DroughtStartEvent += OnDroughtStarted;
				mLandGroup.DroughtStopEvent += OnDroughtStoped;
			}

			return mLandGroup;
		}

		public void UpdateDataState()
		{
			// Refreshes the land group cache and its drought subscriptions before the children
			// update.
			UpdateLandGroup();

			mCastle.UpdateDataState();
			mLeftBuilding.UpdateDataState();
			mRightBuilding.UpdateDataState();
			mAlchemy.UpdateDataState();
			mJoinery.UpdateDataState();
			mKitchen.UpdateDataState();
			mSmithy.UpdateDataState();
		}

        #region Buildings and rooms manager // ----------------------------------------------------

        public Building GetMiniBuilding(BuildingSide theSide)
        {
            switch (theSide)
            {
                case BuildingSide.Left:
                    return LeftBuilding;
                case BuildingSide.Right:
                    return RightBuilding;
            }

            // Any side value other than Left or Right yields null, as does an unmatched workshop
            // type below.
            return null;
        }

        public Workshop GetWorkshopRoom(WorkshopType theType)
        {
            switch (theType)
            {
                case WorkshopType.Alchemy:
                    return Alchemy;
                case WorkshopType.Joinery:
                    return Joinery;
                case WorkshopType.Kitchen:
                    return Kitchen;
                case WorkshopType.Smithy:
                    return Smithy;
            }

            return null;
        }

        #endregion  // Buildings and rooms manager
        #region Siege // -------------------------------------------------------------------------

		/// <summary>
		/// Creates the castle and the storage of both side buildings; it always reports true.
		/// </summary>
		public bool GenerateBuildings()
		{
			mCastle.Create();
			mLeftBuilding.CreateStorage();
			mRightBuilding.CreateStorage();

			return true;
		}

        public void BuildingGetHit()
        {
            UnderSiege = true;
        }

        #endregion  // Siege
        #region Buildings // ---------------------------------------------------------------------

        public bool IsAllWorkshopTopLevel()
        {
            return Alchemy.IsMaxLevel && Joinery.IsMaxLevel && Smithy.IsMaxLevel && Kitchen.IsMaxLevel;
        }

        /// <summary>
        /// Requires the castle at its maximum and the two side building levels to sum to exactly 6,
        /// so levels 3 and 3 pass while 2 and 3 give 5 and fail.
        /// </summary>
        public bool IsBuildingsUpgradedToMax()
        {
            if (!mCastle.IsUpgradedToMax())
                return false;

			var buildingsLevel = LeftBuilding.Level + RightBuilding.Level;
            if (buildingsLevel != 3 * 2)
                return false;

            return true;
        }

        /// <summary>
        /// True when the id matches the storage of either side building.
        /// </summary>
        public bool IsMinibuildingStorage(ushort theStorageId)
        {
            return mLeftBuilding.StorageId == theStorageId || mRightBuilding.StorageId == theStorageId;
        }

        #endregion  // Buildings
		#region Drought // ----------------------------------------------------------------------

		/// <summary>
		/// A drought start recomputes each side building's product and removes the pack from its
		/// product cell; a drought stop only recomputes the product and leaves the cell as it is.
		/// </summary>
		void OnDroughtStarted(LandGroup theLandGroup)
		{
			mLeftBuilding.UpdateProductId();
			mLeftBuilding.ProductCell.RemovePack();

			mRightBuilding.UpdateProductId();
			mRightBuilding.ProductCell.RemovePack();
		}

		void OnDroughtStoped(LandGroup theLandGroup)
		{
			mLeftBuilding.UpdateProductId();
			mRightBuilding.UpdateProductId();
		}

		#endregion	// Drought
    }
}
