/*
 * Plays a menu panel's show and hide animations with two paused DOTween sequences. OnExpose builds
 * both once, Show restarts them from the beginning, and SetState jumps them to their end. The
 * fade-in waits mStartDelay, raises the CanvasGroup alpha to 1 and slides the panel from its
 * anchored position plus mMoveInOffset back to that position. The fade-out lowers alpha to 0,
 * slides by mMoveOutOffset and deactivates the object when it finishes. mIsVisible holds the
 * requested state, so asking again for the current state does nothing.
 */
using DG.Tweening;
using Engine.Attributes;
using Engine.Components;
using Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Quavetro.Game.UI
{
	public partial class MainMenuAnimation : ResettableComponent
	{
		public delegate	void					AnimationStartEvent(bool isFadeIn);

		[SerializeField]
		[FieldName("Start delay")]
		private float							mStartDelay;
		[SerializeField]
		[FieldName("Fade in time")]
		private float							mFadeInTime;
		[FieldName("Move in time")]
		[SerializeField]
		private float							mMoveInTime;
		[FieldName("Fade out time")]
		[SerializeField]
		private float							mFadeOutTime;
		[FieldName("Move out time")]
		[SerializeField]
		private float							mMoveOutTime;
		[SerializeField]
		private Selectable						mFocusObject;
		[SerializeField]
		private								UnityEngine.Events.UnityEvent mOnAtimationInStart;
		[SerializeField]
		private								UnityEngine.Events.UnityEvent mOnAnimationOutStart;

		private CanvasGroup						mCanvasGroup;
		private Tween							fadeOutTween;
		private Tween							fadeInTween;
		/// <summary>
		/// Starts false, so a first request to hide is ignored.
		/// </summary>
		private bool							mIsVisible;

		/// <summary>
		/// These defaults hold only until Unity writes the saved serialized values into the fields.
		/// </summary>
		public									MainMenuAnimation()
		{
			mFadeInTime			= 0.3f;
			mMoveInTime			= 0.3f;
			mMoveInOffset		= new Vector2(0, 800.0f);
			mFadeOutTime		= 0.3f;
			mMoveOutTime		= 0.3f;
			mMoveOutOffset		= new Vector2(0, -800.0f);
		}

		protected override void					OnExpose()
		{
			base.OnExpose();

			mCanvasGroup		= GetComponent<CanvasGroup>();
			var rectTransform	= this.transform.GetComponent<RectTransform>();
			// Without a RectTransform no tweens are built, so Show and SetState only activate the
			// object.
			if (rectTransform == null) { return; }

			// Both offsets are relative to the anchored position captured here, so moving the
			// panel later does not move the animation targets.
			var position = rectTransform.anchoredPosition;
			// SetUpdate(true) runs the sequence on unscaled time, so it still plays when timeScale
			// is zero. OnKill clears the field, so later calls skip a tween that auto-kill has
			// already removed.
			fadeOutTween = DOTween.Sequence().Append(mCanvasGroup.DOFade(0.0f, mFadeOutTime)).Join(this.transform.GetComponent<RectTransform>().DOAnchorPos(position + mMoveOutOffset, mMoveOutTime)).SetAutoKill().SetUpdate(true).OnKill(
				() => 
				{
					fadeOutTween = null;
				}).OnComplete(
				() =>
				{
					this.gameObject.SetActive(false);
				}).Pause();

			// From() makes the slide start at position plus mMoveInOffset and end at the captured
			// position.
			fadeInTween = DOTween.Sequence().PrependInterval(mStartDelay).Append(mCanvasGroup.DOFade(1.0f, mFadeInTime)).Join(this.transform.GetComponent<RectTransform>().DOAnchorPos(position + mMoveInOffset, mMoveInTime).From()).SetAutoKill().SetUpdate(true).OnKill(
				() => 
				{
					fadeInTween = null;
				}).OnComplete(
				() =>
				{
					if (mFocusObject != null)
					{
						Kernel.FormManager.FocusObject = mFocusObject.gameObject;
					}
				}).Pause();
		}

		protected override void					OnDispose()
		{
			base.OnDispose();

			if (fadeOutTween != null)
			{
				fadeOutTween.Kill();
				fadeOutTween = null;
			}
			if (fadeInTween != null)
			{
				fadeInTween.Kill();
				fadeInTween = null;
			}
		}

		public void								SetState(bool state)
		{
			if (mIsVisible != state)
			{
				mIsVisible						= state;
				// Both sequences are paused first so a half-played opposite animation cannot keep
				// running against the new one.
				if (fadeOutTween != null) fadeOutTween.Pause();
				if (fadeInTween != null) fadeInTween.Pause();

				// The object is activated even when hiding, because the fade-out must run on an
				// active object and deactivates it at the end.
				this.gameObject.SetActive(true);

				if (mIsVisible)
				{
					if (fadeInTween != null)
					{
						// Jumps to the end of the sequence without animating it. With the default
						// times and a delay of 0.2, max(0.5, 0.5) = 0.5 seconds, which is the
						// final frame.
						fadeInTween.Goto(Mathf.Max(mStartDelay + mMoveInTime, mStartDelay + mFadeInTime), false);
						fadeInTween.Play();
					}
				}
				else
				{
					if (fadeOutTween != null)
					{
						fadeOutTween.Goto(Mathf.Max(mMoveOutTime, mFadeOutTime), false);
						fadeOutTween.Play();
					}
				}

			}
		}

		public void								Show(bool isVisible)
		{
			if (isVisible != mIsVisible)
			{
				mIsVisible						= isVisible;

				if (fadeOutTween != null) fadeOutTween.Pause();
				if (fadeInTween != null) fadeInTween.Pause();

				this.gameObject.SetActive(true);

				if (mIsVisible)
				{
					if (fadeInTween != null)
					{
						fadeInTween.Restart();
						// Listeners are notified only when a tween exists; SetState notifies no
						// one.
						mOnAtimationInStart.Invoke();
					}
				}
				else
				{
					if (fadeOutTween != null)
					{
						fadeOutTween.Restart();
						mOnAnimationOutStart.Invoke();
					}
				}

			}
		}
	}
}
