using Engine.Common;

namespace Engine.Localization
{
	//================================================================================
	// Обработчик тегов "{TEXT_ID}": подставляет локализованный текст.
	// TagProccessor.ProccessText(theText, aTagHandler)
	public class TagHandler : ITagHandler
	{
		private readonly ILocalization mLocalization;

		public TagHandler(ILocalization theLocalization)
		{
			mLocalization = theLocalization;
		}

		public bool EvalTag(string theTag, out string theText)
		{
			if (mLocalization == null)
			{
				theText = string.Empty;
				return false;
			}

			return mLocalization.TryGetText(theTag, out theText);
		}
	}
	//================================================================================
}
