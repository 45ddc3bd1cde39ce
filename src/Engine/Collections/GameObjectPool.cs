using System.Collections.Generic;
using Engine.Common;
using UnityEngine;

namespace Engine.Collections
{
	//================================================================================
	// Пул игровых объектов с компонентом TItem. Объекты создаются из префаба
	// mPrefab (или пустыми с компонентом TItem) дочерними к пулу; освобождённые
	// выключаются и ждут повторного Allocate.
	public class GameObjectPool<TItem> : MonoBehaviour where TItem : Component
	{
		[SerializeField]
		protected GameObject mPrefab;

		private readonly Stack<TItem> mItems = new Stack<TItem>();

		//-------------------------------------------------
		public virtual TItem Allocate()
		{
			while (mItems.Count > 0)
			{
				TItem anItem = mItems.Pop();
				if (anItem == null) continue;

				anItem.gameObject.SetActive(true);

				IResettable aResettable = anItem as IResettable;
				if (aResettable != null) aResettable.Expose();

				return anItem;
			}

			return AllocateItem();
		}

		public virtual void Free(TItem theItem)
		{
			if (theItem == null || mItems.Contains(theItem)) return;

			IResettable aResettable = theItem as IResettable;
			if (aResettable != null) aResettable.Dispose();

			theItem.gameObject.SetActive(false);
			mItems.Push(theItem);
		}

		//-------------------------------------------------
		protected virtual TItem AllocateItem()
		{
			GameObject anObject = mPrefab != null
				? (GameObject)Instantiate(mPrefab)
				: new GameObject(typeof(TItem).Name);

			anObject.transform.parent = transform;

			TItem anItem = anObject.GetComponent<TItem>();
			if (anItem == null) anItem = anObject.AddComponent<TItem>();
			return anItem;
		}
	}
	//================================================================================
}
