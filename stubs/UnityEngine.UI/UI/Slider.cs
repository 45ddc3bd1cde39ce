// Stand-in for UnityEngine.UI.Slider (Unity UI): a value between minValue and maxValue.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float mMinValue = 0f;
		private float mMaxValue = 1f;
		private bool mWholeNumbers;
		private float mValue;
		private SliderEvent mOnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return mOnValueChanged; }
			set { mOnValueChanged = value; }
		}

		public float minValue
		{
			get { return mMinValue; }
			set
			{
				mMinValue = value;
				Set(mValue);
			}
		}

		public float maxValue
		{
			get { return mMaxValue; }
			set
			{
				mMaxValue = value;
				Set(mValue);
			}
		}

		public bool wholeNumbers
		{
			get { return mWholeNumbers; }
			set
			{
				mWholeNumbers = value;
				Set(mValue);
			}
		}

		/// <summary>Kept within [minValue, maxValue] (rounded with wholeNumbers); a change fires onValueChanged.</summary>
		public virtual float value
		{
			get { return mValue; }
			set { Set(value); }
		}

		private void Set(float theValue)
		{
			float aLow = Math.Min(mMinValue, mMaxValue);
			float aHigh = Math.Max(mMinValue, mMaxValue);
			float aValue = theValue < aLow ? aLow : (theValue > aHigh ? aHigh : theValue);
			if (mWholeNumbers)
			{
				aValue = (float)Math.Round(aValue);
			}
			if (mValue == aValue)
			{
				return;
			}
			mValue = aValue;
			mOnValueChanged.Invoke(mValue);
		}
	}
}
