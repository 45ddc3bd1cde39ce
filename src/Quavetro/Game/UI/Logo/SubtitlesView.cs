/*
 * Fades a text label's subtitle in and out by setting the alpha of its text mesh color. From Off,
 * ShowTextId starts a fade-in; from On, it starts a fade-out, after which OnUpdateState swaps in
 * the stored text id and fades back in, ending On. Update advances the shared timer only while
 * fading and invalidates state so OnUpdateState recomputes alpha.
 */
using Engine.Common;
using Engine.Components;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Logo
{
	public class SubtitlesView : StateComponent
	{
		private enum State
		{
			Off,
			FadeOut,
			FadeIn,
			On
		}

		[SerializeField(), Engine.Attributes.FieldName("Duration")]
		private float mFadeDuration = 0.3f;

		private State mState = State.Off;

		/// <summary>
		/// Seconds elapsed in the current fade, reset to zero at each state change.
		/// </summary>
		private float mTime;

		/// <summary>
		/// Text applied when a fade-out finishes.
		/// </summary>
		private string mTextId = string.Empty;

		private TextLabel mTextLabel;

		public float FadeDuration
		{
			get
			{
				return this.mFadeDuration;
			}

			set
			{
				this.mFadeDuration = value;
			}
		}

		protected override void OnExpose()
		{
			base.OnExpose();
			this.mTextLabel = this.GetComponent<TextLabel>();

		}

		protected override void OnDispose()
		{
			this.mTextLabel = null;
			base.OnDispose();
		}

		protected override void Update()
		{
			base.Update();

			if (this.mState != State.FadeIn && this.mState != State.FadeOut)
			{
				return;
			}

			// The final frame usually pushes the timer past the duration, which lets OnUpdateState
			// end the fade.
			if (this.mTime < mFadeDuration)
			{
				this.mTime += Time.deltaTime;
                this.InvalidateState();
            }
		}

		protected override void OnUpdateState()
		{
			if (mTextLabel != null)
			{
				// With duration 0.3 and time 0.15 this is 0.5, so alpha is 0.5 in both directions;
				// the clamp caps any overshoot at 1.
				float value = Mathf.Min(this.mTime / this.FadeDuration, 1f);
				Color color = mTextLabel.TextMesh.color;
                
                switch (mState)
                {
                    case State.FadeOut:
						color.a = 1 - value;
						break;
						
                    case State.FadeIn:
						color.a = value;
						break;
                }

                mTextLabel.TextMesh.color = color;

				if(this.mTime > mFadeDuration)
				{
					switch (this.mState)
					{
                        case State.FadeOut:
                            this.mState = State.FadeIn;
                            this.mTime = 0f;
							mTextLabel.TextId = this.mTextId;
                            break;

                        case State.FadeIn:
                            this.mState = State.On;
                            this.mTime = 0f;
							break;
					}
				}
			}
		}

		public bool ShowTextId(string theTextId)
		{
			switch (this.mState)
			{
                case State.Off:
					// Sets the text now and zeroes alpha so the new text starts invisible.
					if(mTextLabel)
					{
						this.mTextLabel.TextId = theTextId;
						Color c = this.mTextLabel.TextMesh.color;
						c.a = 0;
						this.mTextLabel.TextMesh.color = c;
					}

                    this.mState = State.FadeIn;
                    break;


                case State.On:
                    this.mState = State.FadeOut;
                    break;


                // Requests during a fade return false and are dropped.
                default:
                    return false;

			}

			this.mTime = 0f;
            this.mTextId = theTextId;
            this.InvalidateState();
            // Applies the alpha for time zero at once, without waiting for the next frame.
            this.UpdateState();

			return true;
		}
	}
}
