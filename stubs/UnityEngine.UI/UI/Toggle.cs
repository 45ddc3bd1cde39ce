// Stand-in for UnityEngine.UI.Toggle (Unity UI): an on/off switch that reports its changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool mIsOn;
		private ToggleEvent mOnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return mOnValueChanged; }
			set { mOnValueChanged = value; }
		}

		/// <summary>Setting a new value fires onValueChanged.</summary>
		public bool isOn
		{
			get { return mIsOn; }
			set
			{
				if (mIsOn == value)
				{
					return;
				}
				mIsOn = value;
				mOnValueChanged.Invoke(mIsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// No event data (a scripted click) counts as a left click
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}
	}
}
