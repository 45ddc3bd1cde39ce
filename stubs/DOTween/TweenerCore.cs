// Stand-in for DOTween's value tweeners (DOTween): float, Vector2, Vector3 and Color read by a getter and written by a setter.
using System;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Reads the start value through the getter when the tween first runs, then writes
	/// Lerp(start, end, ease(position)) through the setter; the end of the timeline gives exactly the end value.
	/// </summary>
	internal abstract class TweenerCore<T> : Tweener
	{
		private readonly DOGetter<T> mGetter;
		private readonly DOSetter<T> mSetter;
		private T mStartValue;
		private T mEndValue;
		private bool mHasManualStartValue;

		protected TweenerCore(DOGetter<T> theGetter, DOSetter<T> theSetter, T theEndValue, float theDuration)
		{
			mGetter = theGetter;
			mSetter = theSetter;
			mEndValue = theEndValue;
			mDuration = theDuration > 0f ? theDuration : 0f;
		}

		protected abstract T Lerp(T theFrom, T theTo, float theRatio);

		protected abstract T Add(T theLeft, T theRight);

		internal override bool Startup()
		{
			mStartupDone = true;
			if (!mIsFrom)
			{
				if (!mHasManualStartValue)
				{
					if (!TryGet(out mStartValue))
					{
						return false;
					}
				}
				if (mIsRelative)
				{
					mEndValue = Add(mStartValue, mEndValue);
				}
			}
			return true;
		}

		internal override bool ApplyTween(float thePrevElapsed, UpdateMode theMode)
		{
			float aPosition = LoopPosition(mElapsed, LoopIndex(mElapsed));
			float aRatio = EaseManager.Evaluate(mEaseType, aPosition, mDuration);
			try
			{
				// The ends give the exact values, in between is interpolated
				mSetter(aRatio == 1f ? mEndValue : (aRatio == 0f ? mStartValue : Lerp(mStartValue, mEndValue, aRatio)));
			}
			catch (Exception aException)
			{
				// Safe mode: a tween whose target is gone is killed
				Debug.LogWarning("DOTween: a tween's setter failed, the tween is killed: " + aException.Message);
				return true;
			}
			return false;
		}

		internal override void SetFrom()
		{
			T aCurrent;
			if (!TryGet(out aCurrent))
			{
				return;
			}
			mStartValue = mIsRelative ? Add(aCurrent, mEndValue) : mEndValue;
			mEndValue = aCurrent;
			mIsFrom = true;
			mSetter(mStartValue);
		}

		public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
		{
			T aValue;
			if (!mActive || mIsSequenced || !TryConvert(newStartValue, out aValue))
			{
				return this;
			}
			mHasManualStartValue = true;
			mStartValue = aValue;
			if (newDuration > 0f)
			{
				mDuration = newDuration;
			}
			Rewind();
			return this;
		}

		public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false)
		{
			T aValue;
			if (!mActive || mIsSequenced || !TryConvert(newEndValue, out aValue))
			{
				return this;
			}
			if (mStartupDone)
			{
				if (snapStartValue)
				{
					TryGet(out mStartValue);
				}
				mEndValue = mIsRelative && !mIsFrom ? Add(mStartValue, aValue) : aValue;
			}
			else
			{
				mEndValue = aValue;
			}
			if (newDuration > 0f)
			{
				mDuration = newDuration;
			}
			Rewind();
			return this;
		}

		private void Rewind()
		{
			GotoElapsed(0f, UpdateMode.IgnoreOnUpdate);
		}

		private bool TryGet(out T theValue)
		{
			try
			{
				theValue = mGetter();
				return true;
			}
			catch (Exception aException)
			{
				Debug.LogWarning("DOTween: a tween's getter failed, the tween is killed: " + aException.Message);
				theValue = default(T);
				return false;
			}
		}

		private static bool TryConvert(object theValue, out T theResult)
		{
			if (theValue is T)
			{
				theResult = (T)theValue;
				return true;
			}
			if (typeof(T) == typeof(float) && theValue is IConvertible)
			{
				theResult = (T)(object)Convert.ToSingle(theValue);
				return true;
			}
			Debug.LogWarning("DOTween: a value of type " + (theValue != null ? theValue.GetType().Name : "null") + " does not fit a tween of " + typeof(T).Name);
			theResult = default(T);
			return false;
		}
	}

	internal sealed class FloatTweener : TweenerCore<float>
	{
		public FloatTweener(DOGetter<float> theGetter, DOSetter<float> theSetter, float theEndValue, float theDuration)
			: base(theGetter, theSetter, theEndValue, theDuration)
		{
		}

		protected override float Lerp(float theFrom, float theTo, float theRatio)
		{
			return theFrom + (theTo - theFrom) * theRatio;
		}

		protected override float Add(float theLeft, float theRight)
		{
			return theLeft + theRight;
		}
	}

	internal sealed class Vector2Tweener : TweenerCore<Vector2>
	{
		public Vector2Tweener(DOGetter<Vector2> theGetter, DOSetter<Vector2> theSetter, Vector2 theEndValue, float theDuration)
			: base(theGetter, theSetter, theEndValue, theDuration)
		{
		}

		protected override Vector2 Lerp(Vector2 theFrom, Vector2 theTo, float theRatio)
		{
			return new Vector2(theFrom.x + (theTo.x - theFrom.x) * theRatio, theFrom.y + (theTo.y - theFrom.y) * theRatio);
		}

		protected override Vector2 Add(Vector2 theLeft, Vector2 theRight)
		{
			return new Vector2(theLeft.x + theRight.x, theLeft.y + theRight.y);
		}
	}

	internal sealed class Vector3Tweener : TweenerCore<Vector3>
	{
		public Vector3Tweener(DOGetter<Vector3> theGetter, DOSetter<Vector3> theSetter, Vector3 theEndValue, float theDuration)
			: base(theGetter, theSetter, theEndValue, theDuration)
		{
		}

		protected override Vector3 Lerp(Vector3 theFrom, Vector3 theTo, float theRatio)
		{
			return new Vector3(
				theFrom.x + (theTo.x - theFrom.x) * theRatio,
				theFrom.y + (theTo.y - theFrom.y) * theRatio,
				theFrom.z + (theTo.z - theFrom.z) * theRatio);
		}

		protected override Vector3 Add(Vector3 theLeft, Vector3 theRight)
		{
			return new Vector3(theLeft.x + theRight.x, theLeft.y + theRight.y, theLeft.z + theRight.z);
		}
	}

	internal sealed class ColorTweener : TweenerCore<Color>
	{
		public ColorTweener(DOGetter<Color> theGetter, DOSetter<Color> theSetter, Color theEndValue, float theDuration)
			: base(theGetter, theSetter, theEndValue, theDuration)
		{
		}

		protected override Color Lerp(Color theFrom, Color theTo, float theRatio)
		{
			return new Color(
				theFrom.r + (theTo.r - theFrom.r) * theRatio,
				theFrom.g + (theTo.g - theFrom.g) * theRatio,
				theFrom.b + (theTo.b - theFrom.b) * theRatio,
				theFrom.a + (theTo.a - theFrom.a) * theRatio);
		}

		protected override Color Add(Color theLeft, Color theRight)
		{
			return new Color(theLeft.r + theRight.r, theLeft.g + theRight.g, theLeft.b + theRight.b, theLeft.a + theRight.a);
		}
	}
}
