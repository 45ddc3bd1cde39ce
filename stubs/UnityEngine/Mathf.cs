// Stand-in for UnityEngine.Mathf and UnityEngine.Random (Unity engine math).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);

		public static float Abs(float theValue) { return Math.Abs(theValue); }
		public static int Abs(int theValue) { return Math.Abs(theValue); }

		public static float Min(float theA, float theB) { return theA < theB ? theA : theB; }
		public static int Min(int theA, int theB) { return theA < theB ? theA : theB; }
		public static float Max(float theA, float theB) { return theA > theB ? theA : theB; }
		public static int Max(int theA, int theB) { return theA > theB ? theA : theB; }

		public static float Clamp(float theValue, float theMin, float theMax)
		{
			if (theValue < theMin) return theMin;
			if (theValue > theMax) return theMax;
			return theValue;
		}

		public static float Clamp01(float theValue) { return Clamp(theValue, 0f, 1f); }

		/** Rounds half to even, as Unity (Math.Round) does. */
		public static float Round(float theValue) { return (float)Math.Round(theValue); }
		public static int RoundToInt(float theValue) { return (int)Math.Round(theValue); }
		public static int FloorToInt(float theValue) { return (int)Math.Floor(theValue); }

		public static float Sin(float theRadians) { return (float)Math.Sin(theRadians); }
		public static float Cos(float theRadians) { return (float)Math.Cos(theRadians); }

		public static float Lerp(float theA, float theB, float theT) { return theA + (theB - theA) * Clamp01(theT); }

		/** theT goes from 0 up to theLength and back down, again and again. */
		public static float PingPong(float theT, float theLength)
		{
			if (theLength <= 0f) return 0f;
			float aPeriod = theLength * 2f;
			float aT = theT - (float)Math.Floor(theT / aPeriod) * aPeriod;
			return theLength - Math.Abs(aT - theLength);
		}

		/** Hermite interpolation from theFrom to theTo: slow at both ends. */
		public static float SmoothStep(float theFrom, float theTo, float theT)
		{
			theT = Clamp01(theT);
			theT = -2f * theT * theT * theT + 3f * theT * theT;
			return theTo * theT + theFrom * (1f - theT);
		}

		/** True when the two values differ by less than a relative epsilon (at least 8 * float.Epsilon). */
		public static bool Approximately(float theA, float theB)
		{
			return Math.Abs(theB - theA) < Math.Max(1e-6f * Math.Max(Math.Abs(theA), Math.Abs(theB)), float.Epsilon * 8f);
		}
	}

	/** Unity seeds it at start; env QUAVETRO_SEED gives a fixed seed (the same seed, the same world), taken again on a host Reset. */
	public static class Random
	{
		private static System.Random sRandom = NewGenerator();

		internal static void Reset()
		{
			sRandom = NewGenerator();
		}

		private static System.Random NewGenerator()
		{
			int aSeed;
			string aText = Environment.GetEnvironmentVariable("QUAVETRO_SEED");
			return int.TryParse(aText, out aSeed) ? new System.Random(aSeed) : new System.Random();
		}

		/** Integer in [theMin, theMax), or theMin when the range is empty. */
		public static int Range(int theMin, int theMax)
		{
			if (theMax <= theMin) return theMin;
			return sRandom.Next(theMin, theMax);
		}

		/** Float in [theMin, theMax], both ends included. */
		public static float Range(float theMin, float theMax)
		{
			float aUnit = (float)(sRandom.Next(0, 16777217) / 16777216.0);
			return theMin + (theMax - theMin) * aUnit;
		}
	}
}
