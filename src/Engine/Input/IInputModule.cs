namespace Engine.Input
{
	//================================================================================
	// Модуль ввода: состояние кнопок/осей по действиям (id или имя) и
	// категории (карты) действий, включаемые по имени
	public interface IInputModule
	{
		bool GetAnyButton();
		bool GetAnyButtonDown();
		bool GetAnyButtonUp();

		bool GetButton(string theAction);
		bool GetButtonDown(string theAction);
		bool GetButtonUp(string theAction);

		bool GetButton(int theAction);
		bool GetButtonDown(int theAction);
		bool GetButtonUp(int theAction);

		// Нажатие theActionId при удержании theModifier
		bool GetButtonDown(int theActionId, int theModifier);

		bool GetButtonPress(int theAction);
		bool GetButtonDoublePress(int theAction);
		float GetButtonTimePressed(int theAction);

		float GetAxis(string theAxis);

		bool AddCategory(string theCategoryName);
		bool RemoveCategory(string theCategoryName);
		bool EnableCategory(string theCategoryName);
		bool DisableCategory(string theCategoryName);
		void ResetCategories();
	}
	//================================================================================
}
