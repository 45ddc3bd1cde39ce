using UnityEngine;
using Engine.Common;

namespace Engine.Components
{
	//================================================================================
	// Компонент многократного использования (пулы, формы, панели).
	// Expose - подготовка к работе, Dispose - освобождение; повторный вызов
	// ничего не делает. При пробуждении объекта (Awake) компонент готовится
	// сам (ячейки, элементы списков из эталона), при уничтожении - освобождается.
	// mScale - исходный масштаб объекта: при освобождении он восстанавливается,
	// чтобы объект из пула не вернулся с масштабом, изменённым твинами.
	public class ResettableComponent : MonoBehaviour, IResettable
	{
		protected bool mExposed;
		protected Vector3 mScale = Vector3.one;

		//-------------------------------------------------
		protected virtual void Awake()
		{
			mScale = transform.localScale;
			Expose();
		}

		protected virtual void OnDestroy()
		{
			Dispose();
		}

		//-------------------------------------------------
		public void Expose()
		{
			if (mExposed) return;

			mExposed = true;
			OnExpose();
		}

		public void Dispose()
		{
			if (!mExposed) return;

			mExposed = false;
			OnDispose();
		}

		//-------------------------------------------------
		protected virtual void OnExpose()
		{
		}

		protected virtual void OnDispose()
		{
			transform.localScale = mScale;
		}
	}
	//================================================================================
}
