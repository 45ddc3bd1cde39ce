// Stand-in for UnityEngine.UI.InputField (Unity UI): an editable text whose changes are reported.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private string mText = string.Empty;
		private OnChangeEvent mOnValueChanged = new OnChangeEvent();

		public OnChangeEvent onValueChanged
		{
			get { return mOnValueChanged; }
			set { mOnValueChanged = value; }
		}

		/// <summary>Setting a different text fires onValueChanged.</summary>
		public string text
		{
			get { return mText; }
			set
			{
				string aText = value ?? string.Empty;
				if (mText == aText)
				{
					return;
				}
				mText = aText;
				mOnValueChanged.Invoke(mText);
			}
		}
	}
}
