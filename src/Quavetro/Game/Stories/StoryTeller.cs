/*
 * Plays one story from the game balance as a sequence of key events. While the teller is running
 * and not paused, GameUpdate adds elapsed hours to a timer. Once the timer reaches the current key
 * event's Delay, the parent line is notified and the teller pauses until Continue moves to the
 * next key, loops to the first or stops. Only ids, timer and flags are saved; the Story and
 * KeyEvent objects are looked up again from those ids when first needed.
 */
using System;

using Engine.Common;
using Engine.Storage;

using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

using Debug = UnityEngine.Debug;

namespace Quavetro.Game.Stories
{
	public class StoryTeller : DataBlock, IOwnerId<UInt16>, IChild, IDisposable
	{
		public const UInt16 InvalidId = UInt16.MaxValue;

		private StoryLine		mParent = null;

		private UInt16			mId = InvalidId;
		private string			mStoryId = "NULL";
		private Story			mStory = null;
		private UInt32			mKeyEventId = 0xffffffff;
		private KeyEvent		mKeyEvent = null;
		private FixFloat		mTime = FixFloat.Zero;
		private bool			mRun = false;
		private bool			mPause = false;

		public StoryTeller()
		{
		}

		Object IChild.Parent { get { return mParent; } set { mParent = value as StoryLine; } }
		UInt16 IOwnerId<UInt16>.Id { get { return mId; } set { mId = value; } }

		public StoryLine Parent { get {return mParent;} }

		public UInt16 Id { get { return mId; } }
		public string StoryId { get { return mStoryId; } set { mStoryId = value; } }
		public Story Story { get { UpdateStory(); return mStory; } }
		public int OrderIndex { get { return (Story != null ? mStory.OrderIndex : 0); } }
		public UInt32 KeyEventId { get {return mKeyEventId;} set {mKeyEventId = value;} }
		/// <summary>
		/// The cached event is reused only while its Id still equals mKeyEventId; otherwise it is
		/// fetched from the story, so setting KeyEventId or loading data takes effect on the next
		/// access.
		/// </summary>
		public KeyEvent KeyEvent {
			get {
				if (mKeyEvent != null && mKeyEvent.Id == mKeyEventId)
					return mKeyEvent;

				Story aStory = Story;
				if (aStory == null)
					return null;

				mKeyEvent = aStory.Get(mKeyEventId);

				return mKeyEvent;
			}
		}
		public int Delay { get {return (KeyEvent != null ? mKeyEvent.Delay : 0);} }
		public bool Pause { get { return mPause; } set { mPause = value; } }
		public bool Run { get { return mRun; } }
		public bool AutoStart { get { return (Story != null && mStory.AutoStart); } }

		public IGameSession GameSession { get {return (mParent != null ? mParent.GameSession : null); } }
		public GameBalance GameBalance { get {return (mParent != null ? mParent.GameBalance : null); } }

		/// <summary>
		/// Field order must match WriteData exactly; the timer is stored as its raw Int value.
		/// </summary>
		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);

			reader.TryRead(out mId);
			reader.TryRead(out mStoryId);
			reader.TryRead(out mKeyEventId);
			reader.TryRead(out mTime.Int);
			reader.TryRead(out mRun);
			reader.TryRead(out mPause);
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			writer.Write(mId);
			writer.Write(mStoryId);
			writer.Write(mKeyEventId);
			writer.Write(mTime.Int);
			writer.Write(mRun);
			writer.Write(mPause);
		}

		public void Dispose()
		{
			mStory		= null;
			mKeyEvent	= null;
		}

		public void GameUpdate(float theHourDelta)
		{
			if (!mRun || mPause)
				return;

			mTime += theHourDelta;

			CheckState();
		}

		/// <summary>
		/// Fires once per key event: e.g. with Delay 3 and updates of 1.5 hours, the second update
		/// brings the timer to 3, the parent is notified and the teller pauses, after which
		/// GameUpdate returns early.
		/// </summary>
		protected void CheckState()
		{
			if (mTime >= (FixFloat)Delay)
			{
				if (mParent != null)
					mParent.ProcessTellerKey(this, KeyEvent);

				mPause = true;
			}
		}

		/// <summary>
		/// Sets the timer to the current delay so the next GameUpdate fires the event; if Continue
		/// ended a non-looping story, the teller is no longer running and nothing fires.
		/// </summary>
		public void ToNextKeyEvent()
		{
			if (!mRun)
				Start();

			if (mPause)
				Continue();

			mTime = (FixFloat)Delay;
		}

		/// <summary>
		/// Without a reachable balance, the cached story, possibly null, is kept as it is.
		/// </summary>
		private void UpdateStory()
		{
			GameBalance aGameBalance = GameBalance;
			if (aGameBalance == null)
				return;

			if (mStory != null && mStory.Id == mStoryId)
				return;

			mStory = aGameBalance.Stories.Get(mStoryId);
		}

		/// <summary>
		/// Does nothing if the teller is already running or if the story or its first key is
		/// missing; otherwise it begins at the first key with a zeroed timer.
		/// </summary>
		public void Start()
		{
			if (mRun)
				return;

			Story aStory = Story;
			if (aStory == null)
				return;

			KeyEvent aKeyEvent = aStory.FirstKey;
			if (aKeyEvent == null)
				return;

			mKeyEvent = aKeyEvent;
			mKeyEventId = aKeyEvent.Id;

			mRun = true;
			mTime = FixFloat.Zero;
		}

		/// <summary>
		/// At the last key a looping story restarts from FirstKey, while a non-looping one stops
		/// running and stays paused. CheckState runs at once, so a key with zero delay fires
		/// without waiting for an update.
		/// </summary>
		public void Continue()
		{
			if (!mRun || !mPause)
			{
				Debug.Log("mRun " + mRun + " mPause " + mPause);
				return;
			}

			Story aStory = Story;
			if (aStory == null)
			{
				Debug.Log("aStory == null");
				return;
			}

			KeyEvent aKeyEvent = aStory.GetNextKey(mKeyEvent);
			if (aKeyEvent == null)
			{
				if (!aStory.Loop)
				{
					mRun = false;
					return;
				}

				aKeyEvent = aStory.FirstKey;
			}

			mKeyEvent = aKeyEvent;
			mKeyEventId = aKeyEvent.Id;

			mPause = false;
			mTime = FixFloat.Zero;

			CheckState();
		}

		/// <summary>
		/// Refuses when the teller is not waiting on a key event with a message, or when that
		/// message is not Generic and the key is marked Storable.
		/// </summary>
		public bool TryToContinue()
		{
			if (!Run || !Pause || KeyEvent == null || KeyEvent.Message == null)
				return false;
			if (KeyEvent.Message.Type != MessageType.Generic && KeyEvent.Storable)
				return false;

			Continue();
			return true;
		}
	}
}
