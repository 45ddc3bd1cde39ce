using System.Text;

namespace Engine.Common
{
	//================================================================================
	// Подстановка тегов в текст (обычно локализованный).
	// Тег - имя в фигурных скобках: "{SKILL_LEVEL} : {Recipe.Level}".
	// Каждый тег отдаётся обработчику; если он вычислил значение, тег заменяется
	// им, иначе остаётся в тексте как есть (его вычислит другой обработчик,
	// например локализация текстовой метки). Теги в подставленном значении
	// разбираются тем же обработчиком (не глубже MaxDepth). Во вложенных скобках
	// "{{Item.NameId}}" вычисляется внутренний тег, а внешние скобки остаются:
	// так из значения собирается новый тег для следующего обработчика.
	public static class TagProccessor
	{
		public delegate bool TagHandler(string theTag, out string theText);

		private const int MaxDepth = 8;

		//-------------------------------------------------
		public static string ProccessText(string theText, TagHandler theHandler)
		{
			return ProccessText(theText, theHandler, 0);
		}

		public static string ProccessText(string theText, ITagHandler theHandler)
		{
			if (theHandler == null) return theText;
			return ProccessText(theText, theHandler.EvalTag, 0);
		}

		//-------------------------------------------------
		private static string ProccessText(string theText, TagHandler theHandler, int theDepth)
		{
			if (theHandler == null || string.IsNullOrEmpty(theText) || theText.IndexOf('{') < 0)
			{
				return theText;
			}

			StringBuilder aBuilder = StringBuilderPool.Singleton.Allocate();
			int aLength = theText.Length;
			int aPos = 0;

			while (aPos < aLength)
			{
				int anOpen = theText.IndexOf('{', aPos);
				if (anOpen < 0) break;

				int aClose = theText.IndexOf('}', anOpen + 1);
				if (aClose < 0) break;

				// ближайшая к '}' открывающая скобка
				int anInner = theText.LastIndexOf('{', aClose - 1, aClose - anOpen);
				if (anInner > anOpen) anOpen = anInner;

				aBuilder.Append(theText, aPos, anOpen - aPos);

				string aTag = theText.Substring(anOpen + 1, aClose - anOpen - 1);
				string aValue;
				if (aTag.Length > 0 && theHandler(aTag, out aValue))
				{
					if (theDepth < MaxDepth) aValue = ProccessText(aValue, theHandler, theDepth + 1);
					aBuilder.Append(aValue);
				}
				else
				{
					aBuilder.Append(theText, anOpen, aClose - anOpen + 1);
				}

				aPos = aClose + 1;
			}

			if (aPos < aLength)
			{
				aBuilder.Append(theText, aPos, aLength - aPos);
			}

			string aResult = aBuilder.ToString();
			StringBuilderPool.Singleton.Free(aBuilder);
			return aResult;
		}

	}
	//================================================================================
}
