// Stand-in for UnityEngine.Vector2 / Vector3 (Unity engine math).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2 : IEquatable<Vector2>
	{
		public const float kEpsilon = 1e-5f;

		public float x;
		public float y;

		public Vector2(float theX, float theY) { x = theX; y = theY; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public Vector2 normalized
		{
			get
			{
				Vector2 aResult = this;
				aResult.Normalize();
				return aResult;
			}
		}

		public void Normalize()
		{
			float aLength = magnitude;
			if (aLength > kEpsilon)
			{
				x /= aLength;
				y /= aLength;
			}
			else
			{
				x = 0f;
				y = 0f;
			}
		}

		public static float Distance(Vector2 theA, Vector2 theB) { return (theA - theB).magnitude; }
		public static float SqrMagnitude(Vector2 theVector) { return theVector.sqrMagnitude; }
		public static float Dot(Vector2 theA, Vector2 theB) { return theA.x * theB.x + theA.y * theB.y; }

		public static Vector2 Lerp(Vector2 theA, Vector2 theB, float theT)
		{
			theT = Mathf.Clamp01(theT);
			return new Vector2(theA.x + (theB.x - theA.x) * theT, theA.y + (theB.y - theA.y) * theT);
		}

		public static Vector2 operator +(Vector2 theA, Vector2 theB) { return new Vector2(theA.x + theB.x, theA.y + theB.y); }
		public static Vector2 operator -(Vector2 theA, Vector2 theB) { return new Vector2(theA.x - theB.x, theA.y - theB.y); }
		public static Vector2 operator -(Vector2 theA) { return new Vector2(-theA.x, -theA.y); }
		public static Vector2 operator *(Vector2 theA, float theD) { return new Vector2(theA.x * theD, theA.y * theD); }
		public static Vector2 operator *(float theD, Vector2 theA) { return new Vector2(theA.x * theD, theA.y * theD); }
		public static Vector2 operator /(Vector2 theA, float theD) { return new Vector2(theA.x / theD, theA.y / theD); }

		public static bool operator ==(Vector2 theA, Vector2 theB) { return (theA - theB).sqrMagnitude < kEpsilon * kEpsilon; }
		public static bool operator !=(Vector2 theA, Vector2 theB) { return !(theA == theB); }

		public static implicit operator Vector2(Vector3 theVector) { return new Vector2(theVector.x, theVector.y); }
		public static implicit operator Vector3(Vector2 theVector) { return new Vector3(theVector.x, theVector.y, 0f); }

		public bool Equals(Vector2 theOther) { return x.Equals(theOther.x) && y.Equals(theOther.y); }
		public override bool Equals(object theOther) { return theOther is Vector2 && Equals((Vector2)theOther); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
		}
	}

	public struct Vector3 : IEquatable<Vector3>
	{
		public const float kEpsilon = 1e-5f;

		public float x;
		public float y;
		public float z;

		public Vector3(float theX, float theY, float theZ) { x = theX; y = theY; z = theZ; }
		public Vector3(float theX, float theY) { x = theX; y = theY; z = 0f; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public Vector3 normalized
		{
			get
			{
				Vector3 aResult = this;
				aResult.Normalize();
				return aResult;
			}
		}

		public void Normalize()
		{
			float aLength = magnitude;
			if (aLength > kEpsilon)
			{
				x /= aLength;
				y /= aLength;
				z /= aLength;
			}
			else
			{
				x = 0f;
				y = 0f;
				z = 0f;
			}
		}

		public static float Dot(Vector3 theA, Vector3 theB) { return theA.x * theB.x + theA.y * theB.y + theA.z * theB.z; }

		public static Vector3 Cross(Vector3 theA, Vector3 theB)
		{
			return new Vector3(theA.y * theB.z - theA.z * theB.y, theA.z * theB.x - theA.x * theB.z, theA.x * theB.y - theA.y * theB.x);
		}

		public static Vector3 Lerp(Vector3 theA, Vector3 theB, float theT)
		{
			theT = Mathf.Clamp01(theT);
			return new Vector3(theA.x + (theB.x - theA.x) * theT, theA.y + (theB.y - theA.y) * theT, theA.z + (theB.z - theA.z) * theT);
		}

		public static Vector3 Min(Vector3 theA, Vector3 theB) { return new Vector3(Math.Min(theA.x, theB.x), Math.Min(theA.y, theB.y), Math.Min(theA.z, theB.z)); }
		public static Vector3 Max(Vector3 theA, Vector3 theB) { return new Vector3(Math.Max(theA.x, theB.x), Math.Max(theA.y, theB.y), Math.Max(theA.z, theB.z)); }

		public static Vector3 operator +(Vector3 theA, Vector3 theB) { return new Vector3(theA.x + theB.x, theA.y + theB.y, theA.z + theB.z); }
		public static Vector3 operator -(Vector3 theA, Vector3 theB) { return new Vector3(theA.x - theB.x, theA.y - theB.y, theA.z - theB.z); }
		public static Vector3 operator -(Vector3 theA) { return new Vector3(-theA.x, -theA.y, -theA.z); }
		public static Vector3 operator *(Vector3 theA, float theD) { return new Vector3(theA.x * theD, theA.y * theD, theA.z * theD); }
		public static Vector3 operator *(float theD, Vector3 theA) { return new Vector3(theA.x * theD, theA.y * theD, theA.z * theD); }
		public static Vector3 operator /(Vector3 theA, float theD) { return new Vector3(theA.x / theD, theA.y / theD, theA.z / theD); }

		public static bool operator ==(Vector3 theA, Vector3 theB) { return (theA - theB).sqrMagnitude < kEpsilon * kEpsilon; }
		public static bool operator !=(Vector3 theA, Vector3 theB) { return !(theA == theB); }

		public bool Equals(Vector3 theOther) { return x.Equals(theOther.x) && y.Equals(theOther.y) && z.Equals(theOther.z); }
		public override bool Equals(object theOther) { return theOther is Vector3 && Equals((Vector3)theOther); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}
}
