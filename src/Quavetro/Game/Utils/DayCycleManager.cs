using System.Collections;
using Engine.Storage;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
	/// <summary>
	/// The game clock: days of DayCycleSettings.HourCount hours of
	/// HourLength seconds each; the first DayHourCount hours of a day are the
	/// daytime, the rest the night. A new world starts on day 1 at StartHour.
	/// Update(seconds) moves the clock and raises OnUpdate (with the hours
	/// passed), OnHourStart for every hour begun, OnDayStart and OnNightStart.
	/// The day and hour are kept in the profile ("DayCycle.txt").
	/// </summary>
	public class DayCycleManager : SessionData
	{
		public delegate void EventHandler(DayCycleManager theGameTimer);

		public delegate void UpdateHandler(DayCycleManager theGameTimer, float theHourDelta);

		public const string FileName = "DayCycle.txt";
		public const uint FileVersion = 1;

		#region Fields

		private readonly GameBalance mGameBalance;

		private int mCurrentDay = 1;
		private float mDayHour;

		private EventHandler mDayStartEvent;
		private EventHandler mNightStartEvent;
		private EventHandler mHourStartEvent;
		private UpdateHandler mUpdateEvent;

		#endregion

		public DayCycleManager(GameBalance theGameBalance)
		{
			mGameBalance = theGameBalance;
			mDayHour = Settings.StartHour;
		}

		#region Events

		public event EventHandler OnDayStart
		{
			add { mDayStartEvent -= value; mDayStartEvent += value; }
			remove { mDayStartEvent -= value; }
		}

		public event EventHandler OnNightStart
		{
			add { mNightStartEvent -= value; mNightStartEvent += value; }
			remove { mNightStartEvent -= value; }
		}

		public event EventHandler OnHourStart
		{
			add { mHourStartEvent -= value; mHourStartEvent += value; }
			remove { mHourStartEvent -= value; }
		}

		public event UpdateHandler OnUpdate
		{
			add { mUpdateEvent -= value; mUpdateEvent += value; }
			remove { mUpdateEvent -= value; }
		}

		#endregion

		#region Properties

		public DayCycleSettings Settings
		{
			get { return mGameBalance.DayCycleSettings; }
		}

		/// <summary>
		/// Seconds of play in one game hour.
		/// </summary>
		public int HourLength
		{
			get { return Settings.HourLength > 0 ? Settings.HourLength : 1; }
		}

		/// <summary>
		/// Hours in a day.
		/// </summary>
		public int HourCount
		{
			get { return Settings.HourCount > 0 ? Settings.HourCount : 1; }
		}

		/// <summary>
		/// Hours of daytime at the start of a day.
		/// </summary>
		public int DayHourCount
		{
			get { return Settings.DayHourCount; }
		}

		/// <summary>
		/// The day of the world, from 1.
		/// </summary>
		public int CurrentDay
		{
			get { return mCurrentDay; }
		}

		/// <summary>
		/// Hour of the current day, 0 to HourCount.
		/// </summary>
		public float DayHour
		{
			get { return mDayHour; }
		}

		/// <summary>
		/// Game hours since the start of day 1.
		/// </summary>
		public float Time
		{
			get { return (mCurrentDay - 1) * HourCount + mDayHour; }
		}

		public bool IsDaytime
		{
			get { return mDayHour < DayHourCount; }
		}

		public PartOfDay PartOfDay
		{
			get { return IsDaytime ? PartOfDay.Day : PartOfDay.Night; }
		}

		/// <summary>
		/// The difficulty of the world, from 1: DayCycleSettings.DifficultyLevels[i]
		/// is how many days level i + 1 lasts; the last level lasts for ever.
		/// </summary>
		public int DifficultyLevel
		{
			get
			{
				int[] aLevels = Settings.DifficultyLevels;
				int aDays = mCurrentDay - 1;
				int aLevel = 1;
				for (int i = 0; aLevels != null && i < aLevels.Length - 1; ++i)
				{
					if (aDays < aLevels[i])
					{
						break;
					}
					aDays -= aLevels[i];
					++aLevel;
				}
				return aLevel;
			}
		}

		#endregion

		#region Clock

		/// <summary>
		/// Moves the clock by theDelta seconds of play.
		/// </summary>
		public void Update(float theDelta)
		{
			if (theDelta <= 0.0f)
			{
				return;
			}

			float aHourDelta = theDelta / HourLength;
			float aHours = aHourDelta;
			while (aHours > 0.0f)
			{
				float aNextHour = (float)System.Math.Floor(mDayHour) + 1.0f;
				float aStep = aNextHour - mDayHour;
				if (aHours < aStep)
				{
					mDayHour += aHours;
					break;
				}

				aHours -= aStep;
				BeginHour((int)aNextHour);
			}

			if (mUpdateEvent != null)
			{
				mUpdateEvent(this, aHourDelta);
			}
		}

		private void BeginHour(int theHour)
		{
			if (theHour >= HourCount)
			{
				theHour = 0;
				++mCurrentDay;
			}
			mDayHour = theHour;

			if (mHourStartEvent != null)
			{
				mHourStartEvent(this);
			}
			if (theHour == 0 && mDayStartEvent != null)
			{
				mDayStartEvent(this);
			}
			if (theHour == DayHourCount && mNightStartEvent != null)
			{
				mNightStartEvent(this);
			}
		}

		#endregion

		#region SessionData

		public override uint GetFileVersion()
		{
			return FileVersion;
		}

		public override string GetFileName()
		{
			return FileName;
		}

		public override void Expose()
		{
			base.Expose();
			mCurrentDay = 1;
			mDayHour = Settings.StartHour;
		}

		public override IEnumerator AsyncGenerator()
		{
			yield return base.AsyncGenerator();
			mCurrentDay = 1;
			mDayHour = Settings.StartHour;
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			mCurrentDay = reader.ReadInt();
			mDayHour = reader.ReadFloat();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(mCurrentDay);
			writer.Write(mDayHour);
		}

		#endregion
	}
}
