/*
 * Runs a room mechanism: using the handle plays the Spine "start" animation, which reveals a
 * letter, and "end" hides it again. Spine start and complete callbacks move the room between a
 * running phase, with triggers disabled and a looping chains sound, and an idle phase that
 * re-enables the handle or the letter. The letter opens a message dialog whose SAFE_NUMBER tag is
 * filled from a chest's code, and in multiplayer a handle use is also sent as an event. Start must
 * run before any interaction, because it wires the triggers and animation callbacks.
 */
using System.Collections;
using UnityEngine;
using Engine;
using Engine.Attributes;
using Engine.Audio;
using Engine.Common;
using Engine.UI.Forms;
using Quavetro.Game.Base;
using Quavetro.Game.Chests;
using Quavetro.Game.Players;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Spine;
using Spine.Unity;
using Animation = Spine.Animation;

namespace Quavetro.Game
{
    public class SkeletonRoom : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        [FieldName("Handle Trigger")]
        public Quavetro.Game.Base.InteractiveElement mHandleTrigger;

        [SerializeField]
        [FieldName("Letter Trigger")]
        private Quavetro.Game.Base.InteractiveElement mLetterTrigger;

        [SerializeField]
        [FieldName("Animation")]
        private SkeletonAnimation mAnimation;

        private AudioPlayer mMechanismSoundPlayer;

        private bool mLetterVisible;

        /// <summary>
        /// True from the Spine start of "start" or "end" until that animation completes;
        /// SwitchTrigger refuses to act while it is set.
        /// </summary>
        private bool mMechanismRunning;

        public SkeletonRoom()
        {
        }

        public bool LetterVisible
        {
            get { return mLetterVisible; }
        }

        public bool MechanismRunning
        {
            get { return mMechanismRunning; }
        }

        void Start()
        {
            // The letter stays unusable until the "start" animation completes.
            if (mLetterTrigger != null)
            {
                mLetterTrigger.enabled = false;
            }

            if (mAnimation != null)
            {
                mAnimation.state.Complete += OnAnimationComplete;
                mAnimation.state.Start += OnAnimationStart;
            }

            if (mHandleTrigger != null)
            {
                mHandleTrigger.PostAction = OnHandleAction;
            }
        }

        void OnDestroy()
        {
            // Stops the looping chains sound if the object is destroyed mid-animation.
            if (mMechanismSoundPlayer != null)
            {
                mMechanismSoundPlayer.Stop();
                mMechanismSoundPlayer = null;
            }
        }

        private bool OnHandleAction()
        {
            if (GM.IsMultiplayer())
            {
                // Sends the target state: 1 when the letter is hidden and about to show, 0
                // otherwise, before switching locally.
                Kernel.Multiplayers.SendEvent(MultiplayerEvent.SKELETON_ROOM_TRIGGER, mLetterVisible ? 0 : 1, 0, 0, string.Empty);
            }
            return SwitchTrigger(!mLetterVisible);
        }

        /// <summary>
        /// Fills only the SAFE_NUMBER tag, with the first two characters of the code of chest 8 at
        /// the current location; any other tag, or a missing chest, gives an empty text and false.
        /// </summary>
        public bool EvalTag(string tag, out string text)
        {
            if (tag == "SAFE_NUMBER")
            {
                var chest = Kernel.GameSession.Chests.GetChest(Kernel.SceneLoader.location, 8);
                if (chest != null)
                {
                    text = chest.Code[0].ToString() + chest.Code[1].ToString();
                    return true;
                }

            }

            text = string.Empty;
            return false;
        }

        public bool SwitchTrigger(bool state)
        {
            // Rejects a request for the current state, or one made while the mechanism runs, so
            // only the first of several rapid uses takes effect.
            if (mLetterVisible == state || mMechanismRunning)
            {
                return false;
            }
            mLetterVisible = state;

            if (mLetterVisible)
            {
                mAnimation.state.SetAnimation(0, "start", false);
            }
            else
            {
                mAnimation.state.SetAnimation(0, "end", false);
            }
            return true;
        }

        private bool LetterAction()
        {
            // Without a letter trigger, no dialog opens and false is returned.
            if (mLetterTrigger == null)
            {
                return false;
            }

            Kernel.FormManager.Activate("MessageDialog", (Form form) =>
            {
                var dialog = form as MessageDialog;
                if (dialog != null)
                {
                    var source = Kernel.Localization.Get("LETTER_SCELETON");
                    dialog.Text = TagProccessor.ProccessText(source, this.EvalTag);
                }
            }, this.OnLetterDialogDeacitvate);

            return true;
        }

        private void OnLetterDialogDeacitvate(Engine.UI.Forms.Form theForm)
        {
            // Closing the letter dialog turns the player back.
            Kernel.GameSession.Actors.Player.GetBehaviour<TurnBehaviour>().TurnBack(null);
        }

        private void OnAnimationStart(TrackEntry theTrackEntry)
        {
            string animationName = (theTrackEntry.Animation.name);
            // While "start" runs, the handle is disabled and loses its action so it cannot be used
            // again.
            if (animationName == "start")
            {
                mMechanismRunning = true;
                mHandleTrigger.enabled = false;
                mHandleTrigger.PostAction = null;
                mMechanismSoundPlayer = Kernel.SoundManager.Play("chains", true, 1.0f, mAnimation.transform, true);
                
            }

            if (animationName == "end")
            {
                // While "end" runs, the letter is disabled and loses its action.
                mMechanismRunning = true;
                mLetterTrigger.enabled = false;
                mLetterTrigger.PostAction = null;
                mMechanismSoundPlayer = Kernel.SoundManager.Play("chains", true, 1.0f, mAnimation.transform, true);
            }
        }

        private void OnAnimationComplete(TrackEntry theTrackEntry)
        {
            string animationName = (theTrackEntry.Animation.name);
            // Any completed animation, including the "cycle" loop, re-enables the handle's
            // collider and component.
            mHandleTrigger.GetComponent<Collider2D>().enabled = true;
            mHandleTrigger.enabled = true;

            if (animationName == "start")
            {
                mMechanismRunning = false;
                mLetterTrigger.enabled = true;
                mLetterTrigger.PostAction = this.LetterAction;
                // After "start", the looping "cycle" animation is queued from a coroutine one
                // frame later, not from inside this callback.
                StartCoroutine(WaitCycleAnimation());
                if (mMechanismSoundPlayer != null)
                {
                    mMechanismSoundPlayer.Stop();
                    mMechanismSoundPlayer = null;
                }
            }

            if (animationName == "end")
            {
                mMechanismRunning = false;
                mHandleTrigger.enabled = true;
                // The handle's action is restored only after "end" completes.
                mHandleTrigger.PostAction = this.OnHandleAction;
                if (mMechanismSoundPlayer != null)
                {
                    mMechanismSoundPlayer.Stop();
                    mMechanismSoundPlayer = null;
                }
            }

        }

        private IEnumerator WaitCycleAnimation()
        {
            yield return null;
            // Queues "cycle" looping on track 0 after the current entry, with no delay.
            mAnimation.state.AddAnimation(0, "cycle", true, 0.0f);
        }
    }

}
