/*
 * Holds messages keyed by string id, where each message can be one of three concrete classes. Load
 * reads the collection header, then for each entry reads a small block holding the message type.
 * It builds the matching Message subclass and lets that subclass load itself from the same stream.
 * Save writes the same layout in the same order. Localization is reached through the parent
 * GameBalance set by IChild.
 */
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;
using System.IO;

namespace Quavetro.Game.Settings
{
    public class MessageSettings: SortedListSettings<string, Message>, IChild
    {
        private GameBalance mParent;

        public MessageSettings()
        {
            FileName = "MessageSettings.txt";
        }

        /// IChild
        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as GameBalance; }
        }

        public GameBalance Parent
        {
            get { return mParent; }
        }

        public ILocalization Localization
        {
            get { return mParent != null ? mParent.Localization : null; }
        }

        public override void Load(StreamReader theReader)
        {
            // Clearing first means a load replaces the current messages instead of adding to them.
            Clear();
            // The header is read before the per-message blocks, in the same order Save writes
            // them.
            ReadData(theReader, ' ');

            var reader = new BlockReader(theReader, ' ');
            for (var i = 0; i < mItemCount; ++i)
            {
                // Each message is preceded by its own block that holds only the type, so the right
                // subclass can be built before its data is read.
                reader.ReadBlock();
                MessageType type;
                reader.TryReadEnum(out type);

                var block = AllocateMessage(type);
                block.Load(theReader);
                Add(block);
            }

            reader.Dispose();
            // Items are added in file order, so sorting after all the adds restores key order.
            Sort();
        }

        public override void Save(StreamWriter theWriter)
        {
            WriteData(theWriter, ' ');

            var writer = new BlockWriter(theWriter, ' ');
            foreach (var message in mItems)
            {
                // Writes the type block that Load reads back to choose the subclass.
                writer.Write(message.GeEventType());
                writer.WriteBlock();

                message.Save(theWriter);
            }

            writer.Dispose();
        }

        public override string GetUniqueItemId()
        {
            // New ids are ID_ followed by a four-digit zero-padded number; for example, 7 gives
            // ID_0007.
            return GetUniqueItemId<Message>(this, "ID_{0:0000}");
        }

        public override string GetInvalidItemId()
        {
            return Message.InvalidId;
        }

        public Message AllocateMessage(MessageType theType)
        {
            // Maps each MessageType to its class; any other value returns null.
            switch (theType)
            {
                case MessageType.Message:
                    return new Message();

                case MessageType.Task:
                    return new TaskMessage();

                case MessageType.Ultimatum:
                    return new UltimatumMessage();
            }

            return null;
        }
    }
}
