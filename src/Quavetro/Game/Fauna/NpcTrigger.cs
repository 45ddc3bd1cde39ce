/*
 * Lets the player talk to an NPC creature. On wake, Talk becomes the trigger's post action. Talk
 * looks up the story teller for the creature's data id in the player's story line, then in the
 * team's. It checks that the teller is running and paused on a key event whose message is not yet
 * recorded in the player's or team's journal. On success it records the message if the event is
 * storable and shows it in a message form. IsMessage runs the same availability checks without
 * messages or records.
 */
using Engine.Common;
using Engine.Storage.Collections;
using Quavetro.Game.Players;
using Quavetro.Game.Stories;
using Quavetro.Game.UI.Forms;

namespace Quavetro.Game.Fauna
{
    public class NpcTrigger : CreatureTrigger
    {
        /// <summary>
        /// Cached teller, reused by the StoryTeller getter while its StoryId matches this trigger's
        /// StoryId.
        /// </summary>
        private StoryTeller mStoryTeller;

        #region Properties

        public NpcBehaviour NpcBehaviour
        {
            get { return mBehaviour as NpcBehaviour; }
        }
        public StoryTeller StoryTeller
        {
            // A cached teller is returned only if its StoryId still matches. Otherwise the
            // player's own story line is searched first, then the team's. The cache is overwritten
            // on each search, so it holds null when neither story line has a teller for this
            // creature.
            get
            {
                if (mStoryTeller != null && mStoryTeller.StoryId == StoryId)
                    return mStoryTeller;

                Player aPlayer = mGameSession.Actors.Player;
                mStoryTeller = (aPlayer != null && aPlayer.StoryLine != null) ? aPlayer.StoryLine.FindTeller(mBehaviour.Creature.DataId) : null;
                if (mStoryTeller != null)
                    return mStoryTeller;

                if ((aPlayer != null) && aPlayer.Team != null)
                {
                    if (aPlayer.Team.StoryLine != null)
                    {
                        mStoryTeller = aPlayer.Team.StoryLine.FindTeller(mBehaviour.Creature.DataId);
                        if (mStoryTeller != null)
                            return mStoryTeller;
                    }
                }

                return mStoryTeller;
            }
        }

        public Creature Creature { get { return mBehaviour != null ? mBehaviour.Creature : null; } }
        /// <summary>
        /// The "NULL" fallback keeps StoryId non-null when there is no behaviour or creature.
        /// </summary>
        public string StoryId { get { return Creature != null ? Creature.DataId : "NULL"; } }

        #endregion

        #region Actions

        protected override void Awake()
        {
            base.Awake();
            // Set after base.Awake so Talk is assigned once base initialisation has run.
            PostAction = Talk;
        }

        /// <summary>
        /// True only if the player and teller exist, the teller is running, has a key event and is
        /// paused, and the key event's message id has no record yet. Game stories check the player
        /// journal; other story types check the team journal. A missing journal gives false.
        /// </summary>
        public bool IsMessage()
        {
            Player aPlayer = mGameSession.Actors.Player;
            if (aPlayer == null)
                return false;

            StoryTeller aStoryTeller = StoryTeller;
            if (aStoryTeller == null)
                return false;

            if (!aStoryTeller.Run || aStoryTeller.KeyEvent == null || !aStoryTeller.Pause)
                return false;

            if (aStoryTeller.Story.StoryType == StoryType.Game)
            {
                if (aPlayer.Journal == null)
                    return false;
                var aRecord = aPlayer.Journal.FindRecord(aStoryTeller.KeyEvent.MessageId);
                if (aRecord != null)
                    return false;
            }
            else
            {
                if (aPlayer.Team == null || aPlayer.Team.Journal == null)
                    return false;
                var aRecord = aPlayer.Team.Journal.FindRecord(aStoryTeller.KeyEvent.MessageId);
                if (aRecord != null)
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Each failed check returns false. Where the NPC behaviour exists, it flies a "tasks
        /// finished" text when the teller is stopped or lacks a key event. It flies a "no available
        /// task" text when the teller is not paused or the message is already recorded.
        /// </summary>
        public bool Talk()
        {
            if (mBehaviour == null || mBehaviour.Creature == null)
                return false;

            Player aPlayer = mGameSession.Actors.Player;

            if (aPlayer == null)
                return false;

            StoryTeller aStoryTeller = StoryTeller;
            if (aStoryTeller == null)
                return false;

            if (!aStoryTeller.Run || aStoryTeller.KeyEvent == null)
            {
                if (NpcBehaviour != null)
                {
                    NpcBehaviour.FlyMsgTextId(Kernel.Config.GameLog.NpcTasksIsFinished.MessageId);
                }
                return false;
            }

            if (!aStoryTeller.Pause)
            {
                if (NpcBehaviour != null)
                {
                    NpcBehaviour.FlyMsgTextId(Kernel.Config.GameLog.NpcHaveNotAvailableTask.MessageId);
                }
                return false;
            }

            if (aStoryTeller.Story.StoryType == StoryType.Game)
            {
                if (aPlayer.Journal == null)
                    return false;
                var aRecord = aPlayer.Journal.FindRecord(aStoryTeller.KeyEvent.MessageId);
                if (aRecord != null)
                {
                    if (NpcBehaviour != null)
                    {
                        NpcBehaviour.FlyMsgTextId(Kernel.Config.GameLog.NpcHaveNotAvailableTask.MessageId);
                    }
                    return false;
                }
                else
                {
                    // Only storable events are journaled, so a non-storable event passes the
                    // record check again on later talks.
                    if (aStoryTeller.KeyEvent.Storable)
                        aPlayer.Journal.CreateRecord(aStoryTeller.KeyEvent.MessageId, aStoryTeller);
                }
            }
            else
            {
                if (aPlayer.Team == null || aPlayer.Team.Journal == null)
                    return false;
                var aRecord = aPlayer.Team.Journal.FindRecord(aStoryTeller.KeyEvent.MessageId);
                if (aRecord != null)
                {
                    if (NpcBehaviour != null)
                    {
                        NpcBehaviour.FlyMsgTextId(Kernel.Config.GameLog.NpcHaveNotAvailableTask.MessageId);
                    }
                    return false;
                }
                else
                {
                    // In multiplayer, the team task is requested from the multiplayer manager and
                    // true is returned. No record is created and no dialog is shown here.
                    if (mGameSession.IsMultiplayer)
                    {
                        // Долгий процесс - обратитесь в в сетевой менеджер
                        mGameSession.Multiplayer.GetTeamTask(mBehaviour.Creature.DataId);
                        return true;
                    }

                    if (aStoryTeller.KeyEvent.Storable)
                        aPlayer.Team.Journal.CreateRecord(aStoryTeller.KeyEvent.MessageId, aStoryTeller);
                }
            }

            var aDialog = MessageForm.Show(aPlayer, aStoryTeller.KeyEvent.Message,
                MessageForm.OnDialogActivate, MessageForm.OnDialogDeactivate);
            // Show can return null, in which case no continuation flag is set.
            if (aDialog != null)
            {
                // Определение, будет ли запущена игровая история, в зависимости как активирован диалог
                aDialog.ContinueStoryOnDeactivate = aStoryTeller.KeyEvent.Message.Type == Settings.MessageType.Magic ||
                    !aStoryTeller.KeyEvent.Storable;
            }

            return true;
        }

        #endregion Actions
    }
}
