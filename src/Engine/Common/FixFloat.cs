using System;
using System.Globalization;

namespace Engine.Common
{
	//================================================================================
	// Число с фиксированной целой частью: Int - целая часть (округление вниз),
	// Frac - дробная часть в [0, 1). Значение = Int + Frac.
	// Целая часть хранится точно, поэтому многократное накопление малых
	// приращений (время, здоровье) не теряет точности на больших значениях.
	// Сохраняется только Int (см. writer.Write(mTime.Int)).
	[Serializable]
	public struct FixFloat : IEquatable<FixFloat>, IComparable<FixFloat>
	{
		public static readonly FixFloat Zero = new FixFloat(0, 0.0f);
		public static readonly FixFloat One = new FixFloat(1, 0.0f);

		public int Int;
		public float Frac;

		//-------------------------------------------------
		public FixFloat(float theValue)
		{
			Int = 0;
			Frac = theValue;
			Normalize();
		}

		public FixFloat(int theInt, float theFrac)
		{
			Int = theInt;
			Frac = theFrac;
			Normalize();
		}

		//-------------------------------------------------
		private void Normalize()
		{
			if (Frac >= 0.0f && Frac < 1.0f) return;

			double aFloor = Math.Floor(Frac);
			Int += (int)aFloor;
			Frac = (float)(Frac - aFloor);

			if (Frac >= 1.0f)
			{
				Frac -= 1.0f;
				Int++;
			}

			if (Frac < 0.0f) Frac = 0.0f;
		}

		//-------------------------------------------------
		public static FixFloat Max(FixFloat theFirst, FixFloat theSecond)
		{
			return theFirst >= theSecond ? theFirst : theSecond;
		}

		public static FixFloat Min(FixFloat theFirst, FixFloat theSecond)
		{
			return theFirst <= theSecond ? theFirst : theSecond;
		}

		// Ближайшее целое (для вывода)
		public int Round()
		{
			return Frac >= 0.5f ? Int + 1 : Int;
		}

		//-------------------------------------------------
		public static bool TryParse(string theText, out FixFloat theValue)
		{
			int anInt;
			if (int.TryParse(theText, NumberStyles.Integer, CultureInfo.InvariantCulture, out anInt))
			{
				theValue = new FixFloat(anInt, 0.0f);
				return true;
			}

			double aValue;
			if (double.TryParse(theText, NumberStyles.Float, CultureInfo.InvariantCulture, out aValue))
			{
				double aFloor = Math.Floor(aValue);
				theValue = new FixFloat((int)aFloor, (float)(aValue - aFloor));
				return true;
			}

			theValue = Zero;
			return false;
		}

		public override string ToString()
		{
			return (Int + (double)Frac).ToString(CultureInfo.InvariantCulture);
		}

		//-------------------------------------------------
		public static implicit operator FixFloat(int theValue)
		{
			return new FixFloat(theValue, 0.0f);
		}

		public static explicit operator int(FixFloat theValue)
		{
			return theValue.Int;
		}

		public static explicit operator float(FixFloat theValue)
		{
			return theValue.Int + theValue.Frac;
		}

		//-------------------------------------------------
		public static FixFloat operator +(FixFloat theValue, float theDelta)
		{
			return new FixFloat(theValue.Int, theValue.Frac + theDelta);
		}

		public static FixFloat operator -(FixFloat theFirst, FixFloat theSecond)
		{
			return new FixFloat(theFirst.Int - theSecond.Int, theFirst.Frac - theSecond.Frac);
		}

		public static FixFloat operator -(FixFloat theValue, float theDelta)
		{
			return new FixFloat(theValue.Int, theValue.Frac - theDelta);
		}

		public static float operator *(FixFloat theValue, float theFactor)
		{
			return (theValue.Int + theValue.Frac) * theFactor;
		}

		//-------------------------------------------------
		public int CompareTo(FixFloat theOther)
		{
			int aResult = Int.CompareTo(theOther.Int);
			return aResult != 0 ? aResult : Frac.CompareTo(theOther.Frac);
		}

		public bool Equals(FixFloat theOther)
		{
			return Int == theOther.Int && Frac == theOther.Frac;
		}

		public override bool Equals(object theObject)
		{
			return theObject is FixFloat && Equals((FixFloat)theObject);
		}

		public override int GetHashCode()
		{
			return (Int * 397) ^ Frac.GetHashCode();
		}

		public static bool operator ==(FixFloat theFirst, FixFloat theSecond)
		{
			return theFirst.Equals(theSecond);
		}

		public static bool operator !=(FixFloat theFirst, FixFloat theSecond)
		{
			return !theFirst.Equals(theSecond);
		}

		public static bool operator >(FixFloat theFirst, FixFloat theSecond)
		{
			return theFirst.CompareTo(theSecond) > 0;
		}

		public static bool operator <(FixFloat theFirst, FixFloat theSecond)
		{
			return theFirst.CompareTo(theSecond) < 0;
		}

		public static bool operator >=(FixFloat theFirst, FixFloat theSecond)
		{
			return theFirst.CompareTo(theSecond) >= 0;
		}

		public static bool operator <=(FixFloat theFirst, FixFloat theSecond)
		{
			return theFirst.CompareTo(theSecond) <= 0;
		}
	}
	//================================================================================
}
