using System;
using System.IO;
using UnityEngine;

namespace Engine.IO
{
	//================================================================================
	// Открытие файлов игры. Относительные пути отсчитываются от
	// Application.streamingAssetsPath, абсолютные берутся как есть.
	public static class FileManager
	{
		//-------------------------------------------------
		private static string GetFullPath(string thePath)
		{
			if (string.IsNullOrEmpty(thePath)) return thePath;
			if (Path.IsPathRooted(thePath)) return thePath;
			return PathEx.Combine(Application.streamingAssetsPath, thePath);
		}

		//-------------------------------------------------
		// Поток чтения; null, если файла нет
		public static Stream OpenRead(string thePath)
		{
			string aPath = GetFullPath(thePath);
			if (string.IsNullOrEmpty(aPath) || !File.Exists(aPath)) return null;

			try
			{
				return File.OpenRead(aPath);
			}
			catch (Exception anException)
			{
				Debug.LogWarning("FileManager.OpenRead('" + aPath + "'): " + anException.Message);
				return null;
			}
		}

		// Поток записи (файл создаётся или перезаписывается, папки создаются);
		// null, если файл не открыть
		public static Stream OpenWrite(string thePath)
		{
			string aPath = GetFullPath(thePath);
			if (string.IsNullOrEmpty(aPath)) return null;

			try
			{
				string aDirectory = Path.GetDirectoryName(aPath);
				if (!string.IsNullOrEmpty(aDirectory)) Directory.CreateDirectory(aDirectory);

				return new FileStream(aPath, FileMode.Create, FileAccess.Write, FileShare.Read);
			}
			catch (Exception anException)
			{
				Debug.LogWarning("FileManager.OpenWrite('" + aPath + "'): " + anException.Message);
				return null;
			}
		}
	}
	//================================================================================
}
