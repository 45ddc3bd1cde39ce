using System;

namespace Engine.Common
{
	//================================================================================
	// Вещественный диапазон [Min, Max] (обе границы включены)
	[Serializable]
	public struct RangeF
	{
		public static readonly RangeF One = new RangeF(0.0f, 1.0f);

		public float Min;
		public float Max;

		//-------------------------------------------------
		public RangeF(float theMin, float theMax)
		{
			Min = theMin;
			Max = theMax;
		}

		//-------------------------------------------------
		public bool Contains(float theValue)
		{
			return theValue >= Min && theValue <= Max;
		}
	}
	//================================================================================
}
