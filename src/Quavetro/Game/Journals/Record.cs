/*
 * Record is a journal entry that stores plain ids for a message, a story line and a story teller.
 * It resolves the objects behind those ids lazily through its parent Journal's GameBalance and
 * GameSession, caches them, and looks them up again when an id changes. It tracks elapsed time
 * against the message's duration and notifies the parent through RecordExpired when that time runs
 * out. Its fields are serialized in a fixed order, and the last three fields are optional on read.
 */
using System;
using System.Linq;
using Quavetro.Game.Settings;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Stories;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;
using UnityEngine;

namespace Quavetro.Game.Journals
{
    public class Record : DataBlock, IOwnerId<uint>, IChild, IDisposable
    {
        /// <summary>
        /// Set through IChild.Parent. Without it, GameBalance and GameSession are null and no
        /// lookups or expiry notice happen.
        /// </summary>
        private Quavetro.Game.Journals.Journal mParent;
        private Message mMessage;
        /// <summary>
        /// Only UpdateMessage assigns this value. It stays zero for messages that are neither
        /// ultimatum nor task, and Update treats zero as having no timer.
        /// </summary>
        private int mDuration;
        private RequestState mState;
        private StoryLine mStoryLine;
        private StoryTeller mStoryTeller;

        public const uint InvalidId = uint.MaxValue;

        private uint mId = InvalidId;
        private uint mIndex = uint.MaxValue;
        private string mMessageId = "NULL";
        /// <summary>
        /// Elapsed time in fixed point. The Time property truncates it to int.
        /// </summary>
        private FixFloat mTime = FixFloat.Zero;

        /// <summary>
        /// ushort.MaxValue is the default until an id is assigned.
        /// </summary>
        private ushort mStoryLineId = ushort.MaxValue;
        private ushort mStoryTellerId = ushort.MaxValue;

        public Record() : base() { }

        uint IOwnerId<uint>.Id
        {
            get { return mId; }
            set { mId = value; }
        }

        object IChild.Parent
        {
            get { return mParent; }
            // The "as" cast leaves the parent null when the value is not a Journal.
            set { mParent = value as Journal; }
        }

        public uint Id { get { return mId; } }

        public uint Index
        {
            get { return mIndex; }
            set { mIndex = value; }
        }

        public string MessageId
        {
            get { return mMessageId; }
            set { mMessageId = value; }
        }

        public Journal Parent
        {
            get { return mParent; }
        }

        public Message Message
        {
            get 
            {
                UpdateMessage();
                return mMessage; 
            }
        }

        public StoryLine StoryLine
        {
            get
            {
                UpdateStoryLine();
                return mStoryLine;
            }
        }

        public StoryTeller StoryTeller
        {
            get
            {
                UpdateStoryTeller();
                return mStoryTeller;
            }
        }

        public string Text
        {
            get
            {
                // Reading Message runs UpdateMessage first, so mMessage is current when it is used
                // here.
                return Message != null ? mMessage.GetText() : string.Empty;
            }
        }

        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        public IGameSession GameSession
        {
            get { return mParent != null ? mParent.GameSession : null; }
        }

        public int Duration
        {
            get { return mDuration; }
        }

        public int Time
        {
            get { return (int)mTime; }
            set { mTime = (FixFloat)value; }
        }

        public int RemainingTime
        {
            // This reads mDuration without refreshing it. Example: a duration of 90 and a time of
            // 30.5 give 59.5, which is cast to 59. Once the time passes the duration, the result
            // is clamped to 0.
            get {  return Math.Max((int) ((FixFloat)mDuration - mTime), 0); }
        }

        public string RemainingTimeText
        {
            get
            {
                int aValue = RemainingTime;
                // The result is minutes and seconds, each at least two digits. For example, 125
                // becomes "02:05". Minutes are not capped, so 6000 becomes "100:00".
                return string.Format("{0:00}:{1:00}", aValue / 60, aValue % 60);
            }
        }

        public RequestState State
        {
            get { return mState; }
            set { mState = value; }
        }

        public ushort StoryLineId
        {
            get { return mStoryLineId; }
            set { mStoryLineId = value; }
        }

        public ushort StoryTellerId
        {
            get { return mStoryTellerId; }
            set { mStoryTellerId = value; }
        }

        public string StoryId
        {
            get { return StoryTeller != null ? mStoryTeller.StoryId : "NULL"; }
        }

        /// <summary>
        /// Only the cached objects are dropped. The ids stay, so a later getter call looks the
        /// objects up again if a parent is available.
        /// </summary>
        public virtual void Dispose()
        {
            mMessage = null;
            mStoryLine = null;
            mStoryTeller = null;
        }

        public override void ReadData(Engine.Storage.BlockReader reader)
        {
            base.ReadData(reader);

            reader.TryRead(out mId);
            reader.TryRead(out mIndex);
            reader.TryRead(out mMessageId);
            reader.TryRead(out mTime.Int);


            // These three fields are read only while the block has data left. In a shorter block
            // they keep their defaults. The read order must match WriteData.
            if (!reader.Eob)
            {
                reader.TryReadEnum<RequestState>(out mState);
            }

            if (!reader.Eob)
            {
                reader.TryRead(out mStoryLineId);
            }

            if (!reader.Eob)
            {
                reader.TryRead(out mStoryTellerId);
            }
        }

        public override void WriteData(Engine.Storage.BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(mId);
            writer.Write(mIndex);
            writer.Write(mMessageId);
            writer.Write(mTime.Int);

            // All seven fields are always written, in the same order that ReadData expects.
            writer.Write(mState);
            writer.Write(mStoryLineId);
            writer.Write(mStoryTellerId);
        }

        public void UpdateMessage()
        {
            // The cached message is reused while its id matches. Assigning a new MessageId causes
            // a fresh lookup.
            if (mMessage != null && mMessage.Id == mMessageId)
            {
                return;
            }

            GameBalance gameBalance = GameBalance;

            // Without a balance, the previous message and duration are left as they were.
            if (gameBalance == null)
            {
                return;
            }

            mMessage = gameBalance.Messages.Get(mMessageId);

            // The duration is reset so that a message of another type does not keep the timer of
            // the previous one.
            mDuration = 0;

            UltimatumMessage ultimatum = mMessage as UltimatumMessage;
            if (ultimatum != null)
            {
                mDuration = ultimatum.Duration;
            }

            TaskMessage task = mMessage as TaskMessage;
            if (task != null)
            {
                mDuration = task.Duration;
            }
        }

        public void UpdateStoryLine()
        {
            // The cache check works the same way as in UpdateMessage, compared against
            // mStoryLineId.
            if (mStoryLine != null && mStoryLine.Id == mStoryLineId)
            {
                return;
            }

            IGameSession gameSession = GameSession;

            if (gameSession == null)
            {
                return;
            }

            mStoryLine = gameSession.Stories.Get(mStoryLineId);
        }

        public void UpdateStoryTeller()
        {
            if (mStoryTeller != null && mStoryTeller.Id == mStoryTellerId)
            {
                return;
            }

            // Going through the StoryLine property resolves the line first. The teller is then
            // looked up inside that line.
            StoryLine storyLine = StoryLine;

            if (storyLine == null)
            {
                return;
            }

            mStoryTeller = storyLine.Get(mStoryTellerId);
        }

        public void Update(float theDelta)
        {
            UpdateMessage();

            // Time stops advancing when there is no timer, when the timer has already run out, or
            // when the request is complete.
            if (mDuration == 0 || mTime.Int >= mDuration || mState == RequestState.Complete)
            {
                return;
            }
           
            mTime += theDelta;

            // Because the guard above returns once the timer has run out, RecordExpired fires at
            // most once per expiry. If there is no parent, it never fires.
            if (mTime.Int >= mDuration && mParent != null)
            {
                mParent.RecordExpired(this);
            }
        }

        public string GetAuthorName()
        {
            // The result has the form "{" + story id + postfix + "}". For example, story "X" with
            // a task message gives "{X_QUEST_N}". Other message types add no postfix, and with no
            // story the result is empty.
            Story aStory = StoryTeller != null ? StoryTeller.Story : null;
            string aPostfix = string.Empty;
            if (Message != null)
            {
                switch (mMessage.Type)
                {
                    case MessageType.Message:
                        aPostfix = "_STORY_N";
                        break;
                    case MessageType.Task:
                        aPostfix = "_QUEST_N";
                        break;
                }
            }

            return aStory != null ? "{" + aStory.Id + aPostfix + "}" : string.Empty;
        }
    }
}
