using UnityEngine;

namespace Engine.Components
{
	//================================================================================
	// Компонент-одиночка сцены: первый проснувшийся экземпляр становится Instance.
	// Лишние экземпляры не уничтожаются, а остаются пассивными: наследники
	// проверяют IsSingleton перед работой. IsSingleton сохраняется до конца
	// OnDestroy, поэтому наследник может проверить его и после base.OnDestroy().
	public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
	{
		private static T sInstance;

		private bool mIsSingleton;

		//-------------------------------------------------
		public static T Instance
		{
			get { return sInstance; }
		}

		public bool IsSingleton
		{
			get { return mIsSingleton; }
		}

		//-------------------------------------------------
		protected virtual void Awake()
		{
			if (sInstance == null)
			{
				sInstance = (T)this;
				mIsSingleton = true;
			}
		}

		protected virtual void OnDestroy()
		{
			if (mIsSingleton && object.ReferenceEquals(sInstance, this))
			{
				sInstance = null;
			}
		}
	}
	//================================================================================
}
