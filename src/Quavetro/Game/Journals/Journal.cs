/*
 * Keeps a journal's records in a dictionary keyed by uint ids, under a JournalManager that
 * supplies the game session and balance. CreateRecord looks up the message in the balance, adds a
 * record, gives it the next page index and fires the create event. Destroying, expiring and
 * completing a record fire their own events, and expiry also destroys the record. Page indexes
 * keep rising from mPageLastIndex, which Load resets to the highest loaded index so new records
 * continue after it.
 */
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Stories;
using Quavetro.Game.Utils;
using System;
using System.IO;
using System.Linq;

namespace Quavetro.Game.Journals
{
    public class Journal : IndexedDictionary<uint, Record>, IOwnerId<ushort>, IChild
    {
        private JournalManager mParent;
        /// <summary>
        /// Holds the last page index handed out; CreateRecord increments it first, so in an empty
        /// journal the first record gets index 1.
        /// </summary>
        private uint mPageLastIndex;

        public const ushort InvalidId = ushort.MaxValue;
        private ushort mId = InvalidId;
        public delegate void RecordEventHanlder(Journal theJournal, Record theRecord);
        private RecordEventHanlder mRecordCreateEvent;
        private RecordEventHanlder mRecordDestroyEvent;
        private RecordEventHanlder mRecordExpiredEvent;
        private RecordEventHanlder mRecordCompleteEvent;

        public Journal()
            : base(false)
        {
        }

        ushort IOwnerId<ushort>.Id
        {
            get { return mId; }
            set { mId = value; }
        }

        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as JournalManager; }
        }

        public ushort Id
        {
            get { return mId; }
        }

        public JournalManager Parent
        {
            get { return mParent; }
        }

        public Quavetro.Game.Session.IGameSession GameSession
        {
            get { return Parent != null ? Parent.GameSession : null; }
        }

        public GameBalance GameBalance
        {
            get { return Parent != null ? Parent.GameBalance : null; }
        }

        public event RecordEventHanlder RecordExpiredEvent
        {
            // Removing before adding means subscribing the same handler twice still leaves exactly
            // one subscription; the other three events do the same.
            add { mRecordExpiredEvent -= value; mRecordExpiredEvent += value; }
            remove {mRecordExpiredEvent -= value;}
        }

        public event RecordEventHanlder RecordCreateEvent
        {
            add { mRecordCreateEvent -= value; mRecordCreateEvent += value; }
            remove { mRecordCreateEvent -= value; }
        }

        public event RecordEventHanlder RecordDestroyEvent
        {
            add { mRecordDestroyEvent -= value; mRecordDestroyEvent += value; }
            remove { mRecordDestroyEvent -= value; }
        }

        public event RecordEventHanlder RecordCompleteEvent
        {
            add { mRecordCompleteEvent -= value; mRecordCompleteEvent += value; }
            remove { mRecordCompleteEvent -= value; }
        }

        protected override uint GetUniqueItemId()
        {
            // Надо поискать свободный Id
            for (long i = 0; i < (long)uint.MaxValue; ++i)
            {
                // The search starts at Count and moves up, wrapping below uint.MaxValue, which is
                // reserved as the invalid id. With ids 0, 1 and 3, Count is 3: id 3 is taken, so 4
                // is returned.
                long index = Count + i;
                while (index >= (long)uint.MaxValue)
                {
                    index -= (long)uint.MaxValue;
                }
                if (!Contains((uint)index))
                {
                    return (uint)index;
                }
            }
            // This is reached only if every id below uint.MaxValue is in use.
            return GetInvalidItemId();
        }

        protected override uint GetInvalidItemId()
        {
            return uint.MaxValue;
        }

        public override void Dispose()
        {
            base.Dispose();

            // Dropping all handlers keeps a disposed journal from calling back into its
            // subscribers.
            mRecordCreateEvent = null;
            mRecordDestroyEvent = null;
            mRecordExpiredEvent = null;
            mRecordCompleteEvent = null;
        }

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

        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);
            if (Count > 0)
            {
                // Restores the counter from the records' own page indexes, so the next created
                // record gets the highest loaded index plus one.
                mPageLastIndex = this.Select(thePage => thePage.Index).Max();
            }
            else
            {
                mPageLastIndex = 0;
            }
        }

        public void Update(float theDelta)
        {
            // Walking from the end means a record removed during its own update does not shift the
            // records still to be visited.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                Record page = this.GetByIndex(i);
                page.Update(theDelta);
            }
        }

        /// <summary>
        /// Returns null, adding nothing, when there is no parent balance or the message id is
        /// unknown. A story line or teller id of ushort.MaxValue means none.
        /// </summary>
        public Record CreateRecord(string theMessageId, ushort theStoryLineId = ushort.MaxValue, ushort theStoryTellerId = ushort.MaxValue)
        {
            GameBalance gameBalance = GameBalance;

            if (gameBalance == null)
            {
                return null;
            }

            Settings.Message theMessage = gameBalance.Messages.Get(theMessageId);

            if (theMessage == null)
            {
                return null;
            }

            Record aNewRecord = new Record();
            Add(aNewRecord);

            aNewRecord.StoryLineId = theStoryLineId;
            aNewRecord.StoryTellerId = theStoryTellerId;
            aNewRecord.MessageId = theMessage.Id;
            aNewRecord.Index = ++mPageLastIndex;
            aNewRecord.UpdateMessage();

            if (this.mRecordCreateEvent != null)
            {
                this.mRecordCreateEvent(this, aNewRecord);
            }

            return aNewRecord;
        }

        public Record CreateRecord(string theMessageId, StoryTeller theTeller = null)
        {
            // The story line id comes from the teller's parent, and each id falls back to
            // ushort.MaxValue when the teller or its parent is missing.
            ushort aStoryLineId = theTeller != null && theTeller.Parent != null ? theTeller.Parent.Id : ushort.MaxValue;
            ushort aStoryTellerId = theTeller != null ? theTeller.Id : ushort.MaxValue;

            return CreateRecord(theMessageId, aStoryLineId, aStoryTellerId);
        }

        public bool DestroyRecord(Record theRecord)
        {
            if (theRecord == null)
            {
                return false;
            }

            // A record that is not in this journal gives false and fires no destroy event.
            if (!Remove(theRecord))
            {
                return false;
            }

            if (this.mRecordDestroyEvent != null)
            {
                this.mRecordDestroyEvent(this, theRecord);
            }

            return true;
        }

        public Record FindRecord(string theMessageId)
        {
            // Returns the first record in enumeration order with that message id, or null;
            // DestroyRecord and CompleteRecordByMessageId act only on that first match.
            foreach (Record aRecord in this)
            {
                if (aRecord.MessageId == theMessageId)
                {
                    return aRecord;
                }
            }

            return null;
        }

        public bool DestroyRecord(string theMessageId)
        {
            Record aRecord = FindRecord(theMessageId);
            return DestroyRecord(aRecord);
        }

        public void RecordExpired(Record theRecord)
        {
            if (theRecord == null)
            {
                return;
            }

            // The expired event fires while the record is still in the journal, and the destroy
            // event follows from DestroyRecord.
            if (this.mRecordExpiredEvent != null)
            {
                this.mRecordExpiredEvent(this, theRecord);
            }

            DestroyRecord(theRecord);
        }

        public bool CompleteRecordByMessageId(string theMessageId)
        {
            Record theRecord = FindRecord(theMessageId);
            return CompleteRecord(theRecord);
        }

        public bool CompleteRecord(Record theRecord)
        {
            // A record that is already complete gives false, so the complete event fires at most
            // once per record.
            if(theRecord == null || theRecord.State == RequestState.Complete)
            {
                return false;
            }

            theRecord.State = RequestState.Complete;

            if (this.mRecordCompleteEvent != null)
            {
                this.mRecordCompleteEvent(this, theRecord);
            }

            return true;
        }

        /// <summary>
        /// Works as a cursor: start with theIndex at -1, and each call moves past the previous hit
        /// and returns the next record of that message type, leaving theIndex on it. For types A,
        /// B, A and a search for A, the calls return index 0, then 2, then null with theIndex at 3.
        /// Records with no message are skipped.
        /// </summary>
        public Record EnumRecord(Settings.MessageType theMessageType, ref int theIndex)
        {
            int aCount = Count;

            ++theIndex;

            while (theIndex < aCount)
            {
                Record aRecord = GetByIndex(theIndex);
                if (aRecord == null || aRecord.Message == null)
                {
                    ++theIndex;
                    continue;
                }

                if (aRecord.Message.Type != theMessageType)
                {
                    ++theIndex;
                    continue;
                }

                return aRecord;
            }

            return null;
        }
    }
}
