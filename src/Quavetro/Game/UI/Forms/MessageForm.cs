/*
 * Shows one story message for an actor, with a title, a body panel picked by message type and
 * Close and Complete buttons, then acts on the player's choice once the form closes. Show
 * activates the form through the FormManager, sets Actor and Message, and forces an update.
 * Setting Actor or Message marks the state invalid so OnUpdateState rebuilds the buttons and
 * panels. The press handlers store a ResultType and close the form. OnDialogDeactivate then reads
 * Result and ContinueStoryOnDeactivate to finish the request, update the actor and team journals,
 * award prizes and achievements, and move the story on.
 */
using System;
using System.Linq;
using UnityEngine;
using Engine;
using Engine.Attributes;
using Engine.Common;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Actors;
using Quavetro.Game.Journals;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Message;
using Quavetro.Game.Stories;
using TagHandler = Engine.Common.TagProccessor.TagHandler;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Forms
{
    using Message = Quavetro.Game.Settings.Message;

    /// <summary>
    /// Form keyed by PrefabName; the static helpers find it through the FormManager rather than
    /// holding a reference to it.
    /// </summary>
    public class MessageForm : StateForm
    {
        /// <summary>
        /// Outcome read by OnDialogDeactivate once the form has closed; only Complete leads to
        /// finishing the request.
        /// </summary>
        public enum ResultType
        {
            Close,
            Complete,
        }

        [SerializeField]
        [FieldName("Title Label")]
        private TextLabel mTitleLabel = null;

        [SerializeField]
        [FieldName("Close Button")]
        private UnityEngine.UI.Button mCloseButton = null;

        [SerializeField]
        [FieldName("Complete Button")]
        private UnityEngine.UI.Button mCompleteButton = null;

        [SerializeField]
        [FieldName("Message Panel")]
        private MessagePanel mMessagePanel = null;

        [SerializeField]
        [FieldName("Task Panel")]
        private TaskPanel mTaskPanel = null;

        [SerializeField]
        [FieldName("Ultimatum Panel")]
        private UltimatumPanel mUltimatumPanel = null;

        private Message mMessage = null;
        private Actor mActor = null;
        private object mData = null;
        /// <summary>
        /// Journal record cached for the current message; cleared when Message changes and looked
        /// up again on the next update.
        /// </summary>
        private Record mRecord = null;
        /// <summary>
        /// Cleared on every expose and activate, so a value set before the form is activated does
        /// not survive; set it on the form that Show returns.
        /// </summary>
        private bool mContinueStoryOnDeactivate = false;
        private ResultType mResult = ResultType.Close;

        /// <summary>
        /// May stay null if no session is registered; OnDialogActivate checks for this before using
        /// it.
        /// </summary>
        private readonly IGameSession mGameSession = null;
        private bool mResourcesRequested = false;
        
        public const string PrefabName = "Message";

        #region Properties
        public string Text
        {
            get { return (mTitleLabel != null) ? mTitleLabel.Text : string.Empty; }
            set
            {
                if (mTitleLabel != null)
                {
                    mTitleLabel.Text = value;
                }
            }
        }

        public string TextId
        {
            get { return (mTitleLabel != null) ? mTitleLabel.TextId : string.Empty; }
            set
            {
                if (mTitleLabel != null)
                {
                    mTitleLabel.TextId = value;
                }
            }
        }

        public ResultType Result
        {
            get { return mResult; }
        }

        public Message Message
        {
            get { return mMessage; }
            set
            {
                // Reference comparison, so assigning the same message again keeps the cached
                // record and skips the rebuild.
                if (!object.ReferenceEquals(mMessage, value))
                {
                    mMessage = value;
                    mRecord = null;
                    mInvalidState = true;
                }
            }
        }

        public Actor Actor
        {
            get { return mActor; }
            set
            {
                if (!object.ReferenceEquals(mActor, value))
                {
                    mActor = value;
                    mInvalidState = true;
                }
            }
        }

        public object Data
        {
            get { return mData; }
            set { mData = value; }
        }

        public bool ContinueStoryOnDeactivate
        {
            get { return mContinueStoryOnDeactivate; }
            set { mContinueStoryOnDeactivate = value; }
        }
        #endregion Properties
        // ------------------------------------------------------
        #region Operations
        public MessageForm()
        {
            // TryResolve is used so that building the form does not fail when no session exists.
            DContainer.TryResolve<IGameSession>(out mGameSession);
        }

        protected override void OnExpose()
        {
            base.OnExpose();

            // Reset so a reused form instance starts as a plain close with no story continuation.
            mContinueStoryOnDeactivate = false;
            mResult = ResultType.Close;
            mResourcesRequested = false;

            if (mMessagePanel != null)
            {
                mMessagePanel.Expose();
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            mContinueStoryOnDeactivate = false;
            mResult = ResultType.Close;
            mResourcesRequested = false;
        }

        /// <summary>
        /// Drops the references so a closed form does not keep the message, actor or record alive.
        /// </summary>
        protected override void OnDispose()
        {
            mMessage = null;
            mActor = null;
            mData = null;
            mRecord = null;

            base.OnDispose();
        }

        protected override void OnUpdateState()
        {
            if (mCompleteButton != null)
            {
                // Complete is offered only when the actor confirms that the request can be
                // completed now; with no message or actor it stays hidden.
                mCompleteButton.gameObject.SetActive((mMessage != null) && (mActor != null) && mActor.CheckToCompleteRequest(mMessage));
            }

            if (mCloseButton != null)
            {
                mCloseButton.gameObject.SetActive(true);
            }

            // All three body panels are hidden first so that only the one chosen below stays
            // visible.
            if (mMessagePanel != null)
            {
                mMessagePanel.gameObject.SetActive(false);
            }

            if (mTaskPanel != null)
            {
                mTaskPanel.gameObject.SetActive(false);
            }

            if (mUltimatumPanel != null)
            {
                mUltimatumPanel.gameObject.SetActive(false);
            }

            // The actor's own journal is searched first, and the team journal only if that finds
            // nothing.
            if (mRecord == null)
            {
                if (mActor != null && mMessage != null)
                {
                    if (mActor.Journal != null)
                    {
                        mRecord = mActor.Journal.FindRecord(mMessage.Id);
                    }

                    if (mRecord == null && mActor.Team != null && mActor.Team.Journal != null)
                    {
                        mRecord = mActor.Team.Journal.FindRecord(mMessage.Id);
                    }
                }
            }

            if (mMessage != null)
            {
                mTitleLabel.TextId = mMessage.TitleId;
                mTitleLabel.UpdateState();

                MessagePanel lPanel = null;

                // TaskPanel and UltimatumPanel are assigned to a MessagePanel variable, so they
                // derive from it; a message type not listed here leaves every body panel hidden.
                switch (mMessage.Type)
                {
                    case MessageType.Message:
                        lPanel = mMessagePanel;
                        break;
                    case MessageType.Task:
                        lPanel = mTaskPanel;
                        break;
                    case MessageType.Ultimatum:
                        lPanel = mUltimatumPanel;
                        break;
                }

                if (lPanel != null)
                {
                    lPanel.gameObject.SetActive(true);
                    lPanel.Actor = mActor;
                    lPanel.Message = mMessage;
                    // The record may be null when neither journal holds an entry for this message.
                    lPanel.Record = mRecord;
                    lPanel.UpdateState();
                }
            }
            else
            {
                if (mCompleteButton != null)
                {
                    mCompleteButton.gameObject.SetActive(false);
                }
            }
        }

        public void PressClose()
        {
            mResult = ResultType.Close;
            DeactivateSelf();
        }

        public void PressComplete()
        {
            OnComplete();
        }

        private void OnTransactionResponse(bool isAllowed)
        {
            mResourcesRequested = false;

            mGameSession.Multiplayer.OnResourceTransaction -= OnTransactionResponse;

            if (isAllowed)
            {
                OnComplete();

                mGameSession.Multiplayer.ResourceTransactionDone();
            }
            else
            {
                GameForm.LogMessageId(Kernel.Config.GameLog.PlaceBusyByPlayer, null);
            }
        }

        private void OnComplete()
        {
            mResult = ResultType.Complete;
            DeactivateSelf();
        }

        /// <summary>
        /// Returns null when there is no FormManager or the form could not be activated; the
        /// explicit UpdateState fills the form straight after Actor and Message are set.
        /// </summary>
        public static MessageForm Show(Actor theActor, Message theMessage, EventHandler theAfterActivate = null, EventHandler theAfterDeactivate = null)
        {
            FormManager lFormManager = DContainer.Resolve<FormManager>();

            if (lFormManager == null)
            {
                return null;
            }

            MessageForm lForm = lFormManager.Activate<MessageForm>(PrefabName, theAfterActivate, theAfterDeactivate);

            if (lForm != null)
            {
                lForm.Actor = theActor;
                lForm.Message = theMessage;

                lForm.UpdateState();
            }

            return lForm;
        }

        public static bool IsActive()
        {
            FormManager lFormManager = DContainer.Resolve<FormManager>();

            if (lFormManager == null)
            {
                return false;
            }

            // True while a form under this prefab name is held by the manager.
            return lFormManager.Contains(PrefabName);
        }

        public static void OnDialogActivate(Form theForm)
        {
            MessageForm lForm = theForm as MessageForm;

            if (lForm != null && lForm.mGameSession != null)
            {
                // Passes the form's game object to the session so that the player's movement can
                // close the dialog.
                lForm.mGameSession.DeactivateFormOnPlayerMovement(lForm.gameObject);
            }
        }

        /// <summary>
        /// Called after the form closes; returns early when it has no message or actor, so no
        /// journal or story is touched.
        /// </summary>
        public static void OnDialogDeactivate(Form theForm)
        {
            MessageForm lForm = theForm as MessageForm;

            if (lForm == null)
            {
                return;
            }

            Message lMessage = lForm.Message;

            if (lMessage == null)
            {
                return;
            }

            Actor lActor = lForm.Actor;

            if (lActor == null)
            {
                return;
            }

            // Clears a pending resource request and, in multiplayer, reports the transaction as
            // finished.
            if (lForm.mResourcesRequested)
            {
                lForm.mResourcesRequested = false;

                if (lForm.mGameSession.IsMultiplayer)
                {
                    lForm.mGameSession.Multiplayer.ResourceTransactionDone();
                }
            }
            
            if (lForm.Result == ResultType.Complete)
            {
                // Journals and stories change only if the actor really completes the request; a
                // refused completion leaves them as they were.
                if (lActor.TryCompleteRequest(lMessage))
                {
                    if (lActor.Journal != null)
                    {
                        lActor.Journal.CompleteRecordByMessageId(lMessage.Id);
                    }

                    // Both journals are marked, since the record may be held by the actor, the
                    // team or both.
                    if (lActor.Team != null && lActor.Team.Journal != null)
                    {
                        lActor.Team.Journal.CompleteRecordByMessageId(lMessage.Id);
                    }

                    StoryTeller lStoryTeller = null;

                    if (lActor.StoryLine != null)
                    {
                        lStoryTeller = lActor.StoryLine.FindTellerByActiveMessage(lMessage.Id);
                    }

                    // The team story line is searched only when the actor's own story line has no
                    // teller waiting on this message.
                    if (lStoryTeller == null)
                    {
                        if (lActor.Team != null && lActor.Team.StoryLine != null)
                        {
                            lStoryTeller = lActor.Team.StoryLine.FindTellerByActiveMessage(lMessage.Id);

                            if (lStoryTeller != null && Kernel.GameSession.IsMultiplayer && lMessage.Type == MessageType.Task) 
                            {
                                TaskMessage lTaskMessage = lMessage as TaskMessage;

                                // A team prize is sent only for a task whose item id is not empty,
                                // not the literal "NULL" and not a portal fragment.
                                if (lTaskMessage != null && !string.IsNullOrEmpty(lTaskMessage.Prize.ItemId) && lTaskMessage.Prize.ItemId != "NULL" && !Item.IsPortalFragment(lTaskMessage.Prize.ItemId))
                                {
                                    Kernel.Multiplayers.GiveTeamPrize(lTaskMessage.Prize.ItemId, lTaskMessage.Prize.ItemCount, lTaskMessage.PrizeMoney);
                                }
                            }
                        }
                    }

                    if (lStoryTeller != null)
                    {
                        // The stories listed here each add one to both achievements before the
                        // teller continues.
                        switch (lStoryTeller.StoryId)
                        {
                            case "ID_3107":
                            case "ID_3114":
                            case "ID_3115":
                            case "RED_PRIEST_TASKS":
                                lForm.mGameSession.Statistics.AddAchievment(lActor, AchievmentType.ID_6012, 1);
                                lForm.mGameSession.Statistics.AddAchievment(lActor, AchievmentType.ID_6019, 1);
                                break;
                        }

                        lStoryTeller.Continue();

                        // In multiplayer the other players are told to close this dialog and
                        // continue the same teller.
                        if (Kernel.GameSession.IsMultiplayer)
                        {
                            Kernel.Multiplayers.CloseMessageDialog(lMessage.Id);
                            Kernel.Multiplayers.ContinueStoryTeller(lMessage.Id);
                        }
                    }
                }
            }

            // Unlike the teller search above, both the actor's and the team's story lines are
            // continued when both exist.
            if (lForm.mContinueStoryOnDeactivate)
            {
                if (lActor.StoryLine != null)
                {
                    lActor.StoryLine.ContinueStory(lMessage.Id);
                }

                if (lActor.Team != null && lActor.Team.StoryLine != null)
                {
                    lActor.Team.StoryLine.ContinueStory(lMessage.Id);
                } 
            }
        }
        #endregion Operations
    }
}
