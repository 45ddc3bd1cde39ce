/*
 * Displays an actor's dragon charge. The block and time images fill in opposite directions from
 * the charge ratio, and the button, frame, label and images are shown only while the actor reports
 * the dragon as available. Setting Actor moves the charge event handlers from the old actor to the
 * new one. A charge change refreshes only the fill amounts, while a charge stop calls
 * InvalidateState. OnDispose clears Actor so the handlers are detached, and PressButton forwards
 * to the Press event set in the inspector.
 */
using DG.Tweening;
using Quavetro.Game.Actors;
using Quavetro.Game.UI.Components;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI
{
	public class DragonStateView : StateComponent
	{
		[System.Serializable]
		public class ComponentEvent : UnityEngine.Events.UnityEvent {	}

		[SerializeField]
		[FieldName("Block Image")]
		Image mBlockImage;
		[SerializeField]
		[FieldName("Time Image")]
		Image mTimeImage;
		[SerializeField]
		[FieldName("Frame Image")]
		Image mFrameImage;
		[SerializeField]
		[FieldName("Button")]
		Button mButton;
		[SerializeField]
		[EventName("Press")]
		ComponentEvent mPressEvent;
		
		/// <summary>
		/// Found in OnExpose with inactive children included, because OnUpdateState may already
		/// have deactivated the label's object.
		/// </summary>
		Assets.Scripts.Quavetro.Game.ContexTip.ButtonLabel mButtonLabel;
		public Actor mActor;

		public Actor Actor
		{
			get { return mActor; }
			set
			{
				// Assigning the same actor again changes nothing, so its handlers are never added
				// twice and no refresh is requested.
				if (mActor != value)
				{
					if (mActor != null)
					{
						mActor.DragonChargeStop -= OnDragonChargeStop;
						mActor.DragonChargeChanged -= OnDragonChargeChanged;
					}
					mActor = value;
					if (mActor != null)
					{
						mActor.DragonChargeStop += OnDragonChargeStop;
						mActor.DragonChargeChanged += OnDragonChargeChanged;
					}
					InvalidateState();
				}
			}
		}

		public bool ButtonInteractable
		{
			get { return mButton != null && mButton.interactable; }
			set { if (mButton != null) mButton.interactable = value; }
		}

		protected override void OnExpose()
		{
			base.OnExpose();
			mButtonLabel = GetComponentInChildren<Assets.Scripts.Quavetro.Game.ContexTip.ButtonLabel>(true);
		}

		protected override void OnDispose()
		{
			base.OnDispose();
			// Goes through the property so the handlers on the current actor are removed.
			Actor = null;
		}

		
		protected override void OnUpdateState()
		{
		    var lAvailable = mActor != null && mActor.DragonAvailable;
			if (mBlockImage != null)
			{
				mBlockImage.gameObject.SetActive(lAvailable);
			}
			if (mButton != null)
			{
				mButton.gameObject.SetActive(lAvailable);
			}
			if (mFrameImage != null)
			{
				mFrameImage.gameObject.SetActive(lAvailable);
			}
			if (mTimeImage != null)
			{
				mTimeImage.gameObject.SetActive(lAvailable);
			}
			if (mButtonLabel != null)
			{
				mButtonLabel.gameObject.SetActive(lAvailable);
			}
			var lRatio = mActor != null ? mActor.DragonChargeRatio : 0f;
			// A null actor gives ratio 0 but is never available, so the button is not
			// interactable; an available actor with a negative ratio also leaves it disabled.
			ButtonInteractable = lAvailable && lRatio >= 0f;
			UpdateChargeBar();
		}

		public void UpdateChargeBar()
		{
			var lRatio = mActor != null ? mActor.DragonChargeRatio : 0f;
			if (mBlockImage != null)
			{
				// The two fills always add up to 1: a ratio of 0.25 gives the block a fill of 0.75
				// and the time image a fill of 0.25.
				mBlockImage.fillAmount = 1f - lRatio;
			}
			if (mTimeImage != null)
			{
				mTimeImage.fillAmount = lRatio;
			}
		}

		void OnDragonChargeChanged(Actor theActorData)
		{
			UpdateChargeBar();
		}

		void OnDragonChargeStop(Actor theActorData)
		{
			InvalidateState();
		}

		public void PressButton()
		{
			if (mPressEvent != null)
			{
				mPressEvent.Invoke();
			}
		}
	}
}
