using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;
using Engine.Attributes;
using Engine.Components;
using Engine.Common;
using Engine.Localization;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.FlyingTexts
{
    // Flying text source component
    public class FlyingTextSource : ResettableComponent
	{
		// Font size
		[SerializeField]
		[FieldName("Font Size")]
		protected float mFontSize = 10.0f;

        // Source transform
        [SerializeField]
        [FieldName("Source")]
        protected Transform mSource = null;

		// Fly delay
		[FieldName("Fly Delay")]
		[SerializeField]
		protected float mFlyDelay = 0.5f;

		// Do not show the same text
		[SerializeField]
		[FieldName("Unique Text")]
		protected bool mUniqueText = true;

		// Move duration
		[SerializeField]
		[FieldName("Move Duration")]
		protected float mMoveDuration = 1f;

		// Move velocity
		[FieldName("Move Velocity")]
		[SerializeField]
		protected float mMoveVelocity = 1.0f;

		// Move ease
		[FieldName("Move Ease")]
		[SerializeField]
		protected DG.Tweening.Ease mMoveEase = DG.Tweening.Ease.Linear;

		// Scale
		new protected Vector3 mScale = new Vector3(0.1f, 0.1f);

		// Scale duration
		[FieldName("Scale Duration")]
		[SerializeField]
		protected float mScaleDuration = 0.05f;

		// FadeOut duration
		[SerializeField]
		[FieldName("FadeOut Duration")]
		protected float mFadeOutDuration = 0.3f;

		// Fly time
		protected float mFlyTime = -1.0f;

        // Flying text set
        protected readonly List< FlyingText > mFlyingTexts = new List< FlyingText >( );
		// Text set
		protected readonly HashSet< string > mTextSet = new HashSet< string >( );

		// Message queue
		protected readonly Queue<FlyingMessage> mMessageQueue = new Queue<FlyingMessage>();

		// Localization
		protected ILocalization mLocalization = null;

		protected override void OnExpose()
		{
			base.OnExpose();

			DContainer.TryResolve<ILocalization>(out mLocalization);
		}

		protected override void OnDispose()
		{
			mLocalization = null;

			// Cleanup flying text array
			foreach(FlyingText flying_text in mFlyingTexts)
			{
				flying_text.CompleteEvent -= OnFlyingTextComplete;
			}
			mFlyingTexts.Clear();
			mTextSet.Clear();

			// Clear message queue
			mMessageQueue.Clear();

			base.OnDispose();
		}

		protected void Update()
		{
			// Advance time
			mFlyTime += Time.deltaTime;

			// Dequeue message
			if(mFlyTime >= mFlyDelay && mMessageQueue.Count > 0)
			{
				FlyingMessage flying_message =  mMessageQueue.Dequeue();

				FlyTextRaw(flying_message.Text, flying_message.Color);

				// Free up to pool
				FlyingMessage.Pool.Free(flying_message);
			}
		}

        /// <summary>
        /// Fly text by id from localization
        /// </summary>
        /// <param name="theTextId">Id of text</param>
        /// <param name="theColor">The color</param>
        /// <param name="theTagHandler">The tag handler</param>
        /// <returns>Fly state</returns>
		public bool FlyTextId(string theTextId, Color theColor, TagProccessor.TagHandler theTagHandler = null)
		{
			string text = string.Empty;

			if(mLocalization != null)
			{
				text = mLocalization.Get(theTextId);

				if(theTagHandler != null)
				{
					text = TagProccessor.ProccessText(mLocalization.Get(theTextId), theTagHandler);
				}
			}
			
			return FlyText(text, theColor);
		}


        /// <summary>
        /// Fly text
        /// </summary>
        /// <param name="theText">The text</param>
        /// <param name="theColor">The color</param>
		public bool FlyText(string theText, Color theColor)
		{
            if(mSource == null || string.IsNullOrEmpty(theText))
            {
                return false;
            }

            // Do not show same message
			if(mTextSet.Contains(theText) && mUniqueText == true)
			{
				return false;
			}

			// Add to queue
			if(mFlyTime < mFlyDelay || mMessageQueue.Count > 0)
			{
				var message = FlyingMessage.Pool.Allocate();
				message.Text = theText;
				message.Color = theColor;
				mMessageQueue.Enqueue(message);

				mTextSet.Add(theText);
				return true;
			}

			if(FlyTextRaw(theText, theColor) == true)
			{
				mTextSet.Add(theText);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Fly text in any case
		/// </summary>
		/// <param name="theText">The text</param>
		/// <param name="theColor">The color</param>
        private bool FlyTextRaw(string theText, Color theColor)
		{
			if(mSource == null)	{
				return false;
			}

            // Retrieve flying text emitter
            var flying_text_emitter = Kernel.FlyingTextEmitter;
            if(flying_text_emitter == null)
            {
                return false;
            }

            // Allocate
            var result = flying_text_emitter.Allocate();
            if(result == null)
            {
                return false;
            }

			result.FontSize = mFontSize;
			result.TextColor = theColor;
			result.MoveDuration = mMoveDuration;
			result.MoveVelocity = mMoveVelocity;
			result.MoveEase = mMoveEase;
			result.Scale = mScale;
			result.ScaleDuration = mScaleDuration;
			result.FadeOutDuration = mFadeOutDuration;
			result.SetText(theText);

            // Add listener for complete event
            result.CompleteEvent += OnFlyingTextComplete;

            // Fly
            result.Fly( mSource.position );

            // Save
            mFlyingTexts.Add( result );

            // Reset fly time
            mFlyTime = 0.0f;

            return true;
        }

        #region Events

        // Effect complete event - just free up this effect
        private void OnFlyingTextComplete( FlyingText theFlyingText )
        {
            if(theFlyingText == null)
            {
                return;
            }

            theFlyingText.CompleteEvent -= OnFlyingTextComplete;

            // Remove from array
            if(mFlyingTexts.Remove(theFlyingText))
            {
                // Delete text
                mTextSet.Remove(theFlyingText.Text);

                Kernel.FlyingTextEmitter.Free(theFlyingText);
            }
        }

        #endregion
    } // FlyingTextSource
} // namespace Quavetro.Game.FlyingTexts
