/*
 * Cross-fades a TextMeshPro label to new text. ShowText starts a fade-in from Off, or a fade-out
 * from On that Update follows with a fade-in of the stored text. Update must be called every
 * frame, because it moves the alpha and advances the timer by Time.deltaTime.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.Scenes
{
	public class AnimatedVideoText
	{
		private enum State
		{
			Off,
			FadeOut,
			FadeIn,
			On,
		};
		private State mState = State.Off;
		private float mTime = 0;
		private TextMeshPro mTextLabel;
		private float mDuration;
		private string mText = string.Empty;
		public AnimatedVideoText(TextMeshPro label)
		{
			mTextLabel = label;
		}
		public float Duration { get { return mDuration; } set { mDuration = value; } }
		/// <summary>
		/// Returns false while a fade is running, and the requested text is then dropped. From On,
		/// the label keeps its old text until the fade-out ends.
		/// </summary>
		public bool ShowText(string text)
		{
			switch (mState)
			{
				case State.Off:
					mTextLabel.text = text;
					var color = mTextLabel.color;
					color.a = 0;
					mTextLabel.color = color;
					mState = State.FadeIn;
					break;
				case State.On:
					mState = State.FadeOut;
					break;
				default:
					return false;
			}
			mText = text;
			mTime = 0;
			return true;
		}

		public void Update()
		{
			if (mState != State.FadeIn && mState != State.FadeOut)
				return;

			// t is clamped to 1. For example, with Duration 0.5 and mTime 0.25, alpha is 0.5
			// during fade-in and 0.5 during fade-out.
			var t = Mathf.Min(mTime / Duration, 1);
			var color = mTextLabel.color;
			switch (mState)
			{
				case State.FadeOut:
					color.a = 1 - t;
					break;
				case State.FadeIn:
					color.a = t;
					break;
			}
			mTextLabel.color = color;
			// The state changes only once mTime exceeds the duration, so one frame is drawn at the
			// clamped end alpha first.
			if (mTime > mDuration)
			{
				switch (mState)
				{
					case State.FadeOut:					
						mState = State.FadeIn;
						mTextLabel.text = mText;
						mTime = 0;
						break;
					case State.FadeIn:
						mState = State.On;
						mTime = 0;
						break;
				}
			}
			else
				mTime += Time.deltaTime;
		}
	}
}
