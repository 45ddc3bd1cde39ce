// Stand-in for UnityEngine.Rect and UnityEngine.Bounds (Unity engine math).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		private float mX;
		private float mY;
		private float mWidth;
		private float mHeight;

		public Rect(float theX, float theY, float theWidth, float theHeight)
		{
			mX = theX;
			mY = theY;
			mWidth = theWidth;
			mHeight = theHeight;
		}

		public Rect(Vector2 thePosition, Vector2 theSize) : this(thePosition.x, thePosition.y, theSize.x, theSize.y)
		{
		}

		public static Rect MinMaxRect(float theXMin, float theYMin, float theXMax, float theYMax)
		{
			return new Rect(theXMin, theYMin, theXMax - theXMin, theYMax - theYMin);
		}

		public float x { get { return mX; } set { mX = value; } }
		public float y { get { return mY; } set { mY = value; } }
		public float width { get { return mWidth; } set { mWidth = value; } }
		public float height { get { return mHeight; } set { mHeight = value; } }

		public Vector2 position { get { return new Vector2(mX, mY); } set { mX = value.x; mY = value.y; } }
		public Vector2 size { get { return new Vector2(mWidth, mHeight); } set { mWidth = value.x; mHeight = value.y; } }
		public Vector2 center
		{
			get { return new Vector2(mX + mWidth * 0.5f, mY + mHeight * 0.5f); }
			set { mX = value.x - mWidth * 0.5f; mY = value.y - mHeight * 0.5f; }
		}

		/** Setting an edge keeps the opposite edge in place. */
		public float xMin { get { return mX; } set { float aMax = xMax; mX = value; mWidth = aMax - mX; } }
		public float yMin { get { return mY; } set { float aMax = yMax; mY = value; mHeight = aMax - mY; } }
		public float xMax { get { return mX + mWidth; } set { mWidth = value - mX; } }
		public float yMax { get { return mY + mHeight; } set { mHeight = value - mY; } }

		public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }

		/** True when thePoint lies in [min, max) on both axes. */
		public bool Contains(Vector2 thePoint)
		{
			return thePoint.x >= xMin && thePoint.x < xMax && thePoint.y >= yMin && thePoint.y < yMax;
		}

		public static bool operator ==(Rect theA, Rect theB)
		{
			return theA.mX == theB.mX && theA.mY == theB.mY && theA.mWidth == theB.mWidth && theA.mHeight == theB.mHeight;
		}

		public static bool operator !=(Rect theA, Rect theB) { return !(theA == theB); }

		public bool Equals(Rect theOther) { return this == theOther; }
		public override bool Equals(object theOther) { return theOther is Rect && this == (Rect)theOther; }
		public override int GetHashCode() { return mX.GetHashCode() ^ (mWidth.GetHashCode() << 2) ^ (mY.GetHashCode() >> 2) ^ (mHeight.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mWidth, mHeight);
		}
	}

	public struct Bounds : IEquatable<Bounds>
	{
		private Vector3 mCenter;
		private Vector3 mExtents;

		public Bounds(Vector3 theCenter, Vector3 theSize)
		{
			mCenter = theCenter;
			mExtents = theSize * 0.5f;
		}

		public Vector3 center { get { return mCenter; } set { mCenter = value; } }
		public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }
		public Vector3 min { get { return mCenter - mExtents; } }
		public Vector3 max { get { return mCenter + mExtents; } }

		public bool Intersects(Bounds theOther)
		{
			Vector3 aMin = min;
			Vector3 aMax = max;
			Vector3 anOtherMin = theOther.min;
			Vector3 anOtherMax = theOther.max;
			return aMin.x <= anOtherMax.x && aMax.x >= anOtherMin.x
				&& aMin.y <= anOtherMax.y && aMax.y >= anOtherMin.y
				&& aMin.z <= anOtherMax.z && aMax.z >= anOtherMin.z;
		}

		public static bool operator ==(Bounds theA, Bounds theB) { return theA.mCenter == theB.mCenter && theA.mExtents == theB.mExtents; }
		public static bool operator !=(Bounds theA, Bounds theB) { return !(theA == theB); }

		public bool Equals(Bounds theOther) { return mCenter.Equals(theOther.mCenter) && mExtents.Equals(theOther.mExtents); }
		public override bool Equals(object theOther) { return theOther is Bounds && Equals((Bounds)theOther); }
		public override int GetHashCode() { return mCenter.GetHashCode() ^ (mExtents.GetHashCode() << 2); }

		public override string ToString()
		{
			return "Center: " + mCenter.ToString() + ", Extents: " + mExtents.ToString();
		}
	}
}
