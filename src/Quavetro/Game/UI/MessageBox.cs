/*
 * Shows queued text messages one at a time in a TextMeshPro label. Each one fades in, holds for
 * its own duration, then fades out. PushText adds a message to a FIFO queue and to a map keyed by
 * text that rejects duplicates, and starts display when idle. Update advances a 0-to-1 ratio for
 * the current stage, UpdateStage turns that ratio into alpha, and OnStageStop chains the stages.
 * After fade-out, OnStop dequeues and pools the message, then either shows the next one or hides
 * the label.
 */
using System.Collections.Generic;
using Engine;
using Engine.Attributes;
using Engine.Localization;
using TMPro;
using UnityEngine;

namespace Quavetro.Game.UI {
    public class MessageBox : MonoBehaviour {
        public class Message {
            /// <summary>
            /// Set when the message goes back to the pool, so FreeMessage pushes it at most once
            /// until Reset.
            /// </summary>
            public bool Disposed;
            public string Text = string.Empty;
            public Color Color = Color.white;
            public float Duration = 2f;

            public void Reset() {
                Text = string.Empty;
                Color = Color.white;
                Duration = 1f;
                Disposed = false;
            }
        }

        public enum Stage {
            Stable,
            FadeIn,
            Show,
            FadeOut
        }

        [SerializeField]
        [FieldName("Fade Duration")]
        private float mFadeDuration = 0.5f;

        [SerializeField]
        [FieldName("TextMesh")]
        private TextMeshProUGUI mTextMesh;

        /// <summary>
        /// Ratio units per second, equal to 1 / stage duration. A 0.5 s fade gives 2, so the ratio
        /// reaches 1 after 0.5 s of scaled time.
        /// </summary>
        private float mStageRatioSpeed;

        private float mStageRatio;

        private Stage mStage;

        private bool mStageRun;

        /// <summary>
        /// Pending messages; the one at the front is the one on screen.
        /// </summary>
        private readonly Queue<Message> mMessages = new Queue<Message>();

        /// <summary>
        /// Text of each queued message, used to drop duplicates; an entry is removed when its
        /// message finishes.
        /// </summary>
        private readonly Dictionary<string, Message> mMap = new Dictionary<string, Message>();

        private readonly Stack<Message> mPool = new Stack<Message>();

        private readonly ILocalization mLocalization;

        private readonly TagHandler mTagHandler;

        public string Text {
            get {
                return mTextMesh != null ? mTextMesh.text : string.Empty;
            }
            set {
                if (mTextMesh != null) {
                    mTextMesh.SetText(value);
                }
            }
        }

        public bool IsBusy {
            get {
                return mStage != Stage.Stable;
            }
        }

        public MessageBox() {
            mLocalization = DContainer.Resolve<ILocalization>();
            mTagHandler = DContainer.Resolve<TagHandler>();
        }

        private void Update() {
            if (mStageRun) {
                mStageRatio += Time.deltaTime * mStageRatioSpeed;
                if (mStageRatio < 1f) {
                    UpdateStage();
                    return;
                }
                // At the end the ratio is clamped to 1 and applied once more, so a fade ends at
                // exactly full or zero alpha. mStageRun must be cleared before OnStageStop,
                // because StartStage ignores calls while a stage runs.
                mStageRatio = 1f;
                UpdateStage();
                mStageRun = false;
                OnStageStop();
            }
        }

        private void StartStage(Stage theStage, float theDuration) {
            if (!mStageRun) {
                mStageRun = true;
                mStage = theStage;
                mStageRatio = 0f;
                mStageRatioSpeed = 1f / theDuration;
                UpdateStage();
            }
        }

        private void OnStageStop() {
            switch (mStage) {
                case (Stage.FadeIn):
                    // The hold time comes from the front message, which is the one being shown.
                    Message message = mMessages.Peek();
                    StartStage(Stage.Show, message.Duration);
                    break;
                case (Stage.Show):
                    StartStage(Stage.FadeOut, mFadeDuration);
                    break;
                case (Stage.FadeOut):
                    mStage = Stage.Stable;
                    OnStop();
                    break;
            }
        }

        private void OnStop() {
            Message message = mMessages.Dequeue();
            mMap.Remove(message.Text);
            FreeMessage(message);
            if (mMessages.Count > 0) {
                ShowMessage();
            } else if (mTextMesh != null) {
                mTextMesh.gameObject.SetActive(value: false);
            }
        }

        private Message AllocateMessage() {
            if (mPool.Count > 0) {
                Message message = mPool.Pop();
                // A pooled message gets its duration reset to 1, but PushText overwrites every
                // field anyway.
                message.Reset();
                return message;
            }
            return new Message();
        }

        private void FreeMessage(Message theMessage) {
            if (!theMessage.Disposed) {
                theMessage.Disposed = true;
                mPool.Push(theMessage);
            }
        }

        public bool ShowMessage() {
            if (IsBusy) {
                return false;
            }
            // Peek needs a non-empty queue; PushText enqueues first and OnStop checks Count before
            // calling.
            Message message = mMessages.Peek();
            if (mTextMesh != null) {
                mTextMesh.gameObject.SetActive(value: true);
                mTextMesh.text = message.Text;
                // The message color gives the hue. Its alpha is replaced by UpdateStage, which
                // StartStage runs at once with ratio 0.
                mTextMesh.color = message.Color;
            }
            StartStage(Stage.FadeIn, mFadeDuration);
            return true;
        }

        public void UpdateStage() {
            if (mTextMesh != null) {
                Color color = mTextMesh.color;
                // Stable matches no case, so the color is left unchanged.
                switch (mStage) {
                    case (Stage.FadeIn):
                        color.a = mStageRatio;
                        break;
                    case (Stage.Show):
                        color.a = 1f;
                        break;
                    case (Stage.FadeOut):
                        color.a = 1f - mStageRatio;
                        break;
                }
                mTextMesh.color = color;
            }
        }

        public void PushText(string theText, float theDuration, Color theColor) {
            // The map is checked with the raw text here and again after tag processing, so text
            // that is already queued after processing is also rejected.
            if (!mMap.ContainsKey(theText)) {
                if (mLocalization != null) {
                    // Tags are expanded only when a localization service was resolved.
                    theText = Engine.Common.TagProccessor.ProccessText(theText, mTagHandler);
                }
                Message message = AllocateMessage();
                message.Text = theText;
                message.Duration = theDuration;
                message.Color = theColor;
                if (mMap.ContainsKey(message.Text)) {
                    return;
                }
                mMessages.Enqueue(message);
                mMap.Add(message.Text, message);
                // If a message is already on screen, this one waits in the queue until OnStop
                // shows it after the current fade-out.
                if (!IsBusy) {
                    ShowMessage();
                }
            }
        }

        public void PushTextId(string theTextId, float theDuration, Color theColor) {
            string text = string.Empty;
            if (mLocalization != null) {
                text = mLocalization.Get(theTextId);
            } else {
                // With no localization service, the id itself is shown as the text.
                text = theTextId;
            }
            PushText(text, theDuration, theColor);
        }
    }
}
