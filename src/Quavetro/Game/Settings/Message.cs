/*
 * Localizable message record read from and written to data blocks, holding an id, a title key, a
 * tag and a text key. The owning MessageSettings, and through its Parent the GameBalance, supply
 * the localization that Title and GetText use. Both pass the localized text through TagProccessor
 * with EvalTag as the callback. Subclasses override GeEventType to report their MessageType and
 * EvalTag to fill tags from their own fields.
 */
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;
using System;

namespace Quavetro.Game.Settings
{
    public class Message: DataBlock, IComparable<Message>, IOwnerId<string>, IChild
    {
        private MessageSettings mParent;

        /// <summary>
        /// Ids start as this marker until ReadData or the IOwnerId setter assigns one.
        /// </summary>
        public const string InvalidId = "NULL";
        protected string mId = InvalidId;
        protected string mTitleId = string.Empty;
        protected string mTag = string.Empty;
        protected string mTextId = string.Empty;

        public Message()
        {

        }

        /// IOwnerId
        string IOwnerId<string>.Id
        {
            get { return mId; }
            set { mId = value; }
        }

        /// IChild
        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as MessageSettings; }
        }

        public MessageSettings Parent
        {
            get { return mParent; }
        }

        public string Id
        {
            get { return mId; }
        }

        public string TitleId
        {
            get { return mTitleId; }
            set { mTitleId = value; }
        }

        public string Title
        {
            get
            {
                // Without a localization the key is returned in braces, so a title key of greeting
                // yields {greeting}.
                var localization = Localization;
                if (localization == null)
                    return "{" + mTitleId + "}";

                var text = localization.Get(mTitleId);
                return TagProccessor.ProccessText(text, EvalTag);
            }
        }

        public string Tag
        {
            get { return mTag; }
            set { mTag = value; }
        }

        public string TextId
        {
            get { return mTextId; }
            set { mTextId = value; }
        }

        public MessageType Type
        {
            get { return GeEventType(); }
        }



        public GameBalance GameBalance
        {
            // Resolved on each call through the parent MessageSettings, and null while no parent
            // is set.
            get { return mParent != null ? mParent.Parent : null; }
        }

        public ILocalization Localization
        {
            get
            {
                var gameBalance = GameBalance;
                return gameBalance != null ? gameBalance.Localization : null;
            }
        }



        public virtual MessageType GeEventType()
        {
            return MessageType.Message;
        }

        /// <summary>
        /// Fields are read in the same order WriteData writes them: id, title key, tag, text key.
        /// Changing one side alone shifts every later field.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            reader.TryRead(out mId);
            reader.TryRead(out mTitleId);
            reader.TryRead(out mTag);
            reader.TryRead(out mTextId);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(Id);
            writer.Write(TitleId);
            writer.Write(mTag);
            writer.Write(mTextId);
        }

        /// <summary>
        /// The base version knows no tags: it reports false with empty text, and subclasses fall
        /// back to it for tags they do not handle.
        /// </summary>
        public virtual bool EvalTag(string theTag, out string theText)
        {
            theText = string.Empty;
            return false;
        }

        public int CompareTo(Message theMessage)
        {
            // A null message sorts before any message; otherwise ids compare ordinally.
            if (theMessage == null)
                return 1;

            return string.Compare(mId, theMessage.Id, StringComparison.Ordinal);
        }

        public string GetText()
        {
            var localization = Localization;
            if (localization == null)
                return "{" + mTextId + "}";

            var text = localization.Get(mTextId);
            return TagProccessor.ProccessText(text, EvalTag);
        }
    }
}
