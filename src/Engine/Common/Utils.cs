using System;
using System.Collections.Generic;
using System.Reflection;

namespace Engine.Common
{
	//================================================================================
	public static class Utils
	{
		//-------------------------------------------------
		// Заполняет список наследниками типа theBaseType (прямыми, их наследниками
		// и т.д.): theDepth - текущий уровень, theMaxDepth - предельный уровень.
		public static void FillDerivedTypeList(Type theBaseType, List<Type> theList, int theDepth, int theMaxDepth)
		{
			if (theBaseType == null || theList == null || theDepth >= theMaxDepth) return;

			foreach (Assembly anAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type aType in GetTypes(anAssembly))
				{
					if (aType == null || aType.BaseType != theBaseType) continue;

					if (!theList.Contains(aType)) theList.Add(aType);
					FillDerivedTypeList(aType, theList, theDepth + 1, theMaxDepth);
				}
			}
		}

		private static Type[] GetTypes(Assembly theAssembly)
		{
			try
			{
				return theAssembly.GetTypes();
			}
			catch (ReflectionTypeLoadException anException)
			{
				return anException.Types;
			}
		}
	}
	//================================================================================
}
