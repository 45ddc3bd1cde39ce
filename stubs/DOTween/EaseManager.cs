// Stand-in for DOTween's easing functions (DOTween): maps a tween's time to its progress.
using System;

namespace DG.Tweening
{
	internal static class EaseManager
	{
		// Overshoot of the Back eases
		private const float cBackOvershoot = 1.70158f;
		// Number of flashes of the Flash eases
		private const int cFlashCount = 4;

		/// <summary>Progress for the time in [0, duration]: 0 at the start, exactly 1 at the end.</summary>
		public static float Evaluate(Ease theEase, float theTime, float theDuration)
		{
			if (theDuration <= 0f || theTime >= theDuration)
			{
				return 1f;
			}
			if (theTime <= 0f)
			{
				return 0f;
			}
			float t = theTime / theDuration;
			switch (theEase)
			{
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2.0);
				case Ease.OutSine:
					return (float)Math.Sin(t * Math.PI / 2.0);
				case Ease.InOutSine:
					return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad:
					return t * t;
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					t -= 1f;
					return t * t * t + 1f;
				case Ease.InOutCubic:
					if (t < 0.5f)
					{
						return 4f * t * t * t;
					}
					t = 2f * t - 2f;
					return 0.5f * t * t * t + 1f;
				case Ease.InBack:
					return t * t * ((cBackOvershoot + 1f) * t - cBackOvershoot);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((cBackOvershoot + 1f) * t + cBackOvershoot) + 1f;
				case Ease.InFlash:
					return InFlash(t);
				default:
					return t;
			}
		}

		/// <summary>
		/// Quadratic ease-in that blinks: the time is cut in cFlashCount steps, odd steps drop back
		/// towards the previous level, so the value flashes while it rises to 1.
		/// </summary>
		private static float InFlash(float t)
		{
			float aCurve = t * t;
			int aStep = (int)(t * cFlashCount);
			if (aStep % 2 == 0)
			{
				return aCurve;
			}
			float aStepStart = (float)aStep / cFlashCount;
			float aLocal = (t - aStepStart) * cFlashCount;
			// Dip inside the step: down to half the curve at its middle, back up at its end
			float aDip = 1f - 0.5f * (float)Math.Sin(aLocal * Math.PI);
			return aCurve * aDip;
		}
	}
}
