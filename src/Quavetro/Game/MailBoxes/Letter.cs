/*
 * Stores one mailbox letter: the id of its message and a mark flag, both saved and read through
 * the block reader and writer. The message itself is not stored but looked up by id from the game
 * balance of the parent mailbox and cached.
 */
using System;
using Engine;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.MailBoxes
{
    public class Letter : DataBlock, IChild, IDisposable
    {
        private MailBox mParent;
        private string mMessageId = "NULL";
        private Message mMessage;
        private bool mMark;
        
        public Letter()
        {
        }

        /////////////////////////////////////////
        object IChild.Parent
        {
            get { return mParent; }
            // A parent that is not a MailBox is stored as null, which also cuts the letter off
            // from any game balance.
            set { mParent = value as MailBox; }
        }
        
        /////////////////////////////////////////
        public MailBox Parent
        {
            get { return mParent; }
        }
        
        public string MessageId
        {
            get { return mMessageId; }
            set { mMessageId = value; }
        }
        
        public bool Mark
        {
            get { return mMark; }
            set { mMark = value; }
        }
        
        public Message Message
        {
            get
            {
                // Refreshes the cache first, so the returned message matches the current MessageId
                // whenever a parent with a balance is set.
                UpdateMessage();
                return mMessage;
            }
        }

        public GameBalance GameBalance
        {
            get { return mParent?.GameBalance; }   
        }
        
        /////////////////////////////////////////
        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);
            // Fields are read in the same order WriteData writes them.
            reader.TryRead(out mMessageId);
            reader.TryRead(out mMark);            
        }
        
        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);
            writer.Write(mMessageId);
            writer.Write(mMark);
        }
        
        public void Dispose()
        {
            mMessage = null;
        }
        
        public void UpdateMessage()
        {
            GameBalance balance = GameBalance;
            if (balance == null)
            {
                // Without a parent balance the cached message, possibly null, stays as it is.
                return;
            }

            // The lookup is skipped while the cached message still has the current id, so it runs
            // again only after MessageId changes.
            if (mMessage != null && mMessage.Id == mMessageId)
            {
                return;
            }

            mMessage = balance.Messages.Get(mMessageId);
        }
    }
}
