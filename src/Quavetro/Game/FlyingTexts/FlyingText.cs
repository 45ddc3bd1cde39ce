/*
 * Animates one text label in three stages: Fly places it at a world position and plays an upward
 * move, the move's end starts a scale pulse, and the pulse's end starts a fade of the text mesh
 * alpha to zero. The complete event fires after the last stage that exists, so without a TMP_Text
 * it fires straight after the pulse. All tweens are built once in OnExpose, paused and with
 * auto-kill off, so they can be restarted on every reuse. OnDispose kills them and drops every
 * listener.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Engine.Common;
using Engine.Components;
using Engine.UI;
using Engine.Attributes;
using TMPro;

namespace Quavetro.Game.FlyingTexts
{
    // Flying text
    [RequireComponent(typeof(TextLabel))]
    public class FlyingText : ResettableComponent
    {
        /// <summary>
        /// The finishing instance is passed in, so one handler can serve many texts.
        /// </summary>
        public delegate void EventHandler(FlyingText theFlyingText);

        /// <summary>
        /// Serves both as the move's time and, multiplied by mMoveVelocity, as its rise: a duration
        /// of 1 and a velocity of 2 rise 2 units in 1 second.
        /// </summary>
        [SerializeField]
        [FieldName("Move Duration")]
        protected float mMoveDuration = 1f;

        [SerializeField]
        [FieldName("Move Velocity")]
        protected float mMoveVelocity = 1f;

        [SerializeField]
        [FieldName("Move Ease")]
        protected Ease mMoveEase = Ease.Linear;

        /// <summary>
        /// Added to the scale the tween starts from and played there and back; the default grows x
        /// and y by 0.1 and leaves z unchanged.
        /// </summary>
        new protected Vector3 mScale = new Vector3(0.1f, 0.1f);

        [FieldName("Scale Duration")]
        [SerializeField]
        protected float mScaleDuration = 0.05f;

        /// <summary>
        /// Used only when a TMP_Text is present, because the fade tween is built only then.
        /// </summary>
        [FieldName("FadeOut Duration")]
        [SerializeField]
        protected float mFadeOutDuration = 0.3f;

        // Components

        // Text label
        protected TextLabel mTextLabel = null;

        // Text mesh component if available
        protected TMP_Text mTextMesh = null;

        // Tween

        // Move tween
        protected Tweener mMoveTween = null;

        // Scale tween
        protected Tweener mScaleTween = null;

        // Fade out tween
        protected Tweener mFadeOutTween = null;

        protected EventHandler mCompleteEvent = null;

        public TextLabel TextLabel
        {
            get { return mTextLabel; }
        }

        /// <summary>
        /// These setters only store values; Fly and the stage callbacks read them when they restart
        /// a tween, so a change takes effect on the next Fly.
        /// </summary>
        public float MoveDuration
        {
            get { return mMoveDuration; }
            set { mMoveDuration = value; }
        }

        public float MoveVelocity
        {
            get { return mMoveVelocity; }
            set { mMoveVelocity = value; }
        }

        public Ease MoveEase
        {
            get { return mMoveEase; }
            set { mMoveEase = value; }
        }

        public Vector3 Scale
        {
            get { return mScale; }
            set { mScale = value; }
        }

        public float ScaleDuration
        {
            get { return mScaleDuration; }
            set { mScaleDuration = value; }
        }

        public float FadeOutDuration
        {
            get { return mFadeOutDuration; }
            set { mFadeOutDuration = value; }
        }

        /// <summary>
        /// The text
        /// </summary>
        public string Text
        {
            // Without a label these getters return empty text, size 0 and white, and the setters
            // do nothing.
            get { return (mTextLabel != null) ? mTextLabel.Text : string.Empty; }
        }

        public float FontSize
        {
            get { return (mTextLabel != null) ? mTextLabel.FontSize : 0.0f; }

            set
            {
                if(mTextLabel != null)
                {
                    mTextLabel.FontSize = value;
                }
            }
        }

		public Color TextColor
        {
            get { return (mTextLabel != null) ? mTextLabel.Color : Color.white; }

            set
            {
                if(mTextLabel != null)
                {
                    mTextLabel.Color = value;
                }
            }
        }

        /// <summary>
        /// Removing before adding means a handler subscribed twice is kept once, so it runs once
        /// per completion.
        /// </summary>
        public event EventHandler CompleteEvent
        {
            add
            {
                mCompleteEvent -= value;
                mCompleteEvent += value;
            }

            remove
            {
                mCompleteEvent -= value;
            }
        }

		/// <summary>
		/// Position and scale are reset before the tweens are built, so every reuse starts from
		/// local zero and unit scale.
		/// </summary>
		protected override void OnExpose()
		{
			base.OnExpose();

            // Retrieve text label
			mTextLabel = GetComponent< TextLabel >();

            // Retrieve text mesh
            mTextMesh = GetComponent< TMP_Text >();

            // Pre-setup move tween
            transform.localPosition = Vector3.zero;
            // Relative, so the text rises by duration times velocity from wherever Fly put it;
            // paused so nothing plays until Fly restarts it.
            mMoveTween = ( transform.DOMoveY( mMoveDuration * mMoveVelocity, mMoveDuration ).SetRelative( true ) ).SetEase( mMoveEase ).SetAutoKill( false ).OnComplete( OnMoveComplete ).Pause< Tweener >();

            // Pre-setup scale tween
            transform.localScale = Vector3.one;
            // Two yoyo loops run forward and back, so with the default 0.05 the whole pulse takes
            // 0.1 seconds.
            mScaleTween = ( transform.DOScale( mScale, mScaleDuration ).SetRelative( true ).SetLoops( 2, LoopType.Yoyo ).SetAutoKill( false ).OnComplete( OnScaleComplete ) ).Pause< Tweener >();

            // Pre-setup fade out tween
            if( mTextMesh != null )
            {
                // Fades only alpha to zero at a steady rate; OnScaleComplete restores the color
                // before each restart.
                mFadeOutTween = ( mTextMesh.DOFade( 0.0f, mFadeOutDuration ).SetEase( Ease.Linear ).SetAutoKill( false ).OnComplete( OnFadeOutComplete ) ).Pause< Tweener >();
            }
		}
		
		/// <summary>
		/// Kill(false) stops a tween without completing it, so no stage callback or complete event
		/// fires during disposal.
		/// </summary>
		protected override void OnDispose()
		{
            // Free text mesh
            mTextMesh = null;

            // Free text label
            mTextLabel = null;

            // Kill move tween
            if(mMoveTween != null)
            {
                mMoveTween.Kill(false);
                mMoveTween = null;
            }

            // Kill scale tween
            if(mScaleTween != null)
            {
                mScaleTween.Kill(false);
                mScaleTween = null;
            }

            // Kill fade out tween
            if(mFadeOutTween != null)
            {
                mFadeOutTween.Kill(false);
                mFadeOutTween = null;
            }

            // Dropping every listener means a reused instance starts with no subscribers.
            mCompleteEvent = null;

			base.OnDispose();
		}

        /// <summary>
        /// Fly text from specified position
        /// </summary>
        /// <param name="theBeginPosition">The begin position</param>
        public void Fly(Vector3 theBeginPosition)
        {
            // Set begin position
			transform.position = theBeginPosition;

            // Play move tween
            if(mMoveTween != null)
            {
                // Rebuilds the end value and ease from the current fields, so settings changed
                // after OnExpose, as FlyingTextSource does after allocating, are applied.
                mMoveTween.ChangeEndValue(mMoveDuration * mMoveVelocity, mMoveDuration, false).SetEase(mMoveEase);
                mMoveTween.Restart(true);
            }
        }

        /// <summary>
        /// Set text
        /// </summary>
        /// <param name="theText">The text</param>
        public void SetText(string theText)
        {
            // Retrieve text label
            var text_label = TextLabel;
            // UpdateState is called after the text changes so the label shows the new text.
            if (text_label != null)
            {
                text_label.Text = theText;
                text_label.UpdateState();
            }
        }

        #region Events

        // On move tween complete
        private void OnMoveComplete()
        {
            // Chains into the scale pulse, or finishes right away when no scale tween exists.
            if(mScaleTween != null)
            {
                mScaleTween.ChangeEndValue(mScale, mScaleDuration, false);
                mScaleTween.Restart(true);
            }
            else
            {
                if(mCompleteEvent != null)
                {
                    mCompleteEvent(this);
                }
            }
        }

        // On scale tween complete
        protected void OnScaleComplete()
        {
            // The previous fade left alpha at zero, so the color is reset to opaque white before
            // the fade restarts.
            if(mFadeOutTween != null)
            {
                // Reset alpha
                mTextMesh.color = Color.white;

                mFadeOutTween.ChangeEndValue( 0.0f, mFadeOutDuration, false );
                mFadeOutTween.Restart( true );
            }
            else
            {
                if(mCompleteEvent != null)
                {
                    mCompleteEvent( this );
                }
            }
        }

        // On fade out complete
        private void OnFadeOutComplete()
        {
            // The fade is the last stage, so its end always reports completion.
            if(mCompleteEvent != null)
            {
                mCompleteEvent( this );
            }
        }

        #endregion
    } // FlyingText
} // namespace Quavetro.Game.FlyingTexts
