namespace Engine.UI.Forms
{
	//================================================================================
	// Форма с отложенным обновлением содержимого: изменения помечают состояние
	// недействительным, OnUpdateState вызывается один раз в следующем Update
	// (или по UpdateState). При каждом открытии форма обновляется.
	public class StateForm : Form
	{
		protected bool mInvalidState = true;

		//-------------------------------------------------
		public void InvalidateState()
		{
			mInvalidState = true;
		}

		public void UpdateState()
		{
			if (!mInvalidState) return;

			mInvalidState = false;
			OnUpdateState();
		}

		//-------------------------------------------------
		protected virtual void OnUpdateState()
		{
		}

		protected virtual void Update()
		{
			UpdateState();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			mInvalidState = true;
		}
	}
	//================================================================================
}
