using System;

namespace Engine.Common
{
	//================================================================================
	public static class FloatEx
	{
		// Ближайшее целое (для вывода)
		public static int Round(this float theValue)
		{
			return (int)Math.Round(theValue, MidpointRounding.AwayFromZero);
		}
	}
	//================================================================================
}
