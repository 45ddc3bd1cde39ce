/*
 * Keeps a list of letters for one actor, along with the id given to it by its owning manager, and
 * saves that id and the actor id with the list contents. The actor is looked up from the manager's
 * game session by actor id when first needed, and the result is cached until the id changes.
 * Creating or destroying letters through this class raises the matching event, so listeners see
 * each change after the list itself has been updated.
 */
using Engine;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Actors;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;

namespace Quavetro.Game.MailBoxes
{
    public class MailBox : List<Letter>, IOwnerId<ushort>, IChild
    {
        /// <summary>
        /// Signature shared by both letter events; the box passed in is the one whose list just
        /// changed.
        /// </summary>
        public delegate void LetterEventHandler(MailBox theMailBox, Letter theLetter);

        /// <summary>
        /// Marks an unassigned box id or actor id; the manager's id generator never hands this
        /// value out as a fresh id.
        /// </summary>
        public const ushort InvalidId = ushort.MaxValue;
        private MailBoxManager mParent;
        private Actor mActor;
        private ushort mId = InvalidId;
        private ushort mActorId = InvalidId;
        private LetterEventHandler mCreateLetterEvent;
        private LetterEventHandler mDestroyLetterEvent;
        
        public MailBox()
        {
        }

        /////////////////////////////////////////
        object IChild.Parent
        {
            get { return mParent; }
            // Any parent that is not a MailBoxManager is stored as null, which also makes
            // GameSession and GameBalance return null.
            set { mParent = value as MailBoxManager; }
        }
        
        /////////////////////////////////////////
        ushort IOwnerId<ushort>.Id
        {
            get { return mId; }
            // The id can be assigned only through this explicit interface, so code holding a plain
            // MailBox sees a read-only Id.
            set { mId = value; }
        }
        
        public MailBoxManager Parent
        {
            get { return mParent; }
        }

        public ushort Id
        {
            get { return mId; }
        }

        public ushort ActorId
        {
            get { return mActorId; }
            set { mActorId = value; }
        }

        public Actor Actor
        {
            get
            {
                // The cache is checked on every read, so a changed ActorId takes effect the next
                // time Actor is read.
                UpdateActor();
                return mActor;
            }
        }

        public IGameSession GameSession
        {
            get { return mParent?.GameSession; }
        }

        public GameBalance GameBalance
        {
            get { return mParent?.GameBalance; }
        }

        public event LetterEventHandler CreateLetterEvent
        {
            add
            {
                // Removing first keeps a handler from being stored twice, so subscribing the same
                // handler again still gives one call per letter.
                mCreateLetterEvent -= value;
                mCreateLetterEvent += value;
            }
            remove
            {
                mCreateLetterEvent -= value;
            }
        }
        
        public event LetterEventHandler DestroyLetterEvent
        {
            add
            {
                mDestroyLetterEvent -= value;
                mDestroyLetterEvent += value;
            }
            remove
            {
                mDestroyLetterEvent -= value;
            }
        }
        
        /////////////////////////////////////////
        public override void Dispose()
        {
            base.Dispose();
            // Drops all subscribers so the box no longer keeps their targets reachable.
            mCreateLetterEvent = null;
            mDestroyLetterEvent = null;
        }

        public override void ReadData(BlockReader reader)
        {
            // Fields are read in the order WriteData writes them: base content, then id, then
            // actor id; changing one side requires the same change on the other.
            base.ReadData(reader);
            reader.TryRead(out mId);
            reader.TryRead(out mActorId);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);
            writer.Write(mId);
            writer.Write(mActorId);
        }

        public void UpdateActor()
        {
            // Nothing to do when the cached actor already matches ActorId; a null cache or a
            // changed id falls through to a lookup.
            if (mActor != null && mActor.Id == mActorId)
            {
                return;
            }

            IGameSession session = GameSession;
            if (session == null)
            {
                // Without a session the cached actor, whether null or for an older id, is left as
                // it is.
                return;
            }

            mActor = session.Actors.GetActor(mActorId);
        }

        public Letter CreateLetter(string theMessageId)
        {
            Letter letter = new Letter();
            // The letter is added before its MessageId is set, but the create event fires only
            // after both, so listeners see the final id.
            Add(letter);
            letter.MessageId = theMessageId;
            if (mCreateLetterEvent != null)
            {
                mCreateLetterEvent(this, letter);
            }
            return letter;
        }

        public Letter FindLetter(string theMessageId)
        {
            // Linear scan; with duplicate message ids the earliest letter in list order wins, and
            // null is returned when none matches.
            foreach (Letter letter in this)
            {
                if(letter.MessageId == theMessageId)
                {
                    return letter;
                }
            }

            return null; 
        }

        public bool DestroyLetter(string theMessageId)
        {
            // Only the first letter with this message id is removed; others sharing the id stay.
            Letter letter = FindLetter(theMessageId);
            if (letter == null)
            {
                return false;
            }

            if (!Remove(letter))
            {
                return false;
            }

            // The destroy event fires only after a successful removal, never for a letter that was
            // not found.
            if (mDestroyLetterEvent != null)
            {
                mDestroyLetterEvent(this, letter);
            }

            return true;
        }

        public bool DestroyLetter(Letter theLetter)
        {
            // Null, or a letter that is not in this box, returns false without raising the event.
            if (theLetter == null)
            {
                return false;
            }

            if (!Remove(theLetter))
            {
                return false;
            }

            if (mDestroyLetterEvent != null)
            {
                mDestroyLetterEvent(this, theLetter);
            }

            return true;
        }
    }
}
