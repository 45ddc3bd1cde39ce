// Stand-in for UnityEngine.Color, Color32 and ColorUtility (Unity engine colours).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float theR, float theG, float theB, float theA) { r = theR; g = theG; b = theB; a = theA; }
		public Color(float theR, float theG, float theB) { r = theR; g = theG; b = theB; a = 1f; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color theA, Color theB, float theT)
		{
			theT = Mathf.Clamp01(theT);
			return new Color(theA.r + (theB.r - theA.r) * theT, theA.g + (theB.g - theA.g) * theT, theA.b + (theB.b - theA.b) * theT, theA.a + (theB.a - theA.a) * theT);
		}

		public static Color operator +(Color theA, Color theB) { return new Color(theA.r + theB.r, theA.g + theB.g, theA.b + theB.b, theA.a + theB.a); }
		public static Color operator -(Color theA, Color theB) { return new Color(theA.r - theB.r, theA.g - theB.g, theA.b - theB.b, theA.a - theB.a); }
		public static Color operator *(Color theA, float theD) { return new Color(theA.r * theD, theA.g * theD, theA.b * theD, theA.a * theD); }
		public static Color operator *(float theD, Color theA) { return new Color(theA.r * theD, theA.g * theD, theA.b * theD, theA.a * theD); }

		/** Approximate equality, like Unity's (squared distance of the four channels below 1e-10). */
		public static bool operator ==(Color theA, Color theB)
		{
			float aR = theA.r - theB.r;
			float aG = theA.g - theB.g;
			float aB = theA.b - theB.b;
			float anA = theA.a - theB.a;
			return aR * aR + aG * aG + aB * aB + anA * anA < 9.99999944E-11f;
		}

		public static bool operator !=(Color theA, Color theB) { return !(theA == theB); }

		public bool Equals(Color theOther) { return r.Equals(theOther.r) && g.Equals(theOther.g) && b.Equals(theOther.b) && a.Equals(theOther.a); }
		public override bool Equals(object theOther) { return theOther is Color && Equals((Color)theOther); }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte theR, byte theG, byte theB, byte theA) { r = theR; g = theG; b = theB; a = theA; }

		public static implicit operator Color32(Color theColor)
		{
			return new Color32(ToByte(theColor.r), ToByte(theColor.g), ToByte(theColor.b), ToByte(theColor.a));
		}

		public static implicit operator Color(Color32 theColor)
		{
			return new Color(theColor.r / 255f, theColor.g / 255f, theColor.b / 255f, theColor.a / 255f);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}

		private static byte ToByte(float theChannel)
		{
			return (byte)Math.Round(Mathf.Clamp01(theChannel) * 255f);
		}
	}

	public static class ColorUtility
	{
		/** "RRGGBBAA" in upper-case hex. */
		public static string ToHtmlStringRGBA(Color theColor)
		{
			Color32 aColor = theColor;
			return string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}{3:X2}", aColor.r, aColor.g, aColor.b, aColor.a);
		}
	}
}
