using UnityEngine;
using UnityEngine.UI;
using Engine.Attributes;
using InputManager = Quavetro.Game.Input.InputManager;

namespace Engine.UI.Forms
{
	//================================================================================
	// Форма (окно) интерфейса. Формы создаёт, открывает и закрывает FormManager.
	// Жизненный цикл: Expose при создании экземпляра (OnExpose), при каждом
	// открытии OnBeforeActivate -> обработчик "до" вызывающего -> OnActivate,
	// при закрытии OnDeactivate -> событие AfterDeactivate (обработчик "после":
	// форма ещё хранит свой Result), Dispose при удалении из кеша (OnDispose).
	public class Form : MonoBehaviour
	{
		public delegate void EventHandler(Form theForm);

		[SerializeField]
		[FieldName("Type")]
		protected FormType mType = FormType.Basic;

		[SerializeField]
		[FieldName("Competing")]
		protected bool mCompeting;

		[SerializeField]
		[FieldName("First Selectable")]
		protected Selectable mFirstSelectable;

		protected FormManager mManager;
		protected InputManager mInput;
		protected bool mDisposed = true;

		private EventHandler mAfterDeactivate;
		private string mFormName = string.Empty;

		//-------------------------------------------------
		public FormType Type
		{
			get { return mType; }
		}

		// Конкурирующие формы взаимоисключающи: открытие одной закрывает другие
		public bool Competing
		{
			get { return mCompeting; }
			set { mCompeting = value; }
		}

		// Вызывается один раз после закрытия формы; затем обработчики сбрасываются
		public event EventHandler AfterDeactivate
		{
			add
			{
				mAfterDeactivate -= value;
				mAfterDeactivate += value;
			}
			remove { mAfterDeactivate -= value; }
		}

		internal string FormName
		{
			get { return mFormName; }
		}

		//-------------------------------------------------
		public void Expose()
		{
			if (!mDisposed) return;

			OnExpose();
		}

		public void Dispose()
		{
			if (mDisposed) return;

			OnDispose();
		}

		//-------------------------------------------------
		public virtual void DeactivateSelf()
		{
			if (mManager != null)
			{
				mManager.Deactivate(gameObject);
			}
		}

		// Объект, получающий фокус (геймпад) при открытии формы
		public virtual GameObject GetSelectableObject()
		{
			if (mFirstSelectable != null && mFirstSelectable.isActiveAndEnabled)
			{
				return mFirstSelectable.gameObject;
			}

			Selectable aSelectable = GetComponentInChildren<Selectable>();
			return aSelectable != null ? aSelectable.gameObject : null;
		}

		//-------------------------------------------------
		protected virtual void OnExpose()
		{
			mDisposed = false;
			DContainer.TryResolve(out mInput);
		}

		protected virtual void OnDispose()
		{
			mDisposed = true;
			mInput = null;
		}

		protected virtual void OnBeforeActivate()
		{
		}

		protected virtual void OnActivate()
		{
		}

		protected virtual void OnDeactivate()
		{
		}

		protected virtual void OnDestroy()
		{
			Dispose();

			if (mManager != null)
			{
				mManager.OnFormDestroyed(this);
				mManager = null;
			}
		}

		//-------------------------------------------------
		// Вызовы FormManager
		internal void Attach(FormManager theManager, string theName)
		{
			mManager = theManager;
			mFormName = theName ?? string.Empty;
		}

		internal void BeforeActivate()
		{
			OnBeforeActivate();
		}

		internal void Activate()
		{
			gameObject.SetActive(true);
			OnActivate();
		}

		internal void Deactivate()
		{
			OnDeactivate();
		}

		internal void RaiseAfterDeactivate()
		{
			EventHandler aHandler = mAfterDeactivate;
			mAfterDeactivate = null;

			if (aHandler != null)
			{
				aHandler(this);
			}
		}
	}
	//================================================================================
}
