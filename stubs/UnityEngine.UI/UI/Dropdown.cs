// Stand-in for UnityEngine.UI.Dropdown (Unity UI): a choice among text options.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData(string text)
			{
				this.text = text;
			}

			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		private readonly List<OptionData> mOptions = new List<OptionData>();
		private int mValue;
		private DropdownEvent mOnValueChanged = new DropdownEvent();

		public List<OptionData> options
		{
			get { return mOptions; }
		}

		public DropdownEvent onValueChanged
		{
			get { return mOnValueChanged; }
			set { mOnValueChanged = value; }
		}

		/// <summary>Index of the chosen option, kept within the options; a change fires onValueChanged.</summary>
		public int value
		{
			get { return mValue; }
			set
			{
				int aValue = Math.Max(0, Math.Min(value, mOptions.Count - 1));
				if (mValue == aValue)
				{
					return;
				}
				mValue = aValue;
				mOnValueChanged.Invoke(mValue);
			}
		}

		public void AddOptions(List<string> options)
		{
			foreach (string aText in options)
			{
				mOptions.Add(new OptionData(aText));
			}
		}
	}
}
