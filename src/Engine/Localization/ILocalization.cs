using System;

namespace Engine.Localization
{
	//================================================================================
	// Локализация: тексты по идентификаторам для текущего языка
	public interface ILocalization
	{
		// Путь к таблице текстов (относительно папки данных игры, см. Engine.IO.FileManager)
		string ResourcePath { get; set; }

		// Код языка ("en", "ru", ...); смена перечитывает тексты и вызывает LanguageChanged
		string Language { get; set; }

		event Action<ILocalization> LanguageChanged;

		// Текст по идентификатору; для неизвестного - "{id}" (тег для последующей подстановки)
		string Get(string theId);

		bool TryGetText(string theId, out string theText);
	}
	//================================================================================
}
