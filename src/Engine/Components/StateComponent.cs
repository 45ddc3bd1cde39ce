namespace Engine.Components
{
	//================================================================================
	// Компонент с отложенным обновлением состояния.
	// Изменения помечают состояние недействительным (InvalidateState или
	// mInvalidState = true), а OnUpdateState вызывается один раз при следующем
	// UpdateState - в Update, при включении или по требованию владельца.
	public class StateComponent : ResettableComponent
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

		//-------------------------------------------------
		protected virtual void Update()
		{
			UpdateState();
		}

		protected virtual void OnEnable()
		{
			mInvalidState = true;
		}

		protected virtual void OnDisable()
		{
		}

		//-------------------------------------------------
		protected override void OnExpose()
		{
			base.OnExpose();
			mInvalidState = true;
		}

		protected override void OnDispose()
		{
			base.OnDispose();
		}
	}
	//================================================================================
}
