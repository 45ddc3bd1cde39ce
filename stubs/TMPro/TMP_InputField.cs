// Stand-in for TMPro.TMP_InputField (TextMesh Pro): an editable text field that takes focus while selected.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable, ISelectHandler, IDeselectHandler
	{
		private string mText = string.Empty;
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
