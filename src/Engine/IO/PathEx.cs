using System.IO;

namespace Engine.IO
{
	//================================================================================
	// Работа с путями
	public static class PathEx
	{
		//-------------------------------------------------
		// Путь файловой системы (разделитель платформы)
		public static string Combine(string theFirst, string theSecond)
		{
			return Path.Combine(theFirst ?? string.Empty, theSecond ?? string.Empty);
		}

		public static string Combine(params string[] theParts)
		{
			string aResult = string.Empty;
			if (theParts == null) return aResult;

			foreach (string aPart in theParts)
			{
				aResult = Combine(aResult, aPart);
			}

			return aResult;
		}

		//-------------------------------------------------
		// Путь с прямыми слешами ("Fs" - forward slash): пути ресурсов (Resources.Load)
		public static string Combine2Fs(string theFirst, string theSecond)
		{
			string aFirst = (theFirst ?? string.Empty).Replace('\\', '/').TrimEnd('/');
			string aSecond = (theSecond ?? string.Empty).Replace('\\', '/').TrimStart('/');

			if (aFirst.Length == 0) return aSecond;
			if (aSecond.Length == 0) return aFirst;
			return aFirst + "/" + aSecond;
		}

		//-------------------------------------------------
		// Полный путь с разделителями платформы
		public static string GetPath(string thePath)
		{
			if (string.IsNullOrEmpty(thePath)) return thePath;

			string aPath = thePath.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
			return Path.GetFullPath(aPath);
		}
	}
	//================================================================================
}
