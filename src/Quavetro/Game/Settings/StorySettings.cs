/*
 * Defines a three-level story structure: StorySettings holds Story lists keyed by string id, and
 * each Story is a sorted list of KeyEvent entries keyed by uint id. A KeyEvent finds its
 * GameBalance by walking up through its parent Story and that Story's StorySettings, both assigned
 * through IChild.Parent. It uses that GameBalance to resolve its message id into a Message on
 * demand. Each type writes its own fields after the base block data and reads them back in the
 * same order.
 */
using System;

using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;

using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// A timed step of a story, with a delay, a message id, and urgent and storable flags. Its id
	/// is assigned only through IOwnerId&lt;uint&gt;, because the public Id is read-only.
	/// </summary>
	public class KeyEvent : DataBlock, IOwnerId<uint>, IComparable<KeyEvent>, IChild
	{
		uint mId = InvalidId;
		uint IOwnerId<uint>.Id
		{
			get { return mId; }
			set { mId = value; }
		}

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as Story; }
		}

		int mDelay;
		string mMessageId = "NULL";
		bool mUrgent;
		bool mStorable;

		Story mParent;
		Message mMessage;

		public const uint InvalidId = uint.MaxValue;

		public uint Id
		{
			get { return mId; }
		}


		public int Delay
		{
			get { return mDelay; }
			set { mDelay = value; }
		}
		public string MessageId
		{
			get { return mMessageId; }
			set { mMessageId = value; }
		}

		public bool Urgent
		{
			get { return mUrgent; }
			set { mUrgent = value; }
		}

		public bool Storable
		{
			get { return mStorable; }
			set { mStorable = value; }
		}

		public Story Parent
		{
			get { return mParent; }
		}

		public Message Message
		{
			get 
			{ 
				// Refreshes the cached message before returning it, so a changed MessageId takes
				// effect on the next read.
				UpdateMessage();
				return mMessage; 
			}
		}

		public StorySettings Settings { get { return mParent != null ? mParent.Setttings : null; } }

		public GameBalance GameBalance
		{
			get
			{
				var settings = Settings;
				return settings != null ? settings.GameBalance : null;
			}
		}

		int IComparable<KeyEvent>.CompareTo( KeyEvent theOther )
		{
			// Events are ordered by id, and a null other sorts first.
			if( theOther == null || mId > theOther.mId )
				return 1;
			if( mId < theOther.mId )
				return -1;
			return 0;
		}

		public override void ReadData (BlockReader reader)
		{
			base.ReadData (reader);

			// Fields are read in the order WriteData writes them, so reordering either side
			// misreads saved data.
			reader.TryRead( out mId );
			reader.TryRead( out mDelay );
			reader.TryRead( out mMessageId );
			reader.TryRead( out mUrgent );
			reader.TryRead( out mStorable );
		}

		public override void WriteData (BlockWriter writer)
		{
			base.WriteData (writer);

			writer.Write( mId );
			writer.Write( mDelay );
			writer.Write( mMessageId );
			writer.Write( mUrgent );
			writer.Write( mStorable );
		}

		public void UpdateMessage()
		{
			// The cached message is kept while its Id still equals MessageId. If no GameBalance is
			// reachable through Parent and its settings, the previous cache is left in place, and
			// it may be null.
			if( mMessage != null && mMessage.Id == mMessageId)
				return;

			var balance = GameBalance;
			if ( balance == null) 
				return;

			mMessage = balance.Messages.Get( mMessageId );
		}
	}

	public class Story : SortedList<uint, KeyEvent>, IOwnerId<string>, IChild, IComparable<Story>
	{
		string mId = string.Empty;
		string IOwnerId<string>.Id
		{
			get { return mId; }
			set { mId = value; }
		}

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as StorySettings; }
		}


		StorySettings mParent;

		public const string InvalidId = "NULL";


		StoryType mStoryType;
		bool mLoop;
		bool mAutoStart;
		int mOrderIndex;

		public string Id
		{
			get { return mId; }
		}

		public StoryType StoryType
		{
			set { mStoryType = value; }
			get { return mStoryType; }
		}

		public bool Loop
		{
			set { mLoop = value; }
			get { return mLoop; }
		}

		public bool AutoStart
		{
			set { mAutoStart = value; }
			get { return mAutoStart; }
		}

		public int OrderIndex
		{
			set { mOrderIndex = value; }
			get { return mOrderIndex; }
		}

		public KeyEvent FirstKey
		{
			// Returns the item at position 0, or null when the story has no events. In that empty
			// case FirstKeyId returns uint.MaxValue, the same value as KeyEvent.InvalidId.
			get { return mItems.Count > 0 ? mItems[0] : null; }
		}

		public uint FirstKeyId
		{ get { return mItems.Count > 0 ? mItems[0].Id : uint.MaxValue; } }

		public StorySettings Setttings
		{
			get { return mParent; }
		}

		public Story() : base( false )
		{
		}



		int IComparable<Story>.CompareTo (Story theOther)
		{
			if (theOther == null)
				return 1;

			return String.Compare(mId, theOther.mId);
		}

		public override void ReadData (BlockReader reader)
		{
			base.ReadData (reader);

			reader.TryRead( out mId );
			reader.TryReadEnum<StoryType> (out mStoryType);
			reader.TryRead( out mLoop );
			reader.TryRead( out mAutoStart );
			reader.TryRead( out mOrderIndex );

		}

		public override void WriteData (BlockWriter writer)
		{
			base.WriteData (writer);

			writer.Write( mId );
			writer.Write (mStoryType);
			writer.Write( mLoop );
			writer.Write( mAutoStart );
			writer.Write( mOrderIndex );
		}



		public override uint GetUniqueItemId ()
		{
			// Probes up to 65535 candidates starting at Count, wrapping them into the range 0 to
			// 65534. Example: with ids 0, 1 and 3, Count is 3, so 3 is taken and 4 is returned. If
			// every candidate is taken, uint.MaxValue, the invalid id, comes back.
			for( long j = 0; j < ushort.MaxValue; j++ )
			{
				long i = Count + j;
				while( i >= ushort.MaxValue )
				{
					i -= ushort.MaxValue;
				}

				if (!ContainsId ((uint)i))
					return (uint)i;
			}

			return uint.MaxValue;
		}

		public override uint GetInvalidItemId ()
		{
			return uint.MaxValue;
		}


		public KeyEvent GetNextKey( KeyEvent theKeyEvent )
		{
			if (theKeyEvent == null)
				return null;

			// Neighbours are found by list position, not by adding to the id. An event not in this
			// story yields null, and so does the last event.
			int index = FindId (theKeyEvent.Id);
			if (index < 0)
				return null;

			index++;
			return index < Count && index >= 0 ? this[index] : null;
		}

		public KeyEvent GetPrevKey( KeyEvent theKeyEvent )
		{
			if (theKeyEvent == null)
				return null;

			int index = FindId (theKeyEvent.Id);
			if (index < 0)
				return null;

			// Works like GetNextKey but steps one position back, so the first event has no
			// predecessor.
			index--;
			return index < Count && index >= 0 ? this[index] : null;
		}
	}

	public class StorySettings : SortedListSettings<string, Story>, IChild
	{
		GameBalance mGameBalance;

		object IChild.Parent
		{
			get { return mGameBalance; }
			set { mGameBalance = value as GameBalance; }
		}

		public StorySettings ()
		{
			FileName = "StorySettings.txt";
		}

		public GameBalance GameBalance
		{
			get { return mGameBalance; }
		}

		public override string GetUniqueItemId ()
		{
			// New story ids follow the ID_0000 pattern, and "NULL" marks no story.
			return GetUniqueItemId<Story>( this, "ID_{0:0000}" );
		}

		public override string GetInvalidItemId ()
		{
			return Story.InvalidId;
		}
	}
}
