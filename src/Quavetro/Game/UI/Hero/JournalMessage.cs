/*
 * Shows the details of one journal record: a title, one of three body panels chosen by the message
 * type, and a button for completing the request. Callers assign Actor and Record, and each setter
 * flags the state invalid only when the reference changes. OnUpdateState then redraws from both.
 * The displayed Message is read through the record, so without a record no body panel is shown.
 * PressComplete hands the record to the actor and flags the view for another redraw.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Journals;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Message;
using Engine.Attributes;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using Message = Quavetro.Game.Settings.Message;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Hero
{
    public class JournalMessage : Engine.Components.StateComponent
    {
        public enum ResultType
        {
            Close,

            Complete
        }

        [SerializeField, FieldName("Title Label")]
        private TextLabel mTitleLabel;

        [FieldName("Complete Button"), SerializeField]
        private Button mCompleteButton;

        [FieldName("Message Panel"), SerializeField]
        private MessagePanel mMessagePanel;

        [SerializeField, FieldName("Task Panel")]
        private TaskPanel mTaskPanel;

        [SerializeField, FieldName("Ultimatum Panel")]
        private UltimatumPanel mUltimatumPanel;
        
        private Actor mActor;
        private Record mRecord;

        /// <summary>
        /// Null-safe pass-through to the title label's text. Reads give an empty string when no
        /// label is assigned, and writes are dropped.
        /// </summary>
        public string Text
        {
            get
            {
                return this.mTitleLabel != null ? this.mTitleLabel.Text : string.Empty;
            }
            set
            {
                if (this.mTitleLabel != null)
                {
                    this.mTitleLabel.Text = value;
                }
            }
        }

        public string TextId
        {
            get
            {
                return this.mTitleLabel != null ? this.mTitleLabel.TextId : string.Empty;
            }
            set
            {
                if (this.mTitleLabel != null)
                {
                    this.mTitleLabel.TextId = value;
                }
            }
        }

        /// <summary>
        /// Derived from the record rather than stored, so it is null whenever Record is null.
        /// </summary>
        public Quavetro.Game.Settings.Message Message
        {
            get
            {
                return this.mRecord != null ? this.mRecord.Message : null;
            }
        }

        public Record Record
        {
            get
            {
                return this.mRecord;
            }
            set
            {
                // The reference comparison means assigning the same instance again does not
                // trigger a redraw, while a different but equal record does.
                if (!object.ReferenceEquals(this.mRecord, value))
                {
                    this.mRecord = value;
                    this.mInvalidState = true;
                }
            }
        }

        public Actor Actor
        {
            get
            {
                return this.mActor;
            }
            set
            {
                if (!object.ReferenceEquals(this.mActor, value))
                {
                    this.mActor = value;
                    this.mInvalidState = true;
                }
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            this.mActor = null;
            this.mRecord = null;
        }

        protected override void OnUpdateState()
        {
            var aMessage = this.Message;

            if (this.mCompleteButton != null)
            {
                // With a record but no actor, this block is skipped and the button keeps its
                // previous visibility. Without a record the message is null, and the else branch
                // below hides the button.
                if (this.mActor != null && this.mRecord != null)
                {
                    this.mCompleteButton.gameObject.SetActive(
                        aMessage != null
                        && this.mActor.CheckToCompleteRequest(aMessage)
                        && this.mRecord.State != RequestState.Complete);
                }
            }

            // All three body panels are hidden first, so that at most one, the panel matching the
            // message type, ends up visible.
            if (this.mMessagePanel != null)
            {
                this.mMessagePanel.gameObject.SetActive(false);
            }
            if (this.mTaskPanel != null)
            {
                this.mTaskPanel.gameObject.SetActive(false);
            }
            if (this.mUltimatumPanel != null)
            {
                this.mUltimatumPanel.gameObject.SetActive(false);
            }

            if (aMessage != null)
            {
                this.mTitleLabel.TextId = aMessage.TitleId;
                this.mTitleLabel.UpdateState();

                MessagePanel panel = null;
                // Task and ultimatum panels are held in a MessagePanel variable, so they share its
                // Actor, Message and Record members. A type outside the three cases leaves panel
                // null, and no body is shown.
                switch (aMessage.Type)
                {
                    case MessageType.Message:
                        panel = this.mMessagePanel;
                        break;

                    case MessageType.Task:
                        panel = this.mTaskPanel;
                        break;

                    case MessageType.Ultimatum:
                        panel = this.mUltimatumPanel;
                        break;

                    default:
                        break;
                }

                if (panel != null)
                {
                    panel.gameObject.SetActive(true);

                    panel.Actor = this.mActor;
                    panel.Message = aMessage;
                    panel.Record = this.mRecord;
                    // Invalidating before UpdateState forces the panel to redraw even when it was
                    // given the same actor, message and record as last time.
                    panel.InvalidateState();
                    panel.UpdateState();
                }
            }
            else
            {
                if (this.mCompleteButton != null)
                {
                    this.mCompleteButton.gameObject.SetActive(false);
                }
            }
        }

        public void PressComplete()
        {
            if (this.mActor != null)
            {
                // Nothing happens without an actor. Afterwards, the flag makes the next state
                // update recheck the button and the body panel.
                this.mActor.CompleteRecord(this.mRecord);
                this.mInvalidState = true;
            }
        }
    }
}
