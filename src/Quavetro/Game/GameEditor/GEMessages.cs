/*
 * Editor page for the message list in the game balance, built on the shared sorted-list editor.
 * Before the Add button, it draws a message-type picker so that new items are created with the
 * chosen type. Each item shows its common text fields, then extra fields for task and ultimatum
 * messages. The edits write straight into the Message objects held by Kernel.GameBalance.Messages.
 */
using System;
using UnityEngine;
using Engine.Common;
using Engine.Graphics;
using Quavetro.Game.Base;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine.Localization;

namespace Quavetro.Game.GameEditor
{
    public class GEMessages : GESortedList<string, Message>
    {
        /// <summary>
        /// This is the type chosen in the picker. It stays the same between frames and is read by
        /// AllocateItem when Add is pressed.
        /// </summary>
        protected MessageType mMessageType = MessageType.Undefined;

        /// <summary>
        /// The page edits the balance's own message collection in place rather than a copy.
        /// </summary>
        public GEMessages(string name) : base(name)
        {
            mList = Kernel.GameBalance.Messages;
            mTitle = "Messages";
        }
        
        /// <summary>
        /// This is null if the bound list is not a MessageSettings, and AllocateItem would then
        /// throw.
        /// </summary>
        public MessageSettings MessageSettings { get { return mList as MessageSettings; } }

        /// <summary>
        /// The picker is drawn just before the base Add button, so one press uses the type shown in
        /// that same frame.
        /// </summary>
        protected override void DrawAddItemButton()
        {
            mMessageType = FieldEnum("Type", mMessageType, false);

            base.DrawAddItemButton();
        }

        /// <summary>
        /// When the settings cannot build a message for the chosen type, the base allocator's plain
        /// new Message is used instead.
        /// </summary>
        public override Message AllocateItem()
        {
            Message theNewMessage = MessageSettings.AllocateMessage(mMessageType);
            if(theNewMessage == null)
                return base.AllocateItem();

            return theNewMessage;
        }

        /// <summary>
        /// Example: an item with Id "m1" and Type Task is listed as m1 'Task'.
        /// </summary>
        protected override string GetItemName(Message theItem)
        {
            return string.Format("{0} '{1}'", theItem.Id, theItem.Type);   
        }

        public override void DrawItem(Message theMessage, int theIndex)
        {
            ((IOwnerId<string>)theMessage).Id = Field("Id", theMessage.Id);
            theMessage.TitleId = Field("Title Id", theMessage.TitleId);
            theMessage.Tag = Field("Tag", theMessage.Tag);
            theMessage.TextId = Field("Text Id", theMessage.TextId);

            // Messages of other types only get the four common fields above.
            switch(theMessage.GeEventType())
            {
                case MessageType.Task: Draw(theMessage as TaskMessage); break;
                case MessageType.Ultimatum: Draw(theMessage as UltimatumMessage); break;
            }
        }

        /// <summary>
        /// Each item id gets an image preview drawn with the id as it was before this frame's edit,
        /// then its id and count fields.
        /// </summary>
        public void Draw(TaskMessage theTaskMessage)
        {
            ItemImageField(theTaskMessage.Request.ItemId);
            theTaskMessage.Request.ItemId = Field("Request Item Id", theTaskMessage.Request.ItemId);
            theTaskMessage.Request.ItemCount = Field("Request Item Count", theTaskMessage.Request.ItemCount);

            ItemImageField(theTaskMessage.Prize.ItemId);
            theTaskMessage.Prize.ItemId = Field("Prize Item Id", theTaskMessage.Prize.ItemId);
            theTaskMessage.Prize.ItemCount = Field("Prize Item Count", theTaskMessage.Prize.ItemCount);

            theTaskMessage.PrizeMoney = Field("Prize Money", theTaskMessage.PrizeMoney);

            theTaskMessage.Duration = Field("Duration", theTaskMessage.Duration);
        }

        public void Draw(UltimatumMessage theUltimatumMessage)
        {
            theUltimatumMessage.UltimatumType = FieldEnum("Ultimatum Type", theUltimatumMessage.UltimatumType, true);

            ItemImageField(theUltimatumMessage.Request.ItemId);
            theUltimatumMessage.Request.ItemId = Field("Request Item Id", theUltimatumMessage.Request.ItemId);
            theUltimatumMessage.Request.ItemCount = Field("Request Item Count", theUltimatumMessage.Request.ItemCount);

            theUltimatumMessage.Value = Field("Value", theUltimatumMessage.Value);

            theUltimatumMessage.Duration = Field("Duration", theUltimatumMessage.Duration);

            // Data is only editable for SkeletonAttack ultimatums. For those it holds a troop id.
            switch(theUltimatumMessage.UltimatumType)
            {
                case UltimatumType.SkeletonAttack: theUltimatumMessage.Data = Field("Troop Id", theUltimatumMessage.Data); break;
            }
        }
    }
}
