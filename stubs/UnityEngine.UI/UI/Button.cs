// Stand-in for UnityEngine.UI.Button (Unity UI): invokes onClick when clicked or submitted while interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent mOnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return mOnClick; }
			set { mOnClick = value; }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// No event data (a scripted click) counts as a left click
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press();
		}

		private void Press()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			mOnClick.Invoke();
		}
	}
}
