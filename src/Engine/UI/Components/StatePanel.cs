namespace Engine.UI.Components
{
	//================================================================================
	// Панель с отложенным обновлением (как Engine.Components.StateComponent):
	// изменения помечают состояние недействительным, OnUpdateState вызывается
	// один раз в следующем Update или по UpdateState; при включении панель
	// обновляется.
	public class StatePanel : Panel
	{
		protected bool mInvalidState = true;

		//-------------------------------------------------
		public void InvalidateState()
		{
			mInvalidState = true;
		}

		public virtual void UpdateState()
		{
			if (!mInvalidState) return;

			mInvalidState = false;
			OnUpdateState();
		}

		//-------------------------------------------------
		protected virtual void OnUpdateState()
		{
		}

		protected virtual void OnEnable()
		{
			mInvalidState = true;
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void Update()
		{
			UpdateState();
		}

		//-------------------------------------------------
		protected override void OnExpose()
		{
			base.OnExpose();
			mInvalidState = true;
		}
	}
	//================================================================================
}
