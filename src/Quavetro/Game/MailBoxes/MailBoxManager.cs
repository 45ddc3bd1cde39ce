/*
 * Keeps mail boxes keyed by ushort id and, on a periodic timer, shows the player's first letter in
 * a message form. A tick does nothing while a message form is already open, and the timer is not
 * advanced while the actors are paused. The letter shown is attached to its form. When that form
 * closes, the letter is destroyed through its own mail box, so the next tick shows the following
 * letter.
 */
using System.Collections;
using Engine.Common;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;

namespace Quavetro.Game.MailBoxes
{
    public class MailBoxManager : Dictionary<ushort, MailBox>
    {
        private readonly GameBalance mGameBalance;
        /// <summary>
        /// Periodic timer that drives OnQuant; it is set up in Expose and advances only when Update
        /// is called.
        /// </summary>
        private readonly TimeQuant mQuant = new TimeQuant();
        public const string FileName = "MailBoxes.txt";
        public const uint FileVersion = 0;

        public MailBoxManager(GameBalance theGameBalance)
        {
            mGameBalance = theGameBalance;

            // Expose runs from the constructor, so the timer is configured, subscribed and started
            // as soon as the manager exists.
            Expose();
        }

        public GameBalance GameBalance
        {
            get { return mGameBalance; }
        }

        public override string GetFileName()
        {
            return FileName;   
        }
        
        public override uint GetFileVersion()
        {
            return FileVersion;
        }

        public override ushort GetUniqueItemId()
        {
            // Tries up to 65535 candidates starting at Count, wrapping past 65534 back to 0, so
            // InvalidId (65535) is never returned as a fresh id. Example: with Count 65534 and id
            // 65534 taken, i = 1 gives 65535, which wraps to 0.
            for (int i = 0; i < ushort.MaxValue; i++)
            {
                int id = Count + i;
                while (id >= ushort.MaxValue)
                {
                    id -= (ushort.MaxValue);
                }

                if (!Contains((ushort) id))
                {
                    return (ushort) id;
                }
            }

            // Reached only when every candidate from 0 to 65534 is taken.
            return GetInvalidItemId();
        }

        public override ushort GetInvalidItemId()
        {
            return MailBox.InvalidId;
        }

        public override void Expose()
        {
            base.Expose();
            mQuant.Expose();
            mQuant.Period = 5.0f;
            mQuant.QuantEvent += OnQuant;
            mQuant.Start();
        }

        public override void Dispose()
        {
            // The handler is detached before the timer is disposed.
            mQuant.QuantEvent -= OnQuant;
            mQuant.Dispose();
            base.Dispose();
        }

        public override IEnumerator AsyncGenerator()
        {
            yield return base.AsyncGenerator();
        }

        public MailBox CreateMailBox()
        {
            MailBox mailBox = new MailBox();
            // The box is returned empty with ActorId still InvalidId; the caller assigns the
            // actor.
            Add(mailBox);
            return mailBox;
        }

        public void Update(float theDelta)
        {
            // While the actors are paused the timer does not advance, so no letter is shown.
            if (!mGameSession.Actors.Pause)
            {
                mQuant.Update(theDelta);
            }
        }

        private void OnQuant(float theDelta)
        {
            // Letters are shown one at a time: while any message form is open, this tick is
            // skipped.
            if (MessageForm.IsActive())
            {
                return;
            }

            Player player = mGameSession.Actors.Player;
            if (player == null || player.MailBox == null || player.MailBox.Count == 0)
            {
                return;
            }

            // Always the first letter, so letters are shown in list order and the next one appears
            // only after this one is destroyed on close.
            Letter letter = player.MailBox[0];
            if (letter != null)
            {
                MessageForm messageForm = MessageForm.Show(
                    player, 
                    letter.Message, 
                    MessageForm.OnDialogActivate, 
                    OnDeactivateMessageForm
                );

                if (messageForm != null)
                {
                    // Storing the letter on the form lets OnDeactivateMessageForm find it again;
                    // the letter's Mark decides whether the story continues when the form closes.
                    messageForm.Data = letter;
                    messageForm.ContinueStoryOnDeactivate = letter.Mark;
                }
            }
        }

        private void OnDeactivateMessageForm(Engine.UI.Forms.Form theForm)
        {
            // The standard dialog deactivation runs before the letter is handled, even for forms
            // that are not message forms.
            MessageForm.OnDialogDeactivate(theForm);
            MessageForm messageForm = theForm as MessageForm;
            if (messageForm == null)
            {
                return;
            }

            var letter = messageForm.Data as Letter;
            
            // A letter with no parent box is left alone.
            if (letter == null || letter.Parent == null)
            {
                return;
            }

            // Removing the letter raises the box's destroy event and lets the next tick show the
            // following letter.
            letter.Parent.DestroyLetter(letter);
        }
    }
}
