using System;
using System.Collections.Generic;
using System.IO;
using Engine.IO;
using UnityEngine;

namespace Engine.Localization
{
	//================================================================================
	// Менеджер локализации.
	// Таблица текстов - один текстовый файл (UTF-8, столбцы через табуляцию):
	//   первая строка - заголовок: ID<TAB>en<TAB>ru...
	//   остальные     - id<TAB>текст на en<TAB>текст на ru...
	// В текстах "\n" - перевод строки, "\t" - табуляция. Если столбца языка нет,
	// берётся первый язык таблицы.
	public class Manager : ILocalization
	{
		private readonly Dictionary<string, string> mTexts = new Dictionary<string, string>();
		private string mResourcePath = string.Empty;
		private string mLanguage = string.Empty;

		public event Action<ILocalization> LanguageChanged;

		//-------------------------------------------------
		public Manager()
		{
		}

		//-------------------------------------------------
		public string ResourcePath
		{
			get { return mResourcePath; }
			set
			{
				mResourcePath = value ?? string.Empty;
				if (!string.IsNullOrEmpty(mLanguage)) Load();
			}
		}

		public string Language
		{
			get { return mLanguage; }
			set
			{
				mLanguage = value ?? string.Empty;
				Load();

				if (LanguageChanged != null)
				{
					LanguageChanged(this);
				}
			}
		}

		//-------------------------------------------------
		public string Get(string theId)
		{
			if (string.IsNullOrEmpty(theId)) return string.Empty;

			string aText;
			return mTexts.TryGetValue(theId, out aText) ? aText : "{" + theId + "}";
		}

		public bool TryGetText(string theId, out string theText)
		{
			if (theId != null && mTexts.TryGetValue(theId, out theText)) return true;

			theText = string.Empty;
			return false;
		}

		//-------------------------------------------------
		private void Load()
		{
			mTexts.Clear();
			if (string.IsNullOrEmpty(mResourcePath)) return;

			Stream aStream = FileManager.OpenRead(mResourcePath);
			if (aStream == null)
			{
				Debug.LogWarning("Localization: can't open '" + mResourcePath + "'");
				return;
			}

			using (StreamReader aReader = new StreamReader(aStream))
			{
				int aColumn = -1;
				string aLine;
				while ((aLine = aReader.ReadLine()) != null)
				{
					if (aLine.Length == 0) continue;

					string[] aFields = aLine.Split('\t');
					if (aColumn < 0)
					{
						aColumn = FindColumn(aFields);
						continue;
					}

					if (aFields.Length <= aColumn || aFields[0].Length == 0) continue;

					mTexts[aFields[0]] = Unescape(aFields[aColumn]);
				}
			}
		}

		private int FindColumn(string[] theHeader)
		{
			for (int i = 1; i < theHeader.Length; i++)
			{
				if (string.Equals(theHeader[i].Trim(), mLanguage, StringComparison.OrdinalIgnoreCase)) return i;
			}

			return 1;
		}

		private static string Unescape(string theText)
		{
			if (theText.IndexOf('\\') < 0) return theText;
			return theText.Replace("\\n", "\n").Replace("\\t", "\t");
		}
	}
	//================================================================================
}
