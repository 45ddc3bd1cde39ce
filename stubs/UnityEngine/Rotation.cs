// Stand-in for UnityEngine.Quaternion and Matrix4x4 (Unity engine math).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion : IEquatable<Quaternion>
	{
		public const float kEpsilon = 1e-6f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float theX, float theY, float theZ, float theW) { x = theX; y = theY; z = theZ; w = theW; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/** Rotation of theAngle degrees around theAxis. */
		public static Quaternion AngleAxis(float theAngle, Vector3 theAxis)
		{
			Vector3 anAxis = theAxis.normalized;
			if (anAxis.sqrMagnitude == 0f) return identity;
			double aHalf = theAngle * Mathf.Deg2Rad * 0.5;
			float aSin = (float)Math.Sin(aHalf);
			return new Quaternion(anAxis.x * aSin, anAxis.y * aSin, anAxis.z * aSin, (float)Math.Cos(aHalf));
		}

		/** Rotation that turns theFrom into theTo. */
		public static Quaternion FromToRotation(Vector3 theFrom, Vector3 theTo)
		{
			Vector3 aFrom = theFrom.normalized;
			Vector3 aTo = theTo.normalized;
			float aDot = Vector3.Dot(aFrom, aTo);
			if (aDot < -0.999999f)
			{
				// Opposite directions: half turn around any axis perpendicular to theFrom.
				Vector3 anAxis = Vector3.Cross(Vector3.right, aFrom);
				if (anAxis.sqrMagnitude < 1e-6f) anAxis = Vector3.Cross(Vector3.up, aFrom);
				return AngleAxis(180f, anAxis);
			}
			Vector3 aCross = Vector3.Cross(aFrom, aTo);
			return Normalize(new Quaternion(aCross.x, aCross.y, aCross.z, 1f + aDot));
		}

		/** Rotation by theZ around z, then theX around x, then theY around y (degrees), as Unity does. */
		public static Quaternion Euler(float theX, float theY, float theZ)
		{
			Quaternion aX = AngleAxis(theX, Vector3.right);
			Quaternion aY = AngleAxis(theY, Vector3.up);
			Quaternion aZ = AngleAxis(theZ, Vector3.forward);
			return aY * aX * aZ;
		}

		public static Quaternion Euler(Vector3 theEuler) { return Euler(theEuler.x, theEuler.y, theEuler.z); }

		public Vector3 eulerAngles
		{
			get
			{
				float aSinX = 2f * (w * x - y * z);
				float anX;
				float anY;
				float aZ;
				if (Math.Abs(aSinX) < 0.99999f)
				{
					anX = (float)Math.Asin(aSinX);
					anY = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					aZ = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					anX = (float)(Math.PI * 0.5) * Math.Sign(aSinX);
					anY = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					aZ = 0f;
				}
				return new Vector3(Wrap(anX * Mathf.Rad2Deg), Wrap(anY * Mathf.Rad2Deg), Wrap(aZ * Mathf.Rad2Deg));
			}
			set
			{
				this = Euler(value);
			}
		}

		public static Quaternion Inverse(Quaternion theRotation)
		{
			float aNorm = theRotation.x * theRotation.x + theRotation.y * theRotation.y + theRotation.z * theRotation.z + theRotation.w * theRotation.w;
			if (aNorm <= 0f) return identity;
			return new Quaternion(-theRotation.x / aNorm, -theRotation.y / aNorm, -theRotation.z / aNorm, theRotation.w / aNorm);
		}

		public static float Dot(Quaternion theA, Quaternion theB)
		{
			return theA.x * theB.x + theA.y * theB.y + theA.z * theB.z + theA.w * theB.w;
		}

		public static Quaternion operator *(Quaternion theA, Quaternion theB)
		{
			return new Quaternion(
				theA.w * theB.x + theA.x * theB.w + theA.y * theB.z - theA.z * theB.y,
				theA.w * theB.y + theA.y * theB.w + theA.z * theB.x - theA.x * theB.z,
				theA.w * theB.z + theA.z * theB.w + theA.x * theB.y - theA.y * theB.x,
				theA.w * theB.w - theA.x * theB.x - theA.y * theB.y - theA.z * theB.z);
		}

		public static Vector3 operator *(Quaternion theRotation, Vector3 thePoint)
		{
			float aX2 = theRotation.x * 2f;
			float aY2 = theRotation.y * 2f;
			float aZ2 = theRotation.z * 2f;
			float aXX = theRotation.x * aX2;
			float aYY = theRotation.y * aY2;
			float aZZ = theRotation.z * aZ2;
			float aXY = theRotation.x * aY2;
			float aXZ = theRotation.x * aZ2;
			float aYZ = theRotation.y * aZ2;
			float aWX = theRotation.w * aX2;
			float aWY = theRotation.w * aY2;
			float aWZ = theRotation.w * aZ2;
			return new Vector3(
				(1f - (aYY + aZZ)) * thePoint.x + (aXY - aWZ) * thePoint.y + (aXZ + aWY) * thePoint.z,
				(aXY + aWZ) * thePoint.x + (1f - (aXX + aZZ)) * thePoint.y + (aYZ - aWX) * thePoint.z,
				(aXZ - aWY) * thePoint.x + (aYZ + aWX) * thePoint.y + (1f - (aXX + aYY)) * thePoint.z);
		}

		public static bool operator ==(Quaternion theA, Quaternion theB) { return Dot(theA, theB) > 1f - kEpsilon; }
		public static bool operator !=(Quaternion theA, Quaternion theB) { return !(theA == theB); }

		public bool Equals(Quaternion theOther) { return x.Equals(theOther.x) && y.Equals(theOther.y) && z.Equals(theOther.z) && w.Equals(theOther.w); }
		public override bool Equals(object theOther) { return theOther is Quaternion && Equals((Quaternion)theOther); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
		}

		private static Quaternion Normalize(Quaternion theRotation)
		{
			float aLength = (float)Math.Sqrt(Dot(theRotation, theRotation));
			if (aLength < kEpsilon) return identity;
			return new Quaternion(theRotation.x / aLength, theRotation.y / aLength, theRotation.z / aLength, theRotation.w / aLength);
		}

		private static float Wrap(float theDegrees)
		{
			float aResult = theDegrees % 360f;
			if (aResult < 0f) aResult += 360f;
			if (aResult >= 360f - 1e-4f) aResult = 0f;
			return aResult;
		}
	}

	/** Column-vector 4x4 matrix: mRC is row R, column C; points are transformed as M * p. */
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 aResult = new Matrix4x4();
				aResult.m00 = 1f;
				aResult.m11 = 1f;
				aResult.m22 = 1f;
				aResult.m33 = 1f;
				return aResult;
			}
		}

		public float this[int theRow, int theColumn]
		{
			get
			{
				switch (theRow * 4 + theColumn)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
				}
				throw new IndexOutOfRangeException("Invalid matrix index");
			}
			set
			{
				switch (theRow * 4 + theColumn)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index");
				}
			}
		}

		/** Translation * rotation * scale. */
		public static Matrix4x4 TRS(Vector3 thePosition, Quaternion theRotation, Vector3 theScale)
		{
			Vector3 aColumnX = theRotation * new Vector3(theScale.x, 0f, 0f);
			Vector3 aColumnY = theRotation * new Vector3(0f, theScale.y, 0f);
			Vector3 aColumnZ = theRotation * new Vector3(0f, 0f, theScale.z);
			Matrix4x4 aResult = new Matrix4x4();
			aResult.m00 = aColumnX.x; aResult.m01 = aColumnY.x; aResult.m02 = aColumnZ.x; aResult.m03 = thePosition.x;
			aResult.m10 = aColumnX.y; aResult.m11 = aColumnY.y; aResult.m12 = aColumnZ.y; aResult.m13 = thePosition.y;
			aResult.m20 = aColumnX.z; aResult.m21 = aColumnY.z; aResult.m22 = aColumnZ.z; aResult.m23 = thePosition.z;
			aResult.m33 = 1f;
			return aResult;
		}

		public Matrix4x4 inverse
		{
			get
			{
				// Gauss-Jordan elimination with partial pivoting.
				double[,] a = new double[4, 8];
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++) a[r, c] = this[r, c];
					a[r, 4 + r] = 1.0;
				}
				for (int c = 0; c < 4; c++)
				{
					int aPivot = c;
					for (int r = c + 1; r < 4; r++)
					{
						if (Math.Abs(a[r, c]) > Math.Abs(a[aPivot, c])) aPivot = r;
					}
					if (Math.Abs(a[aPivot, c]) < 1e-12) return new Matrix4x4();
					if (aPivot != c)
					{
						for (int k = 0; k < 8; k++)
						{
							double aTemp = a[c, k];
							a[c, k] = a[aPivot, k];
							a[aPivot, k] = aTemp;
						}
					}
					double aDiv = a[c, c];
					for (int k = 0; k < 8; k++) a[c, k] /= aDiv;
					for (int r = 0; r < 4; r++)
					{
						if (r == c) continue;
						double aFactor = a[r, c];
						if (aFactor == 0.0) continue;
						for (int k = 0; k < 8; k++) a[r, k] -= aFactor * a[c, k];
					}
				}
				Matrix4x4 aResult = new Matrix4x4();
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++) aResult[r, c] = (float)a[r, 4 + c];
				}
				return aResult;
			}
		}

		/** Transforms a point by the affine part of the matrix (no projective divide). */
		public Vector3 MultiplyPoint3x4(Vector3 thePoint)
		{
			return new Vector3(
				m00 * thePoint.x + m01 * thePoint.y + m02 * thePoint.z + m03,
				m10 * thePoint.x + m11 * thePoint.y + m12 * thePoint.z + m13,
				m20 * thePoint.x + m21 * thePoint.y + m22 * thePoint.z + m23);
		}

		public static Matrix4x4 operator *(Matrix4x4 theA, Matrix4x4 theB)
		{
			Matrix4x4 aResult = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					aResult[r, c] = theA[r, 0] * theB[0, c] + theA[r, 1] * theB[1, c] + theA[r, 2] * theB[2, c] + theA[r, 3] * theB[3, c];
				}
			}
			return aResult;
		}
	}
}
