namespace Engine.Common
{
	//================================================================================
	// Вычислитель значений тегов текста (см. TagProccessor)
	public interface ITagHandler
	{
		bool EvalTag(string theTag, out string theText);
	}
	//================================================================================
}
