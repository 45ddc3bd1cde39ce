using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Base;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Lands
{
	/// <summary>
	/// The state of one land of the session: its drought, which lasts the land's DroughtDuration game hours.
	/// </summary>
	public class LandGroup : DataBlock, IChild, IOwnerId<ushort>
	{
		public delegate void EventHandler(LandGroup theLandGroup);

		private LandManager mParent;
		private Land mLand = Land.Unknown;
		private bool mDrought;
		private float mDroughtTime;

		private EventHandler mDroughtStartEvent;
		private EventHandler mDroughtStopEvent;

		/// <summary>
		/// Version of the file the group was loaded from.
		/// </summary>
		public uint FileVersion = 0;

		ushort IOwnerId<ushort>.Id
		{
			get { return (ushort)mLand; }
			set { mLand = (Land)value; }
		}

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as LandManager; }
		}

		public LandManager Parent
		{
			get { return mParent; }
		}

		public Land Land
		{
			get { return mLand; }
		}

		public bool Drought
		{
			get { return mDrought; }
		}

		public event EventHandler DroughtStartEvent
		{
			add { mDroughtStartEvent -= value; mDroughtStartEvent += value; }
			remove { mDroughtStartEvent -= value; }
		}

		public event EventHandler DroughtStopEvent
		{
			add { mDroughtStopEvent -= value; mDroughtStopEvent += value; }
			remove { mDroughtStopEvent -= value; }
		}

		/// <summary>
		/// Starts the drought (or makes a running one last the full duration again).
		/// </summary>
		public void StartDrought()
		{
			mDroughtTime = GetDroughtDuration();
			if (mDrought)
				return;

			mDrought = true;
			if (mDroughtStartEvent != null)
			{
				mDroughtStartEvent(this);
			}
		}

		public void StopDrought()
		{
			mDroughtTime = 0f;
			if (!mDrought)
				return;

			mDrought = false;
			if (mDroughtStopEvent != null)
			{
				mDroughtStopEvent(this);
			}
		}

		/// <summary>
		/// Game time goes on by theHourDelta hours: the drought ends when its time is out.
		/// </summary>
		public void GameUpdate(float theHourDelta)
		{
			if (!mDrought)
				return;

			mDroughtTime -= theHourDelta;
			if (mDroughtTime <= 0f)
			{
				StopDrought();
			}
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);

			mLand = reader.ReadEnum<Land>();
			reader.TryRead(out mDrought);
			reader.TryRead(out mDroughtTime);
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			writer.Write(mLand);
			writer.Write(mDrought);
			writer.Write(mDroughtTime);
		}

		private float GetDroughtDuration()
		{
			LandDesc aDesc = null;
			if (mParent != null && mParent.GameBalance != null)
			{
				aDesc = mParent.GameBalance.Lands.Get((ushort)mLand);
			}
			return aDesc != null ? aDesc.DroughtDuration : new LandDesc().DroughtDuration;
		}
	}
}
