/*
 * A single log entry that slides its back image in, stays for a fixed span of unscaled time, then
 * slides out and deactivates itself. OnExpose builds two paused, reusable DOTween sequences, and
 * Show and Hide pause one and restart the other. The tween callbacks move the mShown and mHidden
 * flags, not Show or Hide, so both flags are false while either tween runs. Update counts visible
 * time and asks for Hide once it passes mShowDuration. When hiding completes, HiddenEvent lets an
 * owner recycle the view; OnDispose kills the tweens and drops subscribers, so a reused view must
 * be exposed and subscribed again.
 */
using DG.Tweening;
using Engine.Attributes;
using Engine.Components;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using static Engine.Common.TagProccessor;

namespace Quavetro.Game.UI.Game {
    [RequireComponent(typeof(Button))]
    public class GameLogMessageView : StateComponent {
        public delegate void EventHandler(GameLogMessageView theEventView);

        [SerializeField]
        [FieldName("Back Image")]
        protected Image mBackImage;

        [SerializeField]
        [FieldName("Text Label")]
        protected TextLabel mTextLabel;

        [SerializeField]
        [FieldName("Tween Duration")]
        protected float mTweenDuration = 0.4f;

        /// <summary>
        /// True only after the hide tween completes, or when the object was inactive at expose;
        /// cleared as soon as the show tween starts playing.
        /// </summary>
        protected bool mHidden = true;
        /// <summary>
        /// True only after the show tween completes; cleared when the hide tween starts playing.
        /// </summary>
        protected bool mShown;

        [SerializeField]
        [FieldName("Show Duration")]
        private float mShowDuration = 30f;

        /// <summary>
        /// Unscaled seconds since OnExpose. It is reset only there, so it also counts the time the
        /// show tween takes.
        /// </summary>
        private float mShowTime;

        protected Button mButton;

        protected Sequence mShowTween;

        protected Sequence mHideTween;

        protected TagHandler mTagHandler;
        protected EventHandler mHiddenEvent;

        public bool Shown => mShown;

        public bool Hidden => mHidden;

        public string MessageText {
            get {
                return mTextLabel != null ? mTextLabel.Text : string.Empty;
            }
            set {
                if (mTextLabel != null) {
                    mTextLabel.Text = value;
                    mTextLabel.UpdateState();
                }
            }
        }

        public string MessageTextId {
            get {
                return mTextLabel != null ? mTextLabel.TextId : string.Empty;
            }
            set {
                if (mTextLabel != null) {
                    mTextLabel.Text = string.Empty;
                    mTextLabel.TextId = value;
                    mTextLabel.UpdateState();
                }
            }
        }

        public TagHandler TagHandler {
            get {
                return mTagHandler;
            }
            set {
                mTagHandler = value;
            }
        }

        /// <summary>
        /// Removing before adding keeps one method from being registered twice, so it fires once
        /// per hide however often it subscribes.
        /// </summary>
        public event EventHandler HiddenEvent {
            add {
                mHiddenEvent -= value;
                mHiddenEvent += value;
            }
            remove {
                mHiddenEvent -= value;
            }
        }

        protected override void OnExpose() {
            base.OnExpose();
            // An object that is active at expose counts as fully shown, and an inactive one as
            // fully hidden.
            mShown = gameObject.activeSelf;
            mHidden = !gameObject.activeSelf;
            mButton = GetComponent<Button>();
            if (mBackImage != null) {
                // SetUpdate(true) runs the slide on unscaled time, so it moves while the game is
                // paused. SetAutoKill(false) and Pause keep the sequence alive for a Restart on
                // every Show.
                mShowTween = DOTween.Sequence().Append(mBackImage.rectTransform.DOAnchorPosX(0f, mTweenDuration, false)).SetEase(Ease.OutQuad)
                    .SetUpdate(true)
                    .OnPlay(OnShowTweenPlay)
                    .OnComplete(OnShowTweenComplete).SetAutoKill(false).Pause();
                // The target x is the image width read at expose time, so later size changes do
                // not move the end point.
                mHideTween = DOTween.Sequence().Append(mBackImage.rectTransform.DOAnchorPosX(mBackImage.rectTransform.sizeDelta.x, mTweenDuration, false)).SetEase(Ease.InQuad)
                    .SetUpdate(true)
                    .OnPlay(OnHideTweenPlay)
                    .OnComplete(OnHideTweenComplete).SetAutoKill(false).Pause();
            }
            if (mTextLabel != null) {
                mTextLabel.Expose();
                mTextLabel.AddTagHandler(OnLabelTagHandler);
            }
            mShowTime = 0.0f;
        }

        protected override void OnDispose() {
            mButton = null;
            if (mShowTween != null) {
                mShowTween.Kill();
                mShowTween = null;
            }
            if (mHideTween != null) {
                mHideTween.Kill();
                mHideTween = null;
            }
            if (mTextLabel != null) {
                mTextLabel.Dispose();
            }
            mTagHandler = null;
            mHiddenEvent = null;
            base.OnDispose();
        }

        protected override void Update() {
            base.Update();
            mShowTime += Time.unscaledDeltaTime;
            // With the default of 30 s, Hide is called every frame after the 30th second. Hide
            // ignores these calls until the show tween has finished, so a late show is still
            // followed by a hide.
            if (mShowTime > mShowDuration) {
                Hide();
            }
        }

        protected virtual void OnShowTweenPlay() {
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
            mHidden = false;
        }

        protected virtual void OnShowTweenComplete() {
            mShown = true;
        }

        protected virtual void OnHideTweenPlay() {
            mShown = false;
        }

        /// <summary>
        /// Deactivating stops Update, so the timer no longer calls Hide. The event fires after
        /// mHidden is set, so listeners see a fully hidden view.
        /// </summary>
        protected virtual void OnHideTweenComplete() {
            if (gameObject.activeSelf) {
                gameObject.SetActive(false);
            }
            mHidden = true;
            if (mHiddenEvent != null) {
                mHiddenEvent(this);
            }
        }

        public void Show() {
            // Does nothing unless the view is fully hidden, so calls during either tween or while
            // the view is visible have no effect.
            if (mShown || !mHidden) {
                return;
            }
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
            if (mHideTween != null) {
                mHideTween.Pause();
            }
            if (mShowTween != null && !mShowTween.IsPlaying()) {
                if (mBackImage != null) {
                    // The image is first put at x equal to its width, so every slide starts from
                    // the same place.
                    Vector3 localPosition = mBackImage.rectTransform.localPosition;
                    localPosition.x = mBackImage.rectTransform.sizeDelta.x;
                    mBackImage.rectTransform.localPosition = localPosition;
                }
                mShowTween.Restart();
            }
            InvalidateState();
        }

        public void Hide() {
            // Does nothing unless the view is fully shown; a hide asked for during the show tween
            // waits until that tween finishes.
            if (mHidden || !mShown) {
                return;
            }
            if (mShowTween != null) {
                mShowTween.Pause();
            }
            if (mHideTween != null && !mHideTween.IsPlaying()) {
                mHideTween.Restart();
            }
            InvalidateState();
        }

        /// <summary>
        /// Passes the lookup to the external handler. If there is no handler or it declines, the
        /// tag itself is returned unchanged with false.
        /// </summary>
        protected bool OnLabelTagHandler(string theTag, out string theText) {
            if (mTagHandler != null && mTagHandler(theTag, out var theText2)) {
                theText = theText2;
                return true;
            }
            theText = theTag;
            return false;
        }
    }
}
