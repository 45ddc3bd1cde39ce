using System;
using UnityEngine;

namespace Quavetro.Game.Base
{
	/// <summary>
	/// Fades the screen to a colour (fade out) or from it (fade in) over the next frames, drawn over everything.
	/// It steps once a frame in LateUpdate, after the frame's Updates: its end (a scene's switch) comes after the scene's objects have run.
	/// </summary>
	public class CameraFade : MonoBehaviour
	{
		private static CameraFade sInstance;

		private Color mColor = Color.clear;
		private float mFromAlpha;
		private float mToAlpha;
		private float mDuration;
		private float mDelay;
		private float mTime;
		private bool mActive;
		private Action mOnDone;

		/// <summary>
		/// Starts a fade of theColor: in (from the colour to the scene) or out (from the scene to the colour),
		/// after theDelay seconds, lasting theDuration seconds; theOnDone is called at its end.
		/// </summary>
		public static void StartAlphaFade(Color theColor, bool theFadeIn, float theDuration, float theDelay, Action theOnDone)
		{
			CameraFade aFade = GetInstance();
			aFade.mFromAlpha = theFadeIn ? 1f : aFade.mColor.a;
			aFade.mToAlpha = theFadeIn ? 0f : 1f;
			aFade.mDuration = Mathf.Max(0f, theDuration);
			aFade.mDelay = Mathf.Max(0f, theDelay);
			aFade.mTime = 0f;
			aFade.mOnDone = theOnDone;
			aFade.mActive = true;
			aFade.mColor = new Color(theColor.r, theColor.g, theColor.b, aFade.mFromAlpha);
		}

		private static CameraFade GetInstance()
		{
			if (sInstance == null)
			{
				GameObject anObject = new GameObject("CameraFade");
				anObject.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(anObject);
				sInstance = anObject.AddComponent<CameraFade>();
			}
			return sInstance;
		}

		private void LateUpdate()
		{
			if (!mActive)
				return;

			mTime += Time.unscaledDeltaTime;
			if (mTime < mDelay)
				return;

			float aRatio = mDuration > 0f ? Mathf.Clamp01((mTime - mDelay) / mDuration) : 1f;
			mColor.a = Mathf.Lerp(mFromAlpha, mToAlpha, aRatio);
			if (aRatio < 1f)
				return;

			mActive = false;
			Action anOnDone = mOnDone;
			mOnDone = null;
			if (anOnDone != null)
			{
				anOnDone();
			}
		}

		private void OnGUI()
		{
			if (mColor.a <= 0f)
				return;

			Color aColor = GUI.color;
			GUI.color = mColor;
			GUI.Box(new Rect(0f, 0f, Screen.width, Screen.height), string.Empty);
			GUI.color = aColor;
		}

		private void OnDestroy()
		{
			if (sInstance == this)
			{
				sInstance = null;
			}
		}
	}
}
