// Stand-in for TMPro.TMP_InputField (TextMesh Pro): an editable text field that takes focus while selected; Return submits it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		private string mText = string.Empty;
		private SubmitEvent mOnSubmit = new SubmitEvent();
		private Graphic mPlaceholder;
		private bool mIsFocused;

		public string text
		{
			get { return mText; }
			set { mText = value ?? string.Empty; }
		}

		/// <summary>The graphic shown while the text is empty.</summary>
		public Graphic placeholder
		{
			get { return mPlaceholder; }
			set { mPlaceholder = value; }
		}

		/// <summary>Whether the field takes the typed characters.</summary>
		public bool isFocused
		{
			get { return mIsFocused; }
		}

		/// <summary>Fired with the text when Return is pressed in the focused field.</summary>
		public SubmitEvent onSubmit
		{
			get { return mOnSubmit; }
			set { mOnSubmit = value; }
		}

		private void Update()
		{
			if (mIsFocused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
			{
				mOnSubmit.Invoke(mText);
			}
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			mIsFocused = true;
		}

		public void OnSelect(BaseEventData eventData)
		{
			ActivateInputField();
		}

		public void OnDeselect(BaseEventData eventData)
		{
			mIsFocused = false;
		}

		protected override void OnDisable()
		{
			mIsFocused = false;
			base.OnDisable();
		}
	}
}
