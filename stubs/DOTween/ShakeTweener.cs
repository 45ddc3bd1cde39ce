// Stand-in for DOTween's shake tweens (DOTween): a vector shaken around its start value and brought back to it.
using System;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Runs through (vibrato * duration) random offsets, each turned about half a turn from the previous one
	/// (plus or minus the randomness in degrees) and, with fadeOut, shrinking toward the end; it ends on the start value.
	/// </summary>
	internal sealed class ShakeTweener : Tweener
	{
		private static readonly System.Random sRandom = new System.Random();

		private readonly DOGetter<Vector3> mGetter;
		private readonly DOSetter<Vector3> mSetter;
		private readonly Vector3 mStrength;
		private readonly int mVibrato;
		private readonly float mRandomness;
		private readonly bool mFadeOut;
		private Vector3 mStartValue;
		private Vector3[] mOffsets;

		public ShakeTweener(DOGetter<Vector3> theGetter, DOSetter<Vector3> theSetter, float theDuration, Vector3 theStrength, int theVibrato, float theRandomness, bool theFadeOut)
		{
			mGetter = theGetter;
			mSetter = theSetter;
			mDuration = theDuration > 0f ? theDuration : 0f;
			mStrength = theStrength;
			mVibrato = theVibrato;
			mRandomness = theRandomness;
			mFadeOut = theFadeOut;
			mEaseType = Ease.Linear;
		}

		internal override bool Startup()
		{
			mStartupDone = true;
			try
			{
				mStartValue = mGetter();
			}
			catch (Exception aException)
			{
				Debug.LogWarning("DOTween: a shake's getter failed, the tween is killed: " + aException.Message);
				return false;
			}
			int aCount = (int)(mVibrato * mDuration);
			if (aCount < 2)
			{
				aCount = 2;
			}
			mOffsets = new Vector3[aCount + 1];
			mOffsets[0] = new Vector3(0f, 0f, 0f);
			mOffsets[aCount] = new Vector3(0f, 0f, 0f);
			double aAngle = sRandom.NextDouble() * 360.0;
			for (int i = 1; i < aCount; ++i)
			{
				float aScale = mFadeOut ? 1f - (float)(i - 1) / (aCount - 1) : 1f;
				double aRadians = aAngle * Math.PI / 180.0;
				float aCos = (float)Math.Cos(aRadians);
				float aSin = (float)Math.Sin(aRadians);
				mOffsets[i] = new Vector3(mStrength.x * aCos * aScale, mStrength.y * aSin * aScale, mStrength.z * aSin * aScale);
				aAngle = aAngle + 180.0 + (sRandom.NextDouble() * 2.0 - 1.0) * mRandomness;
			}
			return true;
		}

		internal override bool ApplyTween(float thePrevElapsed, UpdateMode theMode)
		{
			float aPosition = LoopPosition(mElapsed, LoopIndex(mElapsed));
			float aRatio = EaseManager.Evaluate(mEaseType, aPosition, mDuration);
			int aLast = mOffsets.Length - 1;
			float aPoint = Math.Max(0f, Math.Min(1f, aRatio)) * aLast;
			int aIndex = Math.Min((int)aPoint, aLast - 1);
			float aLocal = aPoint - aIndex;
			Vector3 aFrom = mOffsets[aIndex];
			Vector3 aTo = mOffsets[aIndex + 1];
			try
			{
				mSetter(new Vector3(
					mStartValue.x + aFrom.x + (aTo.x - aFrom.x) * aLocal,
					mStartValue.y + aFrom.y + (aTo.y - aFrom.y) * aLocal,
					mStartValue.z + aFrom.z + (aTo.z - aFrom.z) * aLocal));
			}
			catch (Exception aException)
			{
				Debug.LogWarning("DOTween: a shake's setter failed, the tween is killed: " + aException.Message);
				return true;
			}
			return false;
		}

		internal override void SetFrom()
		{
		}

		public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
		{
			Debug.LogWarning("DOTween: a shake has no start value to change");
			return this;
		}

		public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false)
		{
			Debug.LogWarning("DOTween: a shake has no end value to change");
			return this;
		}
	}
}
