/*
 * Shows a settings message as text in a label, with an optional actor and journal record kept
 * alongside for subclasses to use. Assigning a different Message or Actor calls InvalidateState,
 * and OnUpdateState rebuilds the label from the message's text. Text and TextId pass straight
 * through to the label and read as empty when no label is wired.
 */
using Engine;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.UI;
using Quavetro.Game.Actors;
using Quavetro.Game.Journals;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using UnityEngine;

namespace Quavetro.Game.UI.Message
{
    public class MessagePanel : StateComponent
    {
        [FieldName("Text Label")]
        [SerializeField]
        protected TextLabel mTextLabel;

        protected Settings.Message mMessage;

        protected Actors.Actor mActor;

        protected Record mRecord;

        public Settings.Message Message
        {
            get
            {
                return mMessage;
            }
            set
            {
                // Compared by reference, so assigning the same object again does not invalidate,
                // while a different object with equal content still does.
                if (!ReferenceEquals(mMessage, value))
                {
                    InvalidateState();
                    mMessage = value;
                }
            }
        }

        public Actors.Actor Actor
        {
            get
            {
                return mActor;
            }
            set
            {
                if (!ReferenceEquals(mActor, value))
                {
                    InvalidateState();
                    mActor = value;
                }
            }
        }

        public Record Record
        {
            get
            {
                return mRecord;
            }
            set
            {
                // Unlike Message and Actor, changing the record does not invalidate state;
                // subclasses only read it when they next refresh.
                mRecord = value;
            }
        }

        public string Text
        {
            get
            {
                return mTextLabel != null ? mTextLabel.Text : string.Empty;
            }
            set
            {
                if (mTextLabel != null)
                {
                    mTextLabel.Text = value;
                }
            }
        }

        public string TextId
        {
            get
            {
                return mTextLabel != null ? mTextLabel.TextId : string.Empty;
            }
            set
            {
                if (mTextLabel != null)
                {
                    mTextLabel.TextId = value;
                }
            }
        }

        protected override void OnUpdateState()
        {
            // With no message, the label keeps whatever text it already shows.
            if (mMessage != null)
            {
                mTextLabel.Text = mMessage.GetText();
                mTextLabel.UpdateState();
            }
        }
    }
}
