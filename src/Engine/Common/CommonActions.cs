namespace Engine.Common
{
	/// <summary>
	///     Общие действия интерфейса (идентификаторы действий ввода, как у InputManager.Action)
	/// </summary>
	public enum CommonActions
	{
		UI_PREV = 86,
		UI_NEXT = 87,
		UI_DEFAULT = 88,
		UI_SUBMIT = 89
	}
}
