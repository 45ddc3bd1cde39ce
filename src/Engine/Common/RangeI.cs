using System;

namespace Engine.Common
{
	//================================================================================
	// Целочисленный диапазон [Min, Max] (обе границы включены)
	[Serializable]
	public struct RangeI : IEquatable<RangeI>
	{
		public static readonly RangeI Zero = new RangeI(0, 0);

		public int Min;
		public int Max;

		//-------------------------------------------------
		public RangeI(int theMin, int theMax)
		{
			Min = theMin;
			Max = theMax;
		}

		// Диапазон вокруг значения: [theValue - theDelta, theValue + theDelta]
		public RangeI(int theValue, uint theDelta)
		{
			Min = theValue - (int)theDelta;
			Max = theValue + (int)theDelta;
		}

		//-------------------------------------------------
		// Случайное значение из диапазона (границы включены)
		public int GetValue()
		{
			if (Max <= Min) return Min;
			return UnityEngine.Random.Range(Min, Max + 1);
		}

		public bool Contains(int theValue)
		{
			return theValue >= Min && theValue <= Max;
		}

		public RangeI Copy(RangeI theOther)
		{
			Min = theOther.Min;
			Max = theOther.Max;
			return this;
		}

		//-------------------------------------------------
		public bool Equals(RangeI theOther)
		{
			return Min == theOther.Min && Max == theOther.Max;
		}

		public override bool Equals(object theObject)
		{
			return theObject is RangeI && Equals((RangeI)theObject);
		}

		public override int GetHashCode()
		{
			return (Min * 397) ^ Max;
		}

		public override string ToString()
		{
			return "[" + Min + ", " + Max + "]";
		}
	}
	//================================================================================
}
