using System;
using System.Collections.Generic;

namespace Engine.Common
{
	//================================================================================
	// Кэш имён и значений перечисления (поиск без Enum.Parse/ToString)
	public class EnumCache<TEnum> where TEnum : struct
	{
		private readonly Dictionary<string, int> mValues = new Dictionary<string, int>();
		private readonly Dictionary<int, string> mNames = new Dictionary<int, string>();

		//-------------------------------------------------
		public EnumCache()
		{
			Type anEnumType = typeof(TEnum);
			foreach (object aValue in Enum.GetValues(anEnumType))
			{
				string aName = Enum.GetName(anEnumType, aValue);
				int anInt = Convert.ToInt32(aValue);

				if (!mValues.ContainsKey(aName)) mValues.Add(aName, anInt);
				if (!mNames.ContainsKey(anInt)) mNames.Add(anInt, aName);
			}
		}

		//-------------------------------------------------
		public bool TryGetValue(string theName, out int theValue)
		{
			if (theName == null)
			{
				theValue = 0;
				return false;
			}

			return mValues.TryGetValue(theName, out theValue);
		}

		// Имя значения; для значения вне перечисления - его число
		public string GetName(ushort theValue)
		{
			string aName;
			return mNames.TryGetValue(theValue, out aName) ? aName : theValue.ToString();
		}
	}
	//================================================================================
}
