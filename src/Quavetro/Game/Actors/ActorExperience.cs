/*
 * Tracks an actor's experience per skill, derives each skill's level from the parent actor's
 * settings data, and derives an overall level from the sum of those skill levels. Experience
 * changes go through UpdateSkillLevel, which stores a changed skill level and then calls
 * UpdateState to recompute skill points and the overall level, raising SkillLevelChanged and
 * LevelChanged when notification is on. Only skill points, level and experiences are serialized,
 * so skill levels keep their prior values after ReadData until UpdateSkillLevels recomputes them.
 * Dispose drops subscribers and Expose zeroes state only after a dispose, so Reset calls them in
 * that order.
 */
using System;
using Engine;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Actors
{
	public class ActorExperience: DataBlock, IChild, IResettable, IDisposable
	{
		public delegate void			EventHandler(ActorExperience theActorExperience);
		public delegate void			SkillEventHandler(ActorExperience theActorExperience, SkillType theType);

		private Actor					mParent = null;
		private bool					mDisposed = false;
		/// <summary>
		/// Both arrays are indexed by (int)SkillType and sized by the COUNT member; every accessor
		/// rejects indices outside that range.
		/// </summary>
		private readonly int[]			mSkillExperiences = new int[(int)(SkillType.COUNT)];
		private readonly int[]			mSkillLevels = new int[(int)(SkillType.COUNT)];
		/// <summary>
		/// Cached sum of all skill levels, kept in step by UpdateState and restored by ReadData.
		/// </summary>
		private int                     mSkillPoints = 0;
        private int                     mLevel = 0;
		private SkillEventHandler		mSkillLevelChanged = null;
		private EventHandler			mLevelChanged = null;
        /// <summary>
        /// Set only by Expose; AddSkillExperience dereferences it, so Expose must have run first.
        /// </summary>
        private IGameSession            gameSession;

        public ActorExperience()
        { }

        object IChild.Parent
        {
            get { return mParent; }
            // A parent that is not an Actor is stored as null, which makes ActorData null and
            // UpdateSkillLevel a no-op.
            set { mParent = value as Actor; }
        }

        public int SkillPoints
        { get { return mSkillPoints; } }

        public int Level    
        { get { return mLevel; } }

		private Quavetro.Game.Settings.Actor ActorData
		{
			get { return mParent != null ? mParent.Data : null; }
		}

		public int SkillLevelCount
		{
			get
			{
				Quavetro.Game.Settings.Actor theData = ActorData;
				return theData != null ? theData.SkillLevels.Count : 0;
			}
		}

		public int SkillLevelMaxSum
		{
			// For example, 10 skill level entries give 80.
			get { return mParent != null && mParent.Data != null ? mParent.Data.SkillLevels.Count * 8 : 0; }
		}

		/// <summary>
		/// Order is skill points, level, then one int per skill; ReadData reads in the same order.
		/// </summary>
		public override void WriteData(BlockWriter writer)
		{
			writer.Write(mSkillPoints);
            writer.Write(mLevel);
			for (int i = 0; i < mSkillExperiences.Length; ++i)
			{
				writer.Write(mSkillExperiences[i]);
			}
		}

		public override void ReadData(BlockReader reader)
		{
			reader.TryRead(out mSkillPoints);
            reader.TryRead(out mLevel);
			for (int i = 0; i < mSkillExperiences.Length; ++i)
			{
				mSkillExperiences[i] = reader.ReadInt();
			}
		}

		public void Expose()
		{
            // Resolved on every call, before the disposed check.
            gameSession = DContainer.Resolve<IGameSession>();
            
            // A fresh instance is not disposed, so a first Expose keeps current values; zeroing
            // happens only after Dispose.
            if (!mDisposed)
				return;

			mDisposed = false;
			mSkillPoints = 0;
            mLevel = 0;
			
            for (int i = 0; i < (int)SkillType.COUNT; ++i)
			{
				mSkillExperiences[i] = 0;
				mSkillLevels[i] = 0;
			}
		}

		public void Dispose()
		{
			if (mDisposed)
				return;
			mDisposed = true;

			mSkillLevelChanged = null;
			mLevelChanged = null;
		}

		public void Reset()
		{
			// Dispose sets the flag that lets Expose get past its guard and clear everything.
			Dispose();
			Expose();
		}

		/// <summary>
		/// Removing before adding keeps a handler from being subscribed twice.
		/// </summary>
		public event SkillEventHandler SkillLevelChanged { add { mSkillLevelChanged -= value; mSkillLevelChanged += value; } remove { mSkillLevelChanged -= value; } }

		public event EventHandler LevelChanged           { add { mLevelChanged -= value; mLevelChanged += value; } remove { mLevelChanged -= value; } }
		
		public int GetSkillExperience(SkillType theType)
		{
			int theTypeVal = (int)theType;
			if (theTypeVal < 0 || theTypeVal >= (int)SkillType.COUNT)
				return 0;
			
			return mSkillExperiences[theTypeVal];
		}

		public int GetSkillLevel(SkillType theType)
		{
			int theTypeVal = (int)theType;
			if (theTypeVal < 0 || theTypeVal >= (int)SkillType.COUNT)
				return 0;
			
			return mSkillLevels[theTypeVal];
		}

		public void SetSkillExperience(SkillType theType, int theValue)
		{
			int theTypeVal = (int)theType;
			if (theTypeVal < 0 || theTypeVal >= (int)SkillType.COUNT)
				return;
			mSkillExperiences[theTypeVal] = theValue;
			
			// Passes false, so neither SkillLevelChanged nor LevelChanged is raised.
			UpdateSkillLevel(theType, false);
		}
		
		public void AddSkillExperience(SkillType theType, int theValue, bool theNotify = true)
		{
			int theTypeVal = (int)theType;
			if (theTypeVal < 0 || theTypeVal >= (int)SkillType.COUNT)
				return;
			mSkillExperiences[theTypeVal] += theValue;
			
			UpdateSkillLevel(theType);

		    // Only the added amount is forwarded, and only when notification is requested.
		    if (theNotify && gameSession.IsMultiplayer)
		    {
                Kernel.Multiplayers.AddSkillExperience(mParent, theType, theValue);
		    }
		}
		
		public int GetSkillNextLevelExperience(SkillType theType)
		{
			int theLvl = GetSkillLevel(theType);
			// Clamps the row index to 9; a skill at level 12 reads the same row as level 9.
			theLvl = theLvl < 10 ? theLvl : 9;
			return mParent.Data.SkillLevels.GetByIndex(theLvl)[theType];
		}
		
		public void UpdateSkillLevel(SkillType theType, bool theNotification = true)
		{
			Quavetro.Game.Settings.Actor theData = ActorData;
			if (theData == null)
				return;
			int theTypeVal = (int)theType;
			if (theTypeVal < 0 || theTypeVal >= (int)SkillType.COUNT)
				return;
			// The settings data maps accumulated experience to a level, compared with the cached
			// one.
			int theLevel = theData.GetSkillLevel(theType, GetSkillExperience(theType));
			if (theLevel != GetSkillLevel(theType))
			{
				mSkillLevels[theTypeVal] = theLevel;
				
				// Runs before the skill event so handlers see updated skill points and level.
				UpdateState(theNotification);

				if (null != mSkillLevelChanged && theNotification)
					mSkillLevelChanged(this, theType);
			}
		}

		public int	GetWarriorExperience()
		{
			return GetSkillExperience(SkillType.Warrior);
		}

		public int	GetMinerLevel()
		{
			return GetSkillLevel(SkillType.Miner);
		}
		
		public int	GetCraftsmanLevel()
		{
			return GetSkillLevel(SkillType.Craftsman);
		}
		
		public int	GetAlchemistLevel()
		{
			return GetSkillLevel(SkillType.Alchemist);
		}

		public int	GetWoodcutterLevel()
		{
			return GetSkillLevel(SkillType.Woodcutter);
		}

		public int	GetCookLevel()
		{
			return GetSkillLevel(SkillType.Cook);
		}

		public int	GetWarriorLevel()
		{
			return GetSkillLevel(SkillType.Warrior);
		}

		public int	GetHunterLevel()
		{
			return GetSkillLevel(SkillType.Hunter);
		}

		public int	GetFarmerLevel()
		{
			return GetSkillLevel(SkillType.Farmer);
		}

		public int GetSkillPoints()
		{
			int theSkillPoints = 0;
			// For example, levels 2, 3 and zeros elsewhere give 5 points.
			for (int i = 0; i < (int)SkillType.COUNT; ++i)
			{
				theSkillPoints += GetSkillLevel((SkillType)i);
			}

			return theSkillPoints;
		}

		public void	UpdateSkillLevels(bool theNotification = true)
		{
			for (int i = 0; i < mSkillLevels.Length; ++i)
			{
				UpdateSkillLevel((SkillType)i, theNotification);
			}
		}
		
		public void UpdateState(bool theNotification = true)
		{
			int theSkillPoints = GetSkillPoints();
			// The overall level is recomputed only when the skill point sum changes.
			if (theSkillPoints != mSkillPoints)
			{
				mSkillPoints = theSkillPoints;
				// Without parent data the level falls back to 0.
				int theLevel = mParent != null && mParent.Data != null ? mParent.Data.GetLevel(mSkillPoints) : 0;
                if (mLevel != theLevel)
                {
                    mLevel = theLevel;
                    if (null != mLevelChanged && theNotification)
						mLevelChanged(this);
				}
			}
		}
	}
}
