/*
 * Holds the story tellers of one storyline under UInt16 ids and drives them. The creation methods
 * build tellers from the game balance's stories of a given type, and GameUpdate advances each
 * teller on the side allowed to run the story. A teller that reaches its key event calls back
 * ProcessTellerKey, which passes it on to TellerEvent subscribers. ContinueStory later resumes the
 * paused teller waiting on a given message id. The parent StoryManager supplies the session and
 * balance, so the creation methods add nothing before the line has a parent.
 */
using System;

using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;

using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

using Debug = UnityEngine.Debug;

namespace Quavetro.Game.Stories
{
	// Single-Threaded

	public class StoryLine : IndexedDictionary<UInt16, StoryTeller>, IChild, IOwnerId<UInt16>
	{
		public delegate void TellerEventHandler(StoryTeller theTeller, KeyEvent theKeyEvent);

		/// <summary>
		/// Returned by GetUniqueItemId when every id is taken; the search wraps below this value,
		/// so it is never handed out as a real id.
		/// </summary>
		public const UInt16 InvalidId = UInt16.MaxValue;

		private StoryManager			mParent = null;

		private UInt16					mId = InvalidId;

		private TellerEventHandler		mTellerEvent = null;

		public StoryLine() : base(false)
		{
		}

		Object IChild.Parent { get { return mParent; } set { mParent = value as StoryManager; } }
		UInt16 IOwnerId<UInt16>.Id { get { return mId; } set { mId = value; } }

		public StoryManager Parent { get { return mParent; } }

		public UInt16 Id { get { return mId; } }

		public event TellerEventHandler TellerEvent
		{
			// Removing before adding keeps a handler subscribed at most once, so repeated
			// SetEventHandler calls on the manager do not make it fire twice.
			add { mTellerEvent -= value; mTellerEvent += value; }
			remove { mTellerEvent -= value; }
		}

		public IGameSession GameSession { get {return (mParent != null ? mParent.GameSession : null); } }
		public GameBalance GameBalance { get {return (mParent != null ? mParent.GameBalance : null); } }

		protected override UInt16 GetUniqueItemId()
		{
			// Probes ids starting at Count and wrapping modulo 65535, and returns the first free
			// one; e.g. with ids 0, 1 and 3 taken, Count is 3, id 3 is taken and 4 is returned.
			for (int i = 0; i < UInt16.MaxValue; ++i)
			{
				int aCurrentId = Count + i;
				while (aCurrentId >= UInt16.MaxValue)
					aCurrentId -=UInt16.MaxValue;

				if (!Contains((UInt16)aCurrentId))
					return (UInt16)aCurrentId;
			}

			// No free id.
			return GetInvalidItemId();
		}

		protected override UInt16 GetInvalidItemId()
		{
			return InvalidId;
		}

		public override void Dispose()
		{
			base.Dispose();

			mTellerEvent = null;
		}

		/// <summary>
		/// Reads the id after the base data, in the same order WriteData writes it.
		/// </summary>
		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);

			reader.TryRead(out mId);
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);

			writer.Write(mId);
		}

		/// <summary>
		/// Adds a new teller for every balance story of the type without checking for tellers
		/// already present, and returns at once when no parent balance is reachable.
		/// </summary>
		public void CreateTellers(StoryType theStoryType)
		{
			var aGameBalance = GameBalance;
			if (aGameBalance == null)
				return;

			foreach (var iter in aGameBalance.Stories)
			{
				var aStory = iter;
				if (aStory.StoryType != theStoryType)
					continue;

				var aTeller = new StoryTeller();
				((IOwnerId<UInt16>)aTeller).Id = GetUniqueItemId();
				Add(aTeller);
				aTeller.StoryId = aStory.Id;
			}
		}

		/// <summary>
		/// Adds tellers only for stories of the type that have none yet. It optionally starts new
		/// tellers and already present idle ones whose story is marked to auto start.
		/// </summary>
		public void CreateMissingTellers(StoryType theStoryType, bool theAutoStart = true)
		{
			var aGameBalance = GameBalance;
			if (aGameBalance == null)
				return;

			foreach (var iter in aGameBalance.Stories)
			{
				var aStory = iter;
				if (aStory.StoryType != theStoryType)
					continue;

				var aTeller = FindTeller(aStory.Id);
				if (aTeller == null)
				{
					Debug.Log("Adding storyteller " + aStory.Id);
					aTeller = new StoryTeller();
					((IOwnerId<UInt16>)aTeller).Id = GetUniqueItemId();
					Add(aTeller);
					aTeller.StoryId = aStory.Id;

					// Just for auto start
					if (theAutoStart && aTeller.AutoStart)
					{
						Debug.Log("Starting story " + aStory.Id);
						aTeller.Start();
					}
				}
				else
				{
					// Storyline manager loaded a story teller but it is not started yet, start it if it is possible.
					if (theAutoStart && aTeller.AutoStart && !aTeller.Run && aTeller.KeyEvent == null && !aTeller.Pause)
					{
						Debug.Log("teller " + aTeller.StoryId + " starting story");
						aTeller.Start();
					}
				}
			}
		}

		/// <summary>
		/// In multiplayer only the server advances tellers, and it skips a storyline the
		/// multiplayer layer reports as offline.
		/// </summary>
		public void GameUpdate(float theHourDelta)
		{
			if (GameSession.IsMultiplayer)
			{
				if (!GameSession.Multiplayer.IsServer() || GameSession.Multiplayer.IsStorylineOffline(this))
					return;
			}

			for (int i = Count -1; i >= 0; i--)
			{
				StoryTeller aTeller = GetByIndex(i);
				if (aTeller == null)
					continue;

				aTeller.GameUpdate(theHourDelta);
			}
		}

		/// <summary>
		/// Matches story ids ignoring case and returns the first hit, or null.
		/// </summary>
		public StoryTeller FindTeller(string theStoryId)
		{
			foreach (StoryTeller aTeller in this)
			{
				if (aTeller.StoryId.Equals(theStoryId, StringComparison.OrdinalIgnoreCase))
					return aTeller;
			}

			return null;
		}

		public void AutoStart()
		{
			if (GameSession.IsMultiplayer)
			{
				GameSession.Multiplayer.StartStoryline(this);
			}

			foreach (StoryTeller aTeller in this)
			{
				if (aTeller.AutoStart)
					aTeller.Start();
			}
		}

		/// <summary>
		/// In multiplayer the message is forwarded first and then handled locally as well. Only the
		/// first teller paused on a key event with this message id is continued; returns false when
		/// there is none.
		/// </summary>
		public bool ContinueStory(string theMessageId)
		{
			if (GameSession.IsMultiplayer)
			{
				GameSession.Multiplayer.ContinueStoryline(this, theMessageId);
			}

			foreach (StoryTeller iter in this)
			{
				StoryTeller aTeller = iter;
				if (!aTeller.Pause)
					continue;
				if (aTeller.KeyEvent == null)
					continue;
				if (aTeller.KeyEvent.MessageId != theMessageId)
					continue;

				aTeller.Continue();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Called by a teller when its current key event's delay has elapsed; does nothing without
		/// subscribers.
		/// </summary>
		public void ProcessTellerKey(StoryTeller theTeller, KeyEvent theKeyEvent)
		{
			if (mTellerEvent != null)
				mTellerEvent(theTeller, theKeyEvent);
		}

		/// <summary>
		/// Uses the same filter as ContinueStory but only returns the teller, without resuming it.
		/// </summary>
		public StoryTeller FindTellerByActiveMessage(string theMessageId)
		{
			foreach (StoryTeller iter in this)
			{
				StoryTeller aTeller = iter;
				if (!aTeller.Pause)
					continue;
				if (aTeller.KeyEvent == null)
					continue;
				if (aTeller.KeyEvent.MessageId != theMessageId)
					continue;

				return aTeller;
			}

			return null;
		}
	}
}
