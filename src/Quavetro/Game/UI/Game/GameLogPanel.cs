/*
 * Shows a stack of log messages by cloning a template view under this panel and recycling the
 * clones. Both Show methods take a view from the pool or clone a new one, place it right after the
 * template, subscribe to its HiddenEvent and show it. When a view finishes hiding,
 * OnMessageViewIsHidden puts its GameObject back in the pool and disposes the component. A message
 * equal to the last one still on screen is dropped unless repetition is allowed.
 */
using System.Collections.Generic;
using Quavetro.Game.Actors;
using Engine.Attributes;
using Engine.Components;
using Engine.Components.Extenstions;
using UnityEngine;
using static Engine.Common.TagProccessor;

namespace Quavetro.Game.UI.Game {
    public class GameLogPanel : StateComponent {
        [SerializeField]
        [FieldName("Message View")]
        private GameLogMessageView mMessageView;

        private GameLogMessageView mLastAddedMessage;

        private Actor mActor;

        /// <summary>
        /// Inactive GameObjects of hidden views, reused last in, first out.
        /// </summary>
        private readonly List<GameObject> mMessageViewPool = new List<GameObject>();

        public Actor Actor {
            get {
                return mActor;
            }
            set {
                if (mActor != value) {
                    mActor = value;
                    InvalidateState();
                }
            }
        }

        protected override void OnDispose() {
            if (mActor != null) {
                mActor = null;
            }
            base.OnDispose();
        }

        protected GameLogMessageView AllocatMessageView() {
            GameObject gameObject = null;
            // Pops from the end and skips entries that compare equal to null, such as pooled
            // objects destroyed since. The template is cloned only when the pool yields nothing.
            while (gameObject == null && mMessageViewPool.Count > 0) {
                int num = mMessageViewPool.Count - 1;
                gameObject = mMessageViewPool[num];
                mMessageViewPool.RemoveAt(num);
            }
            if (gameObject == null && mMessageView != null) {
                gameObject = Instantiate(mMessageView.gameObject, transform);
            }
            GameLogMessageView gameLogMessageView = gameObject != null ? gameObject.GetComponent<GameLogMessageView>() : null;
            if (gameLogMessageView != null) {
                // Expose runs on every allocation, new or reused, which rebuilds the view's tweens
                // and resets its visible-time counter.
                gameLogMessageView.Expose();
            }
            return gameLogMessageView;
        }

        protected void FreeMessageView(GameLogMessageView theInfoMsgView) {
            if (theInfoMsgView == null) {
                return;
            }
            // The object is already inactive here, because the view deactivates itself before
            // raising HiddenEvent.
            mMessageViewPool.Add(theInfoMsgView.gameObject);
            theInfoMsgView.Dispose();
        }

        public void ShowInfoMessage(string theText, TagHandler theTagHandler = null, bool theCanRepeated = false) {
            // Only the newest message is compared, and it is forgotten once hidden, so the same
            // text can appear again after the previous copy leaves.
            if (!theCanRepeated && mLastAddedMessage != null && mLastAddedMessage.MessageText == theText) {
                return;
            }
            GameLogMessageView gameLogMessageView = AllocatMessageView();
            if (gameLogMessageView != null) {
                // Index template + 1 puts the newest message first among the clones. With the
                // template at 0 the new view goes to 1 and older ones shift down; with no template
                // it is -1 + 1 = 0.
                int num = mMessageView != null ? mMessageView.gameObject.GetSiblingIndex() : -1;
                gameLogMessageView.gameObject.SetSiblingIndex(num + 1);
                gameLogMessageView.TagHandler = theTagHandler;
                // Subscribed on every use, because Dispose in FreeMessageView cleared the view's
                // subscribers.
                gameLogMessageView.HiddenEvent += OnMessageViewIsHidden;
                gameLogMessageView.MessageText = theText;
                gameLogMessageView.Show();
                mLastAddedMessage = gameLogMessageView;
            }
        }

        public void ShowInfoMessageById(string theTextId, TagHandler theTagHandler = null, bool theCanRepeted = false) {
            if (!theCanRepeted && mLastAddedMessage != null && mLastAddedMessage.MessageTextId == theTextId) {
                return;
            }
            GameLogMessageView gameLogMessageView = AllocatMessageView();
            if (gameLogMessageView != null) {
                int num = mMessageView != null ? mMessageView.gameObject.GetSiblingIndex() : -1;
                gameLogMessageView.gameObject.SetSiblingIndex(num + 1);
                gameLogMessageView.TagHandler = theTagHandler;
                gameLogMessageView.HiddenEvent += OnMessageViewIsHidden;
                gameLogMessageView.MessageTextId = theTextId;
                gameLogMessageView.Show();
                mLastAddedMessage = gameLogMessageView;
            }
        }

        private void OnMessageViewIsHidden(GameLogMessageView theMessageView) {
            if (mLastAddedMessage == theMessageView) {
                mLastAddedMessage = null;
            }
            if (theMessageView != null) {
                FreeMessageView(theMessageView);
            }
        }
    }
}
